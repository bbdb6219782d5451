/*
 * Sets a disassembly typology on physical elements, then reports whether the helper signalled
 * success. A non-empty selection of physical elements is needed before the dialog opens, even when
 * the dialog's option to apply to elements with an empty value is then chosen. That option
 * replaces the selection with every physical element in the document, and the helper also receives
 * the flag.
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
    internal class ElementDisassemblyTypologyHandler
    {
        /// <summary>
        /// Sets element disassembly typology for model physical elements.
        /// </summary>
        /// <param name="revitModelData">Data object containing aggregated data about Revit exported model.</param>
        /// <param name="applicationCommand">Revit application command data object.</param>
        /// <returns>Revit result object.</returns>
        internal static Autodesk.Revit.UI.Result SetElementDisassemblyTypology(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            var selectedElements = CommonRevitAPIMethods.GetSelectedPhysicalElements(revitModelData);
            // This check runs before the dialog, so the apply-to-empty option cannot be reached
            // without selecting something first.
            if (selectedElements.Count() == 0)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Select elements first!");
                return Autodesk.Revit.UI.Result.Succeeded;
            }

            var viewModel = new ElementDisassemblyTypologyDialogViewModel();
            using (var dialog = new ElementDisassemblyTypologyDialog(viewModel))
            {
                WindowInteropHandler.SetOwnerOfWpfWindow(dialog, revitModelData.RevitWindowHandle);
                if (dialog.ShowDialog() == false)
                {
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
            }

            // With this option the original selection is discarded and every physical element in
            // the document is passed on instead.
            if (viewModel.ApplyToElementsWithEmptyValue)
            {
                selectedElements = CommonRevitAPIMethods.GetAllPhysicalElements(revitModelData.RvtDocument).ToList();
            }

            // A false result covers both an aborted update and an unsuccessful one; the two cases
            // give the same message.
            if (ElementDisassemblyTypologyHelper.UpdateDisassemblyTypology(
                revitModelData,
                viewModel.SelectedTypology,
                viewModel.ApplyToElementsWithEmptyValue,
                selectedElements))
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Disassembly typology update successfull!");
            }
            else
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Disassembly typology update aborted or finished unsuccessfully!");
            }

            selectedElements = null;
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
