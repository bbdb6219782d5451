/*
 * Wraps ProjectExStorage to store and read three integers on an element: a first element, a last
 * element, and the total number of elements in a sequence. Writes first check for a valid entity
 * of that schema. They create the storage through the constructor when none exists, otherwise they
 * overwrite it with the static Update. Element lookups and counts search the whole document by the
 * schema GUID.
 */
using System.Collections.Generic;

using ReversibleBIMModule.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ReversibleBIMModule.Helpers.ExtensibleStorage
{
    class ProjectStorage : IProjectStorage<ProjectExStorage>
    {

        public ProjectExStorage CreateOrOverwriteExtensibleStorage(Element element, int firstElement, int lastElement, int totalNumberOfElementsInSequence)
        {
            Entity entity = element.GetEntity(ProjectExStorage.ExDataSchema);
            // Without a valid entity there is nothing for Update to overwrite, so the values are
            // stored by creating new storage.
            if (entity == null || !entity.IsValid())
            {
                return new ProjectExStorage(element, false, firstElement, lastElement, totalNumberOfElementsInSequence);
            }

            return OverwriteProjectStorage(element, firstElement, lastElement, totalNumberOfElementsInSequence);
        }

        public int GetCountOfElementsWithSchema(RevitModelData revitModelData)
        {
            FilteredElementCollector col = new FilteredElementCollector(revitModelData.RvtDocument);
            // Counts matching elements directly instead of collecting their ids.
            return col.WherePasses(new ExtensibleStorageFilter(ProjectExStorage.ExDataSchema.GUID)).GetElementCount();
        }
         
        public List<ElementId> GetElementsWithSchema(RevitModelData revitModelData, Schema otherSchema = null)
        {
            return ProjectExStorage.GetElementsWithSchema(revitModelData.RvtDocument, otherSchema);
        }

        public ProjectExStorage GetOrCreateExtensibleStorageOnElement(Element element, bool isReadonly)
        {
            // Reads when isReadonly is true; with false the constructor may create storage, so a
            // transaction must be open.
            return new ProjectExStorage(element, isReadonly);
        }

        public ProjectExStorage OverwriteProjectStorage(Element element, int firstElement, int lastElement, int totalNumberOfElementsInSequence)
        {
            return ProjectExStorage.Update(element, firstElement, lastElement, totalNumberOfElementsInSequence);
        }
    }
}
