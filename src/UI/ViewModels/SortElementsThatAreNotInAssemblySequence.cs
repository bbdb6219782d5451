/*
 * Orders elements by FamilyTypeName alone, using String.CompareTo's culture-sensitive comparison.
 */
using System.Collections.Generic;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class SortElementsThatAreNotInAssemblySequence : IComparer<AssemblyElementViewModel>
    {
        public int Compare(AssemblyElementViewModel x, AssemblyElementViewModel y)
        {
            return x.FamilyTypeName.CompareTo(y.FamilyTypeName);
        }
    }
}
