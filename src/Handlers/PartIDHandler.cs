/*
 * Opens the part ID dialog for the first selected element id. This method does nothing further
 * with the dialog's result; every path ends with Succeeded.
 */
using RbmCommon.Helpers;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.Handlers
{
    internal class PartIDHandler
    {
        /// <summary>
        /// Calculates and sets element part id autonumber.
        /// </summary>
        /// <param name="revitModelData">Data object containing aggregated data about Revit exported model.</param>
        /// <param name="applicationCommand">Revit application command data object.</param>
        /// <returns>Revit result object.</returns>
        internal static Autodesk.Revit.UI.Result Calculate(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Only the first id is used when several elements are selected; an empty selection
            // shows a message and ends the command.
            var selectedElements = CommonRevitAPIMethods.GetSelectedElementIds(revitModelData);
            if (selectedElements.Count == 0)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Select an element first!");
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            PartIdDialogViewModel viewModel = new PartIdDialogViewModel(
                CommonRevitAPIMethods.GetElementInfo(
                    revitModelData,
                    selectedElements[0]));
            using (var dialog = new PartIdDialog(viewModel))
            {
                WindowInteropHandler.SetOwnerOfWpfWindow(dialog, revitModelData.RevitWindowHandle);
                // Both the cancel branch and the normal path return Succeeded, so the dialog
                // result makes no difference to the command's outcome.
                if (dialog.ShowDialog() == false)
                {
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
