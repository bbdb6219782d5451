/*
 * Orders assembly elements for display by their assembly sequence number, falling back to family
 * type name.
 */
using System.Collections.Generic;

namespace ReversibleBIMModule.UI.ViewModels
{
    /// <summary>
    /// Sort elements that have <see cref="AssemblyElementViewModel.AssemblySequenceNumber"/> value
    /// </summary>
    public class SortElementsInAssemblySequence : IComparer<AssemblyElementViewModel>
    {
        /// <summary>
        /// Elements with a numeric sequence number come first in numeric order, so "2" precedes
        /// "10"; elements whose number does not parse, including an empty one, follow and are
        /// ordered by FamilyTypeName.
        /// </summary>
        public int Compare(AssemblyElementViewModel x, AssemblyElementViewModel y)
        {
            var xIsNumeric = int.TryParse(x.AssemblySequenceNumber, out int xAssemblySequenceNumber);
            var yIsNumeric = int.TryParse(y.AssemblySequenceNumber, out int yAssemblySequenceNumber);

            if (xIsNumeric && yIsNumeric)
            {
                return xAssemblySequenceNumber.CompareTo(yAssemblySequenceNumber);
            }
            else if (xIsNumeric)
            {
                return -1;
            }
            else if (yIsNumeric)
            {
                return 1;
            }

            return x.FamilyTypeName.CompareTo(y.FamilyTypeName);
        }
    }
}
