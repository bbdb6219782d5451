/*
 * Plain data record pairing a Revit ElementId with integer element, previous, next and group
 * values, each integer defaulting to -1 when unset.
 */
using Autodesk.Revit.DB;

namespace ReversibleBIMModule.Helpers.ExtensibleStorage
{
    internal class AssemblySequenceExStorageBackup
    {
        public ElementId Id { get; set; }
        public int ElementId { get; set; }
        public int Previous { get; set; } = -1;
        public int Next { get; set; } = -1;
        public int GroupId { get; set; } = -1;

        public bool InGroup { get; set; } = false;
    }
}
