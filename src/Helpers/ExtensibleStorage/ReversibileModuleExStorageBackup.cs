/*
 * Holds an ElementId, an integer element id, and a connection map of the same int-to-int shape
 * used by element connection storage.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ReversibleBIMModule.Helpers.ExtensibleStorage
{
    internal class ReversibileModuleExStorageBackup
    {
        public ElementId Id { get; set; }
        public int ElementId { get; set; }
        public Dictionary<int, int> Connections { get; set; }
    }
}
