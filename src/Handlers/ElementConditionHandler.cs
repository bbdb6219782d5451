/*
 * Applies one chosen condition to all selected physical elements. It stops with a message when
 * none are selected, shows the condition dialog, and, if the dialog is not cancelled, passes the
 * chosen condition and the elements to ElementConditionHelper.UpdateElementCondition.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RbmCommon.Helpers;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.Handlers
{
    internal class ElementConditionHandler
    {
        /// <summary>
        /// Sets element condition for model physical elements.
        /// </summary>
        /// <param name="revitModelData">Data object containing aggregated data about Revit exported model.</param>
        /// <param name="applicationCommand">Revit application command data object.</param>
        /// <returns>Revit result object.</returns>
        internal static Autodesk.Revit.UI.Result SetElementCondition(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            var selectedElements = CommonRevitAPIMethods.GetSelectedPhysicalElements(revitModelData);
            // An empty selection ends the command as Succeeded without opening the dialog.
            if (selectedElements.Count() == 0)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Select elements first!");
                return Autodesk.Revit.UI.Result.Succeeded;
            }

            var viewModel = new ElementConditionDialogViewModel();
            using (var dialog = new ElementConditionDialog(viewModel))
            {
                WindowInteropHandler.SetOwnerOfWpfWindow(dialog, revitModelData.RevitWindowHandle);
                // Only an explicit false cancels. SelectedCondition is read from the view model
                // after the dialog is disposed.
                if (dialog.ShowDialog() == false)
                {
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
            }

            ElementConditionHelper.UpdateElementCondition(revitModelData, viewModel.SelectedCondition, selectedElements);

            selectedElements = null;
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
