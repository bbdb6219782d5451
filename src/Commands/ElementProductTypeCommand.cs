/*
 * Lets the user assign a product type to the physical elements currently selected in Revit. It
 * reads the selection and stops with a notice if the selection is empty. Otherwise it shows a
 * modal product type dialog backed by a view model and, unless the dialog returns false, writes
 * the chosen type to every selected element through the helper.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using RbmCommon.Helpers;
using RbmCommon.UI.Dialogs;
using RbmCommon.UI.ViewModels;

using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Models;
using ReversibleBIMModule.UI.ViewModels;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for this command, so any model change made here
    /// has to run inside a transaction that the code starts itself.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    internal class ElementProductTypeCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // The rest of the command works on this set, and the same set is later passed to the
            // product type update.
            var elements = CommonRevitAPIMethods.GetSelectedPhysicalElements(revitModelData);

            // An empty selection ends the command as Succeeded rather than Cancelled, so Revit
            // records no failure.
            if (elements.Count() == 0)
            {
                Helpers.MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Select elements first!");
                return Result.Succeeded;
            }

            // The view model is created outside the using block so that SelectedProductType can
            // still be read after the dialog has been disposed.
            var elementProductTypeDialogViewModel = new ElementProductTypeDialogViewModel();

            using (var elementProductTypeDialog = new ElementProductTypeDialog(elementProductTypeDialogViewModel))
            {
                // Set revit window as parent for dialog so dialog will be always on top
                WindowInteropHandler.SetOwnerOfWpfWindow(elementProductTypeDialog, revitModelData.RevitWindowHandle);

                // if results returns cancel, open cancels
                if (elementProductTypeDialog.ShowDialog() == false)
                    return Result.Succeeded;
            }

            // Update selected elements ProductType
            ElementProductTypeHelper.UpdateElementProductType(revitModelData, elementProductTypeDialogViewModel.SelectedProductType, elements);

            elements = null;

            return Result.Succeeded;
        }
    }
}
