/*
 * Compares ElementId values with their == operator and hashes them with their own GetHashCode, for
 * use as a collection comparer.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ReversibleBIMModule.Helpers
{
    public class IdComparer : IEqualityComparer<ElementId>
    {
        public int GetHashCode(ElementId co)
        {
            return co.GetHashCode();
        }

        public bool Equals(ElementId x1, ElementId x2)
        {
            return x1 == x2;
        }
    }
}
