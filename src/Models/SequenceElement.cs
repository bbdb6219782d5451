using System.Collections.Generic;

namespace ReversibleBIMModule.Models
{
    /// <summary>
    /// One element's place in the assembly sequence. As a comparer it orders by sequence number,
    /// then group id, then element id, so members of a group stay next to each other.
    /// </summary>
    public class SequenceElement : IComparer<SequenceElement>
    {
        public int ElementId { get; set; }

        /// <summary>
        /// The next element in the sequence, -1 for none.
        /// </summary>
        public int Next { get; set; } = -1;

        /// <summary>
        /// The previous element in the sequence, -1 for none.
        /// </summary>
        public int Previous { get; set; } = -1;

        public int SequenceNumber { get; set; }

        public bool InGroup { get; set; }

        /// <summary>
        /// The group id, -1 for none.
        /// </summary>
        public int GroupId { get; set; } = -1;

        public int PreviousSequenceNumber { get; set; }

        public int Compare(SequenceElement x, SequenceElement y)
        {
            int result = x.SequenceNumber.CompareTo(y.SequenceNumber);
            if (result == 0)
                result = x.GroupId.CompareTo(y.GroupId);
            if (result == 0)
                result = x.ElementId.CompareTo(y.ElementId);
            return result;
        }

        public override string ToString()
        {
            return $"ElementId: {ElementId}, SequenceNumber: {SequenceNumber}, Previous: {Previous}, Next: {Next}, InGroup: {InGroup}, GroupId: {GroupId}\n";
        }
    }
}
