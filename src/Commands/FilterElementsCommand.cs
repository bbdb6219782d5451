/*
 * Asks the user to pick a parameter in a dialog, then filters the current selection by it, or
 * every reuse-potential element when nothing is selected, and selects the result in Revit.
 * Cancelling the dialog ends the command with Succeeded and changes nothing. A null or empty
 * result shows a message instead of changing the selection.
 */
using Autodesk.Revit.Attributes;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;
using RbmCommon.Helpers;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;
using System.Collections.Generic;
using System.Windows;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class FilterElementsCommand : ExternalCommandBase
    {
        public override Autodesk.Revit.UI.Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            FilterElementsDialogViewModel filterElementsDialogViewModel = new FilterElementsDialogViewModel();
            // The view model is created outside the using block, so the chosen parameter can still
            // be read after the dialog is disposed.
            using (FilterElementsDialog filterElementsDialog = new FilterElementsDialog(filterElementsDialogViewModel))
            {
                WindowInteropHandler.SetOwnerOfWpfWindow(filterElementsDialog, revitModelData.RevitWindowHandle);
                // Only an explicit false ends the command here; any other result goes on to
                // filtering.
                if (filterElementsDialog.ShowDialog() == false)
                {
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
            }

            ICollection<Autodesk.Revit.DB.ElementId> elementIds;
            // Any selected elements become the search scope; otherwise the whole model's
            // reuse-potential elements are searched.
            if (revitModelData.UiDocument.Selection.GetElementIds().Count > 0)
            {
                // Item2 of the selected parameter is what the filter works on, while Item1 only
                // appears in the message below.
                elementIds = FilterElementsByRbimParameterHelper.FilterElements(revitModelData, revitModelData.UiDocument.Selection.GetElementIds(), filterElementsDialogViewModel.SelectedParameter.Item2, string.Empty);
            }
            else
            {
                elementIds = FilterElementsByRbimParameterHelper.FilterElements(
                    revitModelData,
                    ReusePotentialAnalyzerHelper.GetAllReusePotentialElementIds(revitModelData),
                    filterElementsDialogViewModel.SelectedParameter.Item2,
                    string.Empty);
            }

            if (elementIds == null || elementIds.Count == 0)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "There are no elements with missing values for the parameter: '" + filterElementsDialogViewModel.SelectedParameter.Item1 + "'.");
                return Autodesk.Revit.UI.Result.Succeeded;
            }

            CommonRevitAPIMethods.SelectElements(revitModelData, elementIds);

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
