using System.Collections.Generic;

namespace RbmCommon.Models
{
    /// <summary>
    /// A node of the connection graph: an element, its function and its connections.
    /// </summary>
    public class ExportConnectionData
    {
        public string Function { get; set; }

        /// <summary>
        /// False for a neighbour added only to end the edges of a drawn element.
        /// </summary>
        public bool DrawElementConnections { get; set; }

        public ElementInfo BasicInfo { get; set; }

        /// <summary>
        /// Connected element id to connection value (a ConnectionSubType as int).
        /// </summary>
        public Dictionary<int, int> Connections { get; set; }
    }
}
