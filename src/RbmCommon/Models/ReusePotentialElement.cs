using System;
using System.Collections.Generic;

namespace RbmCommon.Models
{
    /// <summary>
    /// An element in the reuse-potential analysis: its connections, its place in the assembly
    /// sequence and its indicators. An instance also serves as the comparer that orders elements by
    /// sequence number, then by id.
    /// </summary>
    public class ReusePotentialElement : IComparer<ReusePotentialElement>
    {
        public ReusePotentialElement()
        {
            ElementConnectionsStats = new Dictionary<int, int>();
            foreach (ConnectionSubType connectionSubType in Enum.GetValues(typeof(ConnectionSubType)))
            {
                ElementConnectionsStats[(int)connectionSubType] = 0;
            }

            ReusePotentialIndicator = new ReusePotentialIndicator();
        }

        public ReusePotentialElement(ElementInfo elementBasicInfo) : this()
        {
            ElementBasicInfo = elementBasicInfo;
        }

        public ElementInfo ElementBasicInfo { get; }

        public int ElementId { get; set; }

        /// <summary>
        /// Id of the element's type.
        /// </summary>
        public int TypeId { get; set; }

        public int SequenceNumber { get; set; }

        /// <summary>
        /// Connected element id to connection value (a ConnectionSubType as int).
        /// </summary>
        public Dictionary<int, int> ElementConnections { get; set; }

        public bool InGroup { get; set; }

        public string ElementFunction { get; set; }

        /// <summary>
        /// Number of connections per connection value; every ConnectionSubType value starts at 0.
        /// </summary>
        public Dictionary<int, int> ElementConnectionsStats { get; }

        public int NumberOfParallelConnections { get; set; }

        public int NumberOfSequentConnections { get; set; }

        public int TotalNumberOfAllConnections { get; set; }

        public ReusePotentialIndicator ReusePotentialIndicator { get; }

        /// <summary>
        /// Orders by SequenceNumber, then by ElementId.
        /// </summary>
        public int Compare(ReusePotentialElement x, ReusePotentialElement y)
        {
            int result = x.SequenceNumber.CompareTo(y.SequenceNumber);
            return result != 0 ? result : x.ElementId.CompareTo(y.ElementId);
        }
    }
}
