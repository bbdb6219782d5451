/*
 * Wraps AssemblySequenceExStorage so callers can store and read an element's place in an assembly
 * sequence: previous and next values, whether it is in a group, and a group id. Writes first check
 * whether the element already carries a valid entity of that schema. If it does not, a new storage
 * object is created with the values; if it does, the static Update overwrites them. Lookups and
 * counts search the whole document for elements whose storage matches the schema GUID.
 */
using System.Collections.Generic;

using ReversibleBIMModule.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ReversibleBIMModule.Helpers.ExtensibleStorage
{
    class AssemblyExStorage : IAssemblyStorage<AssemblySequenceExStorage>
    {

        public AssemblySequenceExStorage CreateOrOverwriteExtensibleStorage(Element element, int previous, int next, bool inGroup, int groupId)
        {
            Entity entity = element.GetEntity(AssemblySequenceExStorage.ExDataSchema);
            // A missing or invalid entity means there is nothing to overwrite, so the constructor
            // (not read-only) creates the data instead of calling Update.
            if (entity == null || !entity.IsValid())
            {
                return new AssemblySequenceExStorage(element, false, previous, next, inGroup, groupId);
            }

            return OverwriteElementSequence(element, previous, next, inGroup, groupId);
        }

        public int GetCountOfElementsWithSchema(RevitModelData revitModelData)
        {
            FilteredElementCollector col = new FilteredElementCollector(revitModelData.RvtDocument);
            // Counts every element in the document carrying an entity of the sequence schema,
            // without collecting their ids.
            return col.WherePasses(new ExtensibleStorageFilter(AssemblySequenceExStorage.ExDataSchema.GUID)).GetElementCount();
        }
         
        public List<ElementId> GetElementsWithSchema(RevitModelData revitModelData, Schema otherSchema = null)
        {
            return AssemblySequenceExStorage.GetElementsWithSchema(revitModelData.RvtDocument, otherSchema);
        }

        public AssemblySequenceExStorage GetOrCreateExtensibleStorageOnElement(Element element, bool isReadonly)
        {
            // With isReadonly true this only reads; with false the constructor may create the
            // entity, so a transaction is needed.
            return new AssemblySequenceExStorage(element, isReadonly);
        }

        public AssemblySequenceExStorage OverwriteElementSequence(Element element, int previous, int next, bool inGroup, int groupId)
        {
            return AssemblySequenceExStorage.Update(element, previous, next, inGroup, groupId);
        }
    }
}
