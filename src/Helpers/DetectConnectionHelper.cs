/*
 * Finds elements that physically touch by intersecting their solids, keeps only links that both
 * elements report, and stores them as connection maps on each element with the sub-type left at -1
 * until one is chosen. The whole-model path runs ComputeModelElementsConnections and then
 * SaveModelIntersections. The single-element path runs GetElementsConnectedToElement over
 * candidates in the element's bounding box. The cleaning methods rewrite stored maps so they point
 * only at elements that still exist, and they align the two sides of each link. Progress and
 * cancellation go through ProgressFormData, and a cancel reaches later steps as an empty
 * dictionary or list.
 */
using Autodesk.Revit.DB;
using RbmCommon.UI.ViewModels;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.Models;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ReversibleBIMModule.Helpers
{
    internal static class DetectConnectionHelper
    {
        /// <summary>
        /// Marks a link that geometry found but that has no sub-type yet.
        /// GetElementWithUndefinedConnections searches for this value, and reconciliation falls
        /// back to it when the two sides disagree.
        /// </summary>
        private const int undefinedConnection = -1;

        #region Intersection - topology analysis

        /// <summary>
        /// Expects the dictionary built by ComputeModelElementsConnections. It opens its own
        /// transaction, so it must run outside any open one.
        /// </summary>
        internal static void SaveModelIntersections(RevitModelData revitModelData,
                                                    Dictionary<ElementId, SolidElementConnection> modelElements,
                                                    bool overwriteConnections)
        {
            using (var transactionStorageStore = new Transaction(revitModelData.RvtDocument, overwriteConnections ? "RBM-OverwriteStorage" : "RBM-UpdateStorage"))
            {
                transactionStorageStore.Start();
                // Overwrite replaces each element's stored map; update goes through
                // CreateOrUpdateExtensibleStorage instead, so types already chosen are not meant
                // to be replaced.
                if (overwriteConnections)
                    OverwriteOrCreateElementStorage(revitModelData, modelElements);
                else
                    UpdateOrCreateElementStorage(revitModelData, modelElements);
                transactionStorageStore.Commit();
            }
        }

        /// <summary>
        /// Each element's mutual neighbours become a map to -1, so element 10 touching 20 and 30
        /// gets {20:-1, 30:-1}.
        /// </summary>
        private static void UpdateOrCreateElementStorage(RevitModelData revitModelData, Dictionary<ElementId, SolidElementConnection> modelElements)
        {
            foreach (var modelElement in modelElements)
            {
                using (var modelElementInstance = revitModelData.RvtDocument.GetElement(modelElement.Key))
                {
                    storage.CreateOrUpdateExtensibleStorage(modelElementInstance, modelElement.Value.ConnectedToElements.ToDictionary(x => x.IntegerValue, x => undefinedConnection));
                }
            }
        }

        /// <summary>
        /// Builds the same {neighbour id: -1} map as the update path but hands it to the overwrite
        /// call.
        /// </summary>
        private static void OverwriteOrCreateElementStorage(RevitModelData revitModelData, Dictionary<ElementId, SolidElementConnection> modelElements)
        {
            foreach (var modelElement in modelElements)
            {
                using (var modelElementInstance = revitModelData.RvtDocument.GetElement(modelElement.Key))
                {
                    storage.CreateOrOverwriteExtensibleStorage(modelElementInstance, modelElement.Value.ConnectedToElements.ToDictionary(x => x.IntegerValue, x => undefinedConnection));
                }
            }
        }

        internal static Dictionary<ElementId, SolidElementConnection> GetDataForIntersectionAnalysis(RevitModelData revitModelData, ref ProgressFormData progressDialogVM)
        {
            Dictionary<ElementId, SolidElementConnection> modelElements = new Dictionary<ElementId, SolidElementConnection>();
            // Every physical element in the document is wrapped here, so the later intersection
            // work grows with model size.
            var elementsToCheck = CommonRevitAPIMethods.GetAllPhysicalElements(revitModelData.RvtDocument);

            progressDialogVM.ProgressMax = elementsToCheck.Count();
            progressDialogVM.ProgressStep = 0;
            progressDialogVM.ProgressText = "Collecting elements";

            foreach (var element in elementsToCheck)
            {
                progressDialogVM.ProgressStep++;
                if (progressDialogVM.CancelRequested)
                {
                    // A cancel throws away the partial result, and the empty dictionary makes
                    // IntersectModelElements return at once.
                    modelElements = new Dictionary<ElementId, SolidElementConnection>();
                    break;
                }
                modelElements.Add(element.Id, SolidElementConnection.CreateSolidElementConnection(element));
            }
            return modelElements;
        }

        /// <summary>
        /// Only the target's set is pruned; the other elements' sets keep whatever the intersection
        /// left in them.
        /// </summary>
        internal static void IntersectModelElementsForTargetElement(RevitModelData revitModelData,
                                                                    ref Dictionary<ElementId, SolidElementConnection> connectedElements,
                                                                    Element targetElement,
                                                                    ref ProgressFormData progressDialogVM)
        {
            // An empty input also stands for an earlier cancel.
            if (connectedElements.Count == 0) return;

            // perform intersection and update connections in the solid connection class
            SolidGeometryHelper.IntersectSolids(revitModelData, ref connectedElements, ref progressDialogVM);
            // A cancel during the intersection leaves an empty dictionary.
            if (connectedElements.Count == 0) return;

            // ensure validity of connection, if A-B intersects and B-A does not then A-B intersection is not valid
            var modelSolid = connectedElements[targetElement.Id];
            // The target must be a key in connectedElements. Ids to drop are gathered first and
            // removed after the loop, because the set cannot change while it is being enumerated.
            var elementsToPruneFromComparison = new HashSet<ElementId>();
            foreach (var elementId in modelSolid.ConnectedToElements)
            {
                // An id outside the compared elements is not a connection.
                if (!connectedElements.TryGetValue(elementId, out var connectedElement) || !connectedElement.ConnectedToElements.Contains(modelSolid.ElementId))
                {
                    elementsToPruneFromComparison.Add(elementId);
                }
            }
            modelSolid.ConnectedToElements.RemoveWhere(x => elementsToPruneFromComparison.Contains(x));
        }

        /// <summary>
        /// Candidates come from the element's bounding box in the active view, so the target itself
        /// is expected among them. An empty list is returned on cancel.
        /// </summary>
        internal static ICollection<ElementId> GetElementsConnectedToElement(RevitModelData revitModelData, Element element, ref ProgressFormData progressDialogVM)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // The tolerance is in Revit's internal feet; ONE_MM is 1 mm in feet, so
            // elements within 1 mm of the bounding box are candidates.
            List<ElementId> elementsInBoundingBox = CommonRevitAPIMethods.GetElementsIntersectingElementBoundingBox(element, revitModelData.UiDocument.ActiveView, CommonRevitAPIMethods.ONE_MM);

            var elementsToCheck = new Dictionary<ElementId, SolidElementConnection>();

            progressDialogVM.ProgressText = "Collecting elements";
            progressDialogVM.ProgressStep = 0;
            progressDialogVM.ProgressMax = elementsInBoundingBox.Count;

            foreach (var elementId in elementsInBoundingBox)
            {
                // A cancel before the intersection returns an empty list and leaves storage
                // untouched.
                if (progressDialogVM.CancelRequested)
                {
                    stopwatch.Stop();
                    return new List<ElementId>();
                }
                progressDialogVM.ProgressStep++;

                using (var conElement = revitModelData.RvtDocument.GetElement(elementId))
                {
                    elementsToCheck.Add(conElement.Id, SolidElementConnection.CreateSolidElementConnection(conElement));
                }
            }
            // Intersection and pruning work only on this local dictionary; nothing is written to
            // storage here.
            IntersectModelElementsForTargetElement(revitModelData, ref elementsToCheck, element, ref progressDialogVM);
            stopwatch.Stop();
            // The target element must be among the bounding-box results, otherwise this lookup
            // throws; an empty dictionary means the intersection was cancelled.
            return elementsToCheck.Count == 0 ? new List<ElementId>() : elementsToCheck[element.Id].ConnectedToElements;
        }

        /// <summary>
        /// Whole-model analysis: collect every physical element, then intersect and prune to mutual
        /// links. A cancel during collection gives an empty dictionary, which passes through
        /// unchanged.
        /// </summary>
        internal static Dictionary<ElementId, SolidElementConnection> ComputeModelElementsConnections(RevitModelData revitModelData, ref ProgressFormData progressDialogVM)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            Dictionary<ElementId, SolidElementConnection> modelElements = new Dictionary<ElementId, SolidElementConnection>();

            modelElements = GetDataForIntersectionAnalysis(revitModelData, ref progressDialogVM);
            IntersectModelElements(revitModelData, modelElements, ref progressDialogVM);

            stopwatch.Stop();
            return modelElements;
        }

        internal static void IntersectModelElements(RevitModelData revitModelData,
                                                   Dictionary<ElementId,
                                                   SolidElementConnection> modelElements,
                                                   ref ProgressFormData progressDialogVM)
        {
            // Empty input, such as a cancelled collection, skips the intersection.
            if (modelElements.Count == 0) return;

            // perform intersection and update connections in the solid connection class
            SolidGeometryHelper.IntersectSolids(revitModelData, ref modelElements, ref progressDialogVM);

            // ensure validity of connection, if A-B intersects and B-A does not then A-B intersection is not valid
            foreach (var modelElement in modelElements)
            {
                // After this loop every remaining link is mutual. A link from A to X is removed
                // only when X is missing from the dictionary or does not list A, so mutual links
                // are never touched and the order of elements does not matter. Example: A {B}, B
                // {A, C}, C {} ends as A {B}, B {A}, C {}.
                var elementsToPruneFromComparison = new HashSet<ElementId>();
                foreach (var elementId in modelElement.Value.ConnectedToElements)
                {
                    if (!modelElements.TryGetValue(elementId, out var connectedElement) || !connectedElement.ConnectedToElements.Contains(modelElement.Key))
                    {
                        elementsToPruneFromComparison.Add(elementId);
                    }
                }
                modelElement.Value.ConnectedToElements.RemoveWhere(x => elementsToPruneFromComparison.Contains(x));
            }
        }

        #endregion Intersection - topology analysis

        #region Cleaning connections

        /// <summary>
        /// Reset connections for elements which connected elements were deleted
        /// </summary>
        /// <param name="revitModelData"></param>
        internal static void CleanModelFromDeletedElements(RevitModelData revitModelData)
        {
            List<ElementId> ElementsWithExtStorage = new ElementExStorage().GetElementsWithSchema(revitModelData, null);
            if (ElementsWithExtStorage.Count == 0) return;
            // Each element carrying storage is loaded once, keyed by integer id; this key set
            // decides which connections survive.
            var elementsWithStorage = new Dictionary<int, ReversibileModuleExStorage>();

            for (int i = 0; i < ElementsWithExtStorage.Count; i++)
            {
                using (var elementWithExt = revitModelData.RvtDocument.GetElement(ElementsWithExtStorage[i]))
                {
                    elementsWithStorage.Add(elementWithExt.Id.IntegerValue, new ReversibileModuleExStorage(elementWithExt, true));
                }
            }

            // One transaction covers every rewrite, so the whole cleaning is committed together or
            // not at all.
            using (var transactionCleanConnections = new Transaction(revitModelData.RvtDocument, "RBM-CleanConnections"))
            {
                transactionCleanConnections.Start();
                foreach (var element in elementsWithStorage)
                {
                    var remainingConnections = new Dictionary<int, int>();
                    int numberOfConnectionsOld = element.Value.ElementConnectionTypeMap.Count;
                    foreach (var connection in element.Value.ElementConnectionTypeMap)
                    {
                        // A connection survives only if its target still carries storage. Example:
                        // {7:2, 9:-1} with element 9 deleted becomes {7:2}.
                        if (elementsWithStorage.ContainsKey(connection.Key))
                        {
                            remainingConnections.Add(connection.Key, connection.Value);
                        }
                    }
                    // Only maps that lost entries are rewritten, each in its own subtransaction
                    // inside the outer transaction.
                    if (remainingConnections.Count != numberOfConnectionsOld)
                    {
                        using (var subTransaction = new SubTransaction(revitModelData.RvtDocument))
                        {
                            subTransaction.Start();
                            // The element is fetched again because the instance read earlier was
                            // disposed at the end of its using block.
                            using (var elementWithExt = revitModelData.RvtDocument.GetElement(new ElementId(element.Key)))
                            {
                                ReversibileModuleExStorage.Update(elementWithExt, remainingConnections);
                            }
                            subTransaction.Commit();
                        }
                    }
                }
                transactionCleanConnections.Commit();
            };
        }

        /// <summary>
        /// Uses SubTransactions, so the caller must hold an open Transaction on the document. The
        /// first pass drops map entries whose target no longer exists in the model. The second pass
        /// keeps only links listed on both sides and aligns their sub-types.
        /// </summary>
        internal static void PruneModelFromDeletedConnections(RevitModelData revitModelData, IReversibileModuleStorage<ReversibileModuleExStorage> storage)
        {
            var allElements = storage.GetElementsWithSchema(revitModelData, null);
            Dictionary<int, Element> allElementsInModel = new Dictionary<int, Element>(allElements.Count);
            Dictionary<int, Dictionary<int, int>> allConnectionsInModel = new Dictionary<int, Dictionary<int, int>>(allElements.Count);

            for (int i = 0; i < allElements.Count; i++)
            {
                // These elements are kept rather than disposed, because the second pass writes to
                // them again through allElementsInModel.
                var element = revitModelData.RvtDocument.GetElement(allElements[i]);
                allElementsInModel.Add(element.Id.IntegerValue, element);
                var elementConnections = storage.GetAllConnectionsOnElement(element);
                // The stored map is reused as it is unless some target ids are missing from the
                // model.
                var elementConnectionsOverwriteStorage = elementConnections;
                if (!CommonRevitAPIMethods.ElementsExistsInModel(revitModelData, elementConnections.Keys))
                {
                    // Only entries whose target still exists are copied, with their sub-types
                    // unchanged, and the trimmed map is written back at once.
                    var existingElementIds = CommonRevitAPIMethods.ElementsIdsExistsInModel(revitModelData, elementConnections.Keys);
                    elementConnectionsOverwriteStorage = new Dictionary<int, int>(existingElementIds.Count);
                    for (int j = 0; j < existingElementIds.Count; j++)
                    {
                        elementConnectionsOverwriteStorage.Add(existingElementIds[j].IntegerValue, elementConnections[existingElementIds[j].IntegerValue]);
                    }
                    using (var transactionCleanConnectionsOnElement = new SubTransaction(revitModelData.RvtDocument))
                    {
                        transactionCleanConnectionsOnElement.Start();
                        storage.OverwriteConnections(element, elementConnectionsOverwriteStorage);
                        transactionCleanConnectionsOnElement.Commit();
                    }
                }
                // The second pass compares these in-memory maps, including the trimmed ones.
                allConnectionsInModel.Add(element.Id.IntegerValue, elementConnectionsOverwriteStorage);
            }

            // Create new Connections
            for (int i = 0; i < allElements.Count; i++)
            {
                var currentElement = allElements[i].IntegerValue;
                var elementConnections = allConnectionsInModel[currentElement];
                // A fresh map is built and always written, so every element's storage is rewritten
                // in this pass even when nothing changed.
                var elementConnectionsCompare = new Dictionary<int, int>(elementConnections.Count);

                foreach (var elementConnection in elementConnections)
                {
                    // One-sided connections, and those to elements without schema storage, are
                    // dropped by leaving them out of the rewritten map.
                    if (allConnectionsInModel.TryGetValue(elementConnection.Key, out var otherConnections) && otherConnections.ContainsKey(currentElement))
                    {
                        var otherElementConnectionType = otherConnections[currentElement];
                        // A disagreement is settled on both sides at once: Removed on either side
                        // wins, and otherwise the link goes back to -1. The partner's in-memory
                        // entry is updated too, so when the partner is processed its values match.
                        // Example: A {B:3} and B {A:5} both end as -1; A {B:3} and B {A:Removed}
                        // both end as Removed.
                        if (otherElementConnectionType != elementConnection.Value)
                        {
                            if (otherElementConnectionType == (int)RbmCommon.Models.ConnectionSubType.Removed || elementConnection.Value == (int)RbmCommon.Models.ConnectionSubType.Removed)
                            {
                                elementConnectionsCompare.Add(elementConnection.Key, (int)RbmCommon.Models.ConnectionSubType.Removed);
                                allConnectionsInModel[elementConnection.Key][currentElement] = (int)RbmCommon.Models.ConnectionSubType.Removed;
                            }
                            else
                            {
                                elementConnectionsCompare.Add(elementConnection.Key, undefinedConnection);
                                allConnectionsInModel[elementConnection.Key][currentElement] = undefinedConnection;
                            }
                        }
                        else
                        {
                            elementConnectionsCompare.Add(elementConnection.Key, elementConnection.Value);
                        }
                    }
                }
                using (var transactionCleanConnectionsOnElement = new SubTransaction(revitModelData.RvtDocument))
                {
                    transactionCleanConnectionsOnElement.Start();
                    storage.OverwriteConnections(allElementsInModel[currentElement], elementConnectionsCompare);
                    transactionCleanConnectionsOnElement.Commit();
                }
            }
            // The clears only empty local collections; every map has already been written.
            allElementsInModel.Clear();
            allConnectionsInModel.Clear();
        }

        /// <summary>
        /// Single-element form of the cleaning: only entries whose target still exists and carries
        /// the schema are kept. It opens its own transaction, so it must run outside any open one.
        /// </summary>
        internal static void CleanElementFromDeletedElements(RevitModelData revitModelData, Element element)
        {
            ReversibileModuleExStorage exStorage = new ReversibileModuleExStorage(element, true);
            // Without connections there is nothing to clean.
            if (!exStorage.IsValid || exStorage.ElementConnectionTypeMap.Count == 0) return;
            // The collector is limited to the ids in the map and filtered by the schema GUID, so
            // it yields the targets that still hold storage.
            var elementsInModelWithSchemaGuids = new FilteredElementCollector(element.Document, exStorage.ElementConnectionTypeMap.Keys.Select(x => new ElementId(x)).ToList())
                .WherePasses(new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(ReversibileModuleExStorage.ExDataGuid)).ToElementIds();

            // When every counted connection still has a target, the stored map is left as it is.
            if (elementsInModelWithSchemaGuids.Count == exStorage.TotalNumberOfConnections) return;

            var exStorageNew = new Dictionary<int, int>();
            foreach (var existingElementId in elementsInModelWithSchemaGuids)
            {
                // Each surviving id keeps its old sub-type.
                exStorageNew.Add(existingElementId.IntegerValue, exStorage.ElementConnectionTypeMap[existingElementId.IntegerValue]);
            }

            using (var transactionCleanConnectionsOnElement = new Transaction(revitModelData.RvtDocument, "RBM-CleanConnection"))
            {
                transactionCleanConnectionsOnElement.Start();
                ReversibileModuleExStorage.Update(element, exStorageNew);
                transactionCleanConnectionsOnElement.Commit();
            }
        }

        /// <summary>
        /// Returns every schema element whose map is empty or holds a -1 entry, plus the partner on
        /// the other side of each -1 entry. Example: A {B:-1, C:2} adds B and A; C is added only if
        /// its own map qualifies.
        /// </summary>
        internal static List<ElementId> GetElementWithUndefinedConnections(RevitModelData revitModelData)
        {
            HashSet<int> allElementsWithUndefinedConnection = new HashSet<int>();
            bool hasUndefinedConnection = false;

            foreach (var elementId in storage.GetElementsWithSchema(revitModelData, ReversibileModuleExStorage.ExDataSchema))
            {
                // An element already added as a partner is not read again, since it is in the
                // result either way.
                if (!allElementsWithUndefinedConnection.Contains(elementId.IntegerValue))
                {
                    hasUndefinedConnection = false;
                    using (var elementWithExt = revitModelData.RvtDocument.GetElement(elementId))
                    {
                        var elementConnections = storage.GetAllConnectionsOnElement(elementWithExt);
                        // An element that has storage but no connections also counts as undefined.
                        if (elementConnections.Count == 0)
                        {
                            hasUndefinedConnection = true;
                        }
                        else
                        {
                            foreach (var connection in elementConnections)
                            {
                                if (connection.Value == undefinedConnection)
                                {
                                    allElementsWithUndefinedConnection.Add(connection.Key);
                                    hasUndefinedConnection = true;
                                }
                            }
                        }
                        if (hasUndefinedConnection)
                        {
                            allElementsWithUndefinedConnection.Add(elementId.IntegerValue);
                        }
                    }
                }
            }
            return allElementsWithUndefinedConnection.Select(x => new ElementId(x)).ToList();
        }

        /// <summary>
        /// Connectors come from a family instance's MEP model or from an MEP curve. Any other
        /// element, and a family instance without an MEP model or connector manager, yields null,
        /// so callers must check for null.
        /// </summary>
        internal static IEnumerable<Autodesk.Revit.DB.IConnector> GetConnectors(Element element)
        {
            switch (element)
            {
                case FamilyInstance familyInstance:
                    return familyInstance.MEPModel?.ConnectorManager?.Connectors?.Cast<Autodesk.Revit.DB.IConnector>();

                case MEPCurve mEPCurve:
                    return mEPCurve.ConnectorManager?.Connectors?.Cast<Autodesk.Revit.DB.IConnector>();

                default:
                    return null;
            }
        }

        #endregion Cleaning connections

        /// <summary>
        /// Shared accessor for the storage reads and writes above. PruneModelFromDeletedConnections
        /// receives its accessor as a parameter instead.
        /// </summary>
        private static IReversibileModuleStorage<ReversibileModuleExStorage> storage = new ElementExStorage();
    }
}
