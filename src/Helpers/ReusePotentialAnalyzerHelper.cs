/*
 * Builds maps of reuse-potential elements, keyed by integer id, from elements that carry both
 * reversible-module data and assembly-sequence data in extensible storage. These elements come
 * either from every element the reversible-module storage reports or from the current selection.
 * The two connection methods rebuild each element's connection map and keep only links to analyzed
 * elements that come earlier or later in the assembly sequence. Each method creates its own
 * storage objects, so no state is shared between calls.
 */
using Autodesk.Revit.DB;
using RbmCommon.Models;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using System.Collections.Generic;

namespace ReversibleBIMModule.Helpers
{
    class ReusePotentialAnalyzerHelper
    {
        /// <summary>
        /// Asks the reversible-module storage for elements having its schema (with a null second
        /// argument), then keeps those that also hold AssemblySequenceExStorage data, so the result
        /// is the set of elements that have both.
        /// </summary>
        private static List<ElementId> GetElementsInAssemblySequenceWithDetectedConnections(RevitModelData revitModelData, IReversibileModuleStorage<ReversibileModuleExStorage> reversibileStorage)
        {

            var elementsWithSchema = reversibileStorage.GetElementsWithSchema(revitModelData, null);


            return CommonRevitAPIMethods.FilterElementsBySchemaGuid(revitModelData, elementsWithSchema, AssemblySequenceExStorage.ExDataGuid);
        }

        /// <summary>
        /// Reaches the same two-schema intersection from the current selection instead: any
        /// selected element missing either schema is dropped by one of the two filters.
        /// </summary>
        private static List<ElementId> GetElementsInAssemblySequenceWithDetectedConnectionsFromSelectedElements(RevitModelData revitModelData)
        {

            var selectedElements = CommonRevitAPIMethods.GetSelectedElementIds(revitModelData);
            var elementsWithSchema = CommonRevitAPIMethods.FilterElementsBySchemaGuid(revitModelData, selectedElements, ReversibileModuleExStorage.ExDataGuid);

            return CommonRevitAPIMethods.FilterElementsBySchemaGuid(revitModelData, elementsWithSchema, AssemblySequenceExStorage.ExDataGuid);
        }

        /// <summary>
        /// Covers the whole model; the selection-limited twin is
        /// GetReusePotentialElementsFromSelection.
        /// </summary>
        internal static Dictionary<int, ReusePotentialElement> GetAllReusePotentialElements(RevitModelData revitModelData)
        {
            IReversibileModuleStorage<ReversibileModuleExStorage> reversibileStorage = new ElementExStorage();
            IAssemblyStorage<AssemblySequenceExStorage> assemblyStorage = new AssemblyExStorage();

            var elementsInAssemblySequence = GetElementsInAssemblySequenceWithDetectedConnections(revitModelData, reversibileStorage);

            return CommonRevitAPIMethods.GetReusePotentialElements(revitModelData, reversibileStorage, assemblyStorage, elementsInAssemblySequence);
        }

        /// <summary>
        /// Returns only the filtered ids, without building ReusePotentialElement objects.
        /// </summary>
        internal static List<ElementId> GetAllReusePotentialElementIds(RevitModelData revitModelData)
        {
            IReversibileModuleStorage<ReversibileModuleExStorage> reversibileStorage = new ElementExStorage();
            IAssemblyStorage<AssemblySequenceExStorage> assemblyStorage = new AssemblyExStorage();

            return GetElementsInAssemblySequenceWithDetectedConnections(revitModelData, reversibileStorage);
        }

        /// <summary>
        /// Same as GetAllReusePotentialElements, but only elements in the current selection are
        /// analyzed.
        /// </summary>
        internal static Dictionary<int, ReusePotentialElement> GetReusePotentialElementsFromSelection(RevitModelData revitModelData)
        {
            IReversibileModuleStorage<ReversibileModuleExStorage> reversibileStorage = new ElementExStorage();
            IAssemblyStorage<AssemblySequenceExStorage> assemblyStorage = new AssemblyExStorage();

            var elementsInAssemblySequence = GetElementsInAssemblySequenceWithDetectedConnectionsFromSelectedElements(revitModelData);

            return CommonRevitAPIMethods.GetReusePotentialElements(revitModelData, reversibileStorage, assemblyStorage, elementsInAssemblySequence);
        }

        internal static Dictionary<int, ReusePotentialElement> GetPreviousElementsConnections(RevitModelData revitModelData)
        {
            IReversibileModuleStorage<ReversibileModuleExStorage> reversibileStorage = new ElementExStorage();
            IAssemblyStorage<AssemblySequenceExStorage> assemblyStorage = new AssemblyExStorage();

            var elementsInAssemblySequence = GetElementsInAssemblySequenceWithDetectedConnections(revitModelData, reversibileStorage);

            var allPotentialElements = CommonRevitAPIMethods.GetReusePotentialElements(revitModelData, reversibileStorage, assemblyStorage, elementsInAssemblySequence);
            // Null: a type has no RBIM material; GetReusePotentialElements has warned and selected it.
            if (allPotentialElements is null)
                return null;

            // The id list is not read again once the full element map exists.
            elementsInAssemblySequence.Clear();

            var reusePotentialElements = new Dictionary<int, ReusePotentialElement>();

            foreach (var element in allPotentialElements)
            {
                // Uses the parameterless constructor, so unlike GetFollowingElementsConnections
                // this copy carries neither ElementBasicInfo nor InGroup.
                var rpe = new ReusePotentialElement
                {
                    ElementId = element.Key,
                    SequenceNumber = element.Value.SequenceNumber,
                    ElementConnections = new Dictionary<int, int>()
                };

                foreach (var conElement in element.Value.ElementConnections)
                {
                    // A link survives only if its target is itself in the analyzed map and has a
                    // strictly lower sequence number. For example, element A with sequence 5,
                    // linked to B with sequence 2 and C with sequence 8, keeps only the link to B;
                    // a target with an equal sequence number is dropped here and in the
                    // following-elements method.
                    if (allPotentialElements.ContainsKey(conElement.Key) && allPotentialElements[conElement.Key].SequenceNumber < element.Value.SequenceNumber)
                    {
                        rpe.ElementConnections.Add(conElement.Key, conElement.Value);

                        // Only connection values already present as stats keys are counted; an
                        // unknown value leaves the stats unchanged rather than adding a key.
                        if (rpe.ElementConnectionsStats.ContainsKey(conElement.Value))
                            rpe.ElementConnectionsStats[conElement.Value]++;
                    }
                    
                }

                reusePotentialElements.Add(element.Key, rpe);
            }
            // The source map is emptied after copying; the returned dictionary holds only the
            // newly built objects.
            allPotentialElements.Clear();
            return reusePotentialElements;
        }

        internal static Dictionary<int, ReusePotentialElement> GetFollowingElementsConnections(RevitModelData revitModelData)
        {
            var projectStorage = new ProjectStorage();
            IAssemblyStorage<AssemblySequenceExStorage> assemblyStorage = new AssemblyExStorage();
            IReversibileModuleStorage<ReversibileModuleExStorage> reversibileStorage = new ElementExStorage();


            var elementsInAssemblySequence = GetElementsInAssemblySequenceWithDetectedConnections(revitModelData, reversibileStorage);

            var allPotentialElements = CommonRevitAPIMethods.GetReusePotentialElements(revitModelData, reversibileStorage, assemblyStorage, elementsInAssemblySequence);
            // Null: a type has no RBIM material; GetReusePotentialElements has warned and selected it.
            if (allPotentialElements is null)
                return null;

            elementsInAssemblySequence.Clear();

            var reusePotentialElements = new Dictionary<int, ReusePotentialElement>();

            foreach (var element in allPotentialElements)
            {
                // Carries over ElementBasicInfo and the InGroup flag from the analyzed element,
                // which the previous-connections variant does not.
                var rpe = new ReusePotentialElement(element.Value.ElementBasicInfo)
                {
                    ElementId = element.Key,
                    SequenceNumber = element.Value.SequenceNumber,
                    ElementConnections = new Dictionary<int, int>(),
                    InGroup = element.Value.InGroup
                    
                };

                foreach (var conElement in element.Value.ElementConnections)
                {
                    if (allPotentialElements.ContainsKey(conElement.Key))
                    {
                        // Mirror of the previous-connections test: the target must have a strictly
                        // higher sequence number. With A at 5, B at 2 and C at 8, only the link to
                        // C is kept.
                        if (allPotentialElements[conElement.Key].SequenceNumber > element.Value.SequenceNumber)
                        {
                            rpe.ElementConnections.Add(conElement.Key, conElement.Value);

                            // As in the previous-connections method, a connection value is counted
                            // only when it already exists as a stats key.
                            if (rpe.ElementConnectionsStats.ContainsKey(conElement.Value))
                                rpe.ElementConnectionsStats[conElement.Value]++;
                        }
                    }
                }

                reusePotentialElements.Add(element.Key, rpe);
            }
            // Empties the intermediate map once every element has been rebuilt into
            // reusePotentialElements.
            allPotentialElements.Clear();
            return reusePotentialElements;
        }


    }
}
