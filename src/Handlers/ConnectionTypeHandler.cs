/*
 * Lets the user set the connection type between Revit physical elements, and copy one element's
 * defined connection types onto other elements of the same type. HandleConnectionUpdate works on
 * exactly two selected physical elements. It reads their current subtype if they are connected,
 * shows a dialog, and then writes the chosen subtype or deletes the connection. GetSimilarElements
 * feeds two handlers: HandleHighlightOfSimilarElements selects the elements it returns, and
 * HandleUpdateOfSimilarElements writes their connection types inside one transaction. The returned
 * map goes from a target element id to its connected element ids and their connection type
 * numbers. An empty map means a check failed or the user cancelled a dialog.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RbmCommon.Helpers;
using RbmCommon.Models;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.Handlers
{
    internal class ConnectionTypeHandler
    {
        /// <summary>
        /// Update connection between model physical elements.
        /// </summary>
        /// <param name="revitModelData">Data object containing aggregated data about Revit exported model.</param>
        /// <param name="applicationCommand">Revit application command data object.</param>
        /// <returns>Revit result object.</returns>
        internal static Autodesk.Revit.UI.Result HandleConnectionUpdate(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Stays Unspecified when the two elements are not connected, so the dialog opens with
            // no preset subtype.
            var connectionType = ConnectionSubType.Unspecified;
            var selectedElements = CommonRevitAPIMethods.GetSelectedPhysicalElements(revitModelData);
            // Any count other than two, including zero, shows a message and still returns
            // Succeeded, so Revit treats the command as completed rather than cancelled.
            if (selectedElements.Count != 2)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Invalid selection!\nPlease select two physical elements in Revit model.");
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            if (ConnectionTypeHelper.ElementsAreConnected(selectedElements[0], selectedElements[1]))
            {
                // The helper's result is cast to ConnectionSubType; this is only asked for once
                // ElementsAreConnected has confirmed a connection exists.
                connectionType = (ConnectionSubType)ConnectionTypeHelper.GetConnectionTypeBetweenElements(selectedElements[0], selectedElements[1]);
            }
            ElementInfo elementInfo1 = CommonRevitAPIMethods.GetElementInfo(revitModelData, selectedElements[0]);
            ElementInfo elementInfo2 = CommonRevitAPIMethods.GetElementInfo(revitModelData, selectedElements[1]);
            ConnectionTypeDialogViewModel dialogViewModel = new ConnectionTypeDialogViewModel(elementInfo1, elementInfo2, connectionType, false);
            using (ConnectionTypeDialog dialog = new ConnectionTypeDialog(dialogViewModel))
            {
                WindowInteropHandler.SetOwnerOfWpfWindow(dialog, revitModelData.RevitWindowHandle);
                // ShowDialog returns a nullable bool and only an explicit false ends the command.
                // The view model keeps the user's choices after the dialog is disposed.
                if (dialog.ShowDialog() == false)
                {
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
            }
            // The delete flag and the checked subtype are passed together, and the helper decides
            // from them whether to remove or retype the connection.
            ConnectionTypeHelper.UpdateConnectionBetweenElements(selectedElements[0], selectedElements[1], dialogViewModel.DeleteConnection, dialogViewModel.CheckedSubType);
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        internal static Autodesk.Revit.UI.Result HandleHighlightOfSimilarElements(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            Dictionary<ElementId, Dictionary<int, int>> similarElements = GetSimilarElements(revitModelData);
            CommonRevitAPIMethods.SelectElements(revitModelData, similarElements.Keys);
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        internal static Autodesk.Revit.UI.Result HandleUpdateOfSimilarElements(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            Dictionary<ElementId, Dictionary<int, int>> similarElements = GetSimilarElements(revitModelData);
            // One outer transaction holds all the writes, so they are committed together; each
            // target element gets its own sub-transaction around all of its connections.
            using (Transaction transaction = new Transaction(revitModelData.RvtDocument, "RBIM-UpdateConnections"))
            {
                transaction.Start();
                foreach (var elementIdConnectionsPair in similarElements)
                {
                    using (SubTransaction subTransaction = new SubTransaction(revitModelData.RvtDocument))
                    {
                        subTransaction.Start();
                        foreach (var rmElemIdConnTypePair in elementIdConnectionsPair.Value)
                        {
                            // The outer key is the target element and each inner pair is a
                            // connected element id with a subtype number, cast back to
                            // ConnectionSubType.
                            ConnectionTypeHelper.UpdateConnection(revitModelData, elementIdConnectionsPair.Key.IntegerValue, rmElemIdConnTypePair.Key, false, (ConnectionSubType)rmElemIdConnTypePair.Value);
                        }
                        subTransaction.Commit();
                    }
                }
                transaction.Commit();
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Checks a single selected source element and lets the user pick which of its connections
        /// to copy and to which same-type elements. For each chosen target, it returns that
        /// element's live connections, with matching Existing entries replaced by the picked types.
        /// </summary>
        private static Dictionary<ElementId, Dictionary<int, int>> GetSimilarElements(RevitModelData revitModelData)
        {
            Dictionary<int, string> rmElementFamilyTypes = new Dictionary<int, string>();
            Dictionary<ElementId, Dictionary<int, int>> similarElementConnSpecification = new Dictionary<ElementId, Dictionary<int, int>>();
            var selectedElements = CommonRevitAPIMethods.GetSelectedElements(revitModelData);
            // Exactly one selected element is required; the selection does not have to be a
            // physical element here.
            if (selectedElements.Count != 1)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Invalid selection!\nPlease select only one element.");
                return similarElementConnSpecification;
            }
            if (!CommonRevitAPIMethods.ElementHasExStorage(selectedElements[0], ReversibileModuleExStorage.ExDataSchema))
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "No connections!\nNo connections created for this element.");
                return similarElementConnSpecification;
            }
            IReversibileModuleStorage<ReversibileModuleExStorage> storage = new ElementExStorage();
            Dictionary<int, int> existingCons = storage.GetExistingConnectionsOnElement(selectedElements[0]);
            // If any stored connection points to an element that is no longer in the model, stored
            // connections to deleted elements are pruned model-wide in their own transaction. The
            // source's connections are then read again, so the later checks see only live
            // partners.
            if (!CommonRevitAPIMethods.ElementsExistsInModel(revitModelData, existingCons.Keys)) // Connection contains elements missing in model.
            {
                using (Transaction transaction = new Transaction(revitModelData.RvtDocument, "RBIM-UpdateModelConnections"))
                {
                    transaction.Start();
                    DetectConnectionHelper.PruneModelFromDeletedConnections(revitModelData, storage);
                    transaction.Commit();
                }
                existingCons = storage.GetExistingConnectionsOnElement(selectedElements[0]);
            }
            // Existing marks an undefined connection. Every connection on the source must already
            // have a type, because those types are what get copied.
            if (existingCons.Values.Any(x => x == (int)ConnectionSubType.Existing))
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Undefined connection detected!\nPlease define all connections on selected element before using this function.");
                return similarElementConnSpecification;
            }
            // The source itself is skipped when the target list is built below.
            var similarElements = CommonRevitAPIMethods.GetElementsOfTypeId(revitModelData, selectedElements[0]);
            if (similarElements.Count == 0)
            {
                return similarElementConnSpecification;
            }
            var singleConnections = CommonRevitAPIMethods.GetConnectionsAsSingleConnections(revitModelData, existingCons);
            // Connections are grouped by the connected element's family type name, and all types
            // within a group must match so that each family type maps to one connection type. For
            // example, two connections to "Beam A", one of type 3 and one of type 5, give a
            // warning and an empty map.
            foreach (var connViewModels in singleConnections.GroupBy(x => x.ElementBasicInfo.FamilyTypeName))
            {
                int firstConnType = connViewModels.First().ConnectionType;
                foreach (var connViewModel in connViewModels)
                {
                    if (firstConnType != connViewModel.ConnectionType)
                    {
                        MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Element has different connection types with same family.");
                        return similarElementConnSpecification;
                    }
                }
            }
            // Shows the source's connections; the rows the user checks become
            // viewModel.SelectedRows, which drive both the counts and the assignment below.
            ViewRBModuleDataViewModel viewModel = new ViewRBModuleDataViewModel(revitModelData,
                CommonRevitAPIMethods.GetElementInfo(revitModelData, selectedElements[0].Id),
                singleConnections,
                System.Windows.Visibility.Visible);
            using (ViewRBModuleDataDialog dialog = new ViewRBModuleDataDialog(viewModel))
            {
                WindowInteropHandler.SetOwnerOfWpfWindow(dialog, revitModelData.RevitWindowHandle);
                if (dialog.ShowDialog() == false)
                {
                    return similarElementConnSpecification;
                }
            }
            List<ElementInfo> similarElemBasicInfo = new List<ElementInfo>(similarElements.Count);
            foreach (ElementId elementId in similarElements)
            {
                // Element ids are compared by IntegerValue so the source is left out of the
                // candidate list.
                if (elementId.IntegerValue == selectedElements[0].Id.IntegerValue) { continue; }
                using (Element element = revitModelData.RvtDocument.GetElement(elementId))
                {
                    similarElemBasicInfo.Add(CommonRevitAPIMethods.GetElementBasicInfoForAssemblySequence(revitModelData, element));
                }
            }
            SelectElementsDialogViewModel selectElementsViewModel = new SelectElementsDialogViewModel(similarElemBasicInfo);
            using (SelectElementsDialog dialog = new SelectElementsDialog(selectElementsViewModel))
            {
                WindowInteropHandler.SetOwnerOfWpfWindow(dialog, revitModelData.RevitWindowHandle);
                if (dialog.ShowDialog() == false)
                {
                    return similarElementConnSpecification;
                }
            }
            // Counts the selected rows per family type name and keeps each row's family type and
            // connection type in order. For example, rows (Beam A, 3), (Beam A, 3) and (Column B,
            // 5) give the counts {Beam A: 2, Column B: 1}.
            Dictionary<string, int> selectedRowsConnTypesCount = new Dictionary<string, int>();
            var selectedRowsConnTypesTuples = new List<KeyValuePair<string, int>>();
            foreach (var singleConnViewModel in viewModel.SelectedRows)
            {
                selectedRowsConnTypesTuples.Add(new KeyValuePair<string, int>(singleConnViewModel.ElementBasicInfo.FamilyTypeName, singleConnViewModel.ConnectionType));
                if (selectedRowsConnTypesCount.ContainsKey(singleConnViewModel.ElementBasicInfo.FamilyTypeName))
                {
                    selectedRowsConnTypesCount[singleConnViewModel.ElementBasicInfo.FamilyTypeName]++;
                }
                else
                {
                    selectedRowsConnTypesCount.Add(singleConnViewModel.ElementBasicInfo.FamilyTypeName, 1);
                }
            }
            foreach (var elemBasicInfo in selectElementsViewModel.SelectedElements)
            {
                using (Element element = revitModelData.RvtDocument.GetElement(new ElementId(elemBasicInfo.ElementId)))
                {
                    // Connections to deleted elements are left out; the pruning above ran only when
                    // the source had such connections.
                    Dictionary<int, int> rmElemIdConnTypePairs = storage.GetAllConnectionsOnElement(element)
                        .Where(x => revitModelData.RvtDocument.GetElement(new ElementId(x.Key)) != null)
                        .ToDictionary(x => x.Key, x => x.Value);
                    // Skips the target early when it has fewer live connections than there are
                    // selected rows, since it cannot satisfy every row.
                    if (viewModel.SelectedRows.Count > rmElemIdConnTypePairs.Count)
                    {
                        continue;
                    }
                    // Counts the target's connections by the family type name of each connected
                    // element. rmElementFamilyTypes caches those names across all targets, so each
                    // connected element is looked up only once.
                    Dictionary<string, int> rmConnTypesCount = new Dictionary<string, int>();
                    foreach (var rmElemIdConnTypePair in rmElemIdConnTypePairs)
                    {
                        if (!rmElementFamilyTypes.ContainsKey(rmElemIdConnTypePair.Key))
                        {
                            using (Element rmElement = revitModelData.RvtDocument.GetElement(new ElementId(rmElemIdConnTypePair.Key)))
                            {
                                if (rmElement == null)
                                {
                                    // Not reached: connections to deleted elements were left out
                                    // above.
                                    throw new System.Collections.Generic.KeyNotFoundException();
                                }
                                rmElementFamilyTypes.Add(rmElement.Id.IntegerValue, CommonRevitAPIMethods.GetFamilyTypeName(rmElement));
                            }
                        }
                        if (rmConnTypesCount.ContainsKey(rmElementFamilyTypes[rmElemIdConnTypePair.Key]))
                        {
                            rmConnTypesCount[rmElementFamilyTypes[rmElemIdConnTypePair.Key]]++;
                        }
                        else
                        {
                            rmConnTypesCount.Add(rmElementFamilyTypes[rmElemIdConnTypePair.Key], 1);
                        }
                    }
                    // A target qualifies only if, for every selected family type, it has at least
                    // as many connections to that type. For example, if two "Beam A" rows are
                    // needed and the target has one, it is skipped. The count includes connections
                    // that already have a type.
                    var anyMissingOrLessType = selectedRowsConnTypesCount.Any(x => !rmConnTypesCount.ContainsKey(x.Key) || rmConnTypesCount[x.Key] < x.Value);
                    if (!anyMissingOrLessType)
                    {
                        // Each selected row gives its type to the first still-Existing connection
                        // to an element of its family type. The set stops one connection from
                        // being assigned twice. Connections that already have a type keep it, and
                        // a row with no Existing match left assigns nothing.
                        HashSet<int> typedRmModelElemId = new HashSet<int>();
                        foreach (var tuple in selectedRowsConnTypesTuples)
                        {
                            foreach (var rmElemIdConnTypePair in rmElemIdConnTypePairs)
                            {
                                if (rmElemIdConnTypePair.Value == (int)ConnectionSubType.Existing && !typedRmModelElemId.Contains(rmElemIdConnTypePair.Key) && rmElementFamilyTypes[rmElemIdConnTypePair.Key] == tuple.Key)
                                {
                                    typedRmModelElemId.Add(rmElemIdConnTypePair.Key);
                                    // The break right after this write ends the enumeration of the
                                    // dictionary being changed, so its enumerator is never
                                    // advanced after the change.
                                    rmElemIdConnTypePairs[rmElemIdConnTypePair.Key] = tuple.Value;
                                    break;
                                }
                            }
                        }
                        // The target is added with all of its live connections, including ones not
                        // changed by any row; HandleUpdateOfSimilarElements writes every one of
                        // them.
                        similarElementConnSpecification.Add(element.Id, rmElemIdConnTypePairs);
                    }
                }
            }
            return similarElementConnSpecification;
        }
    }
}
