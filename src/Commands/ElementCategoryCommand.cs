/*
 * Lets the user choose an RBIM category for the selected physical elements and writes it to all of
 * them in one transaction. The selection must be non-empty, share a single type, and that type
 * must have a known element function. The function and the first element's current category set up
 * the selection dialog. Cancelling the dialog ends the command with no change.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB; 
using Autodesk.Revit.UI; 
using RbmCommon; 
using ReversibleBIMModule.Helpers; 
using ReversibleBIMModule.Interfaces; 
using System.Linq;
using ReversibleBIMModule.UI.Dialogs;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class ElementCategoryCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            var physicalElements = CommonRevitAPIMethods.GetSelectedPhysicalElements(revitModelData);
            // Each validation failure shows a message and returns Succeeded, so nothing is
            // written.
            if (physicalElements.Count() == 0)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, 
                                              "Select elements first!");
                return Result.Succeeded;
            }
            
            // The first element's type is the reference; one element of another type rejects the
            // whole selection.
            var typeId = physicalElements[0].GetTypeId();
            if (!physicalElements.TrueForAll(x => x.GetTypeId() == typeId))
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle,
                                              "Select only elements of same type!");
                return Result.Succeeded;
            }
            
            // The function is read from the shared type, not the instances, which is why a single
            // type is required. Unknown means it was never set.
            var elementFunction = CommonRevitAPIMethods.GetElementFunction(revitModelData.RvtDocument.GetElement(typeId));
            if (elementFunction == "Unknown")
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, 
                                              "Please, set element function first!");
                return Result.Succeeded;
            }

            // Only the first element's category is shown as the current one; other elements may
            // hold different values until this command overwrites them.
            var currentCategory = physicalElements[0].get_Parameter(GlobalSettings.RbimCategoryParameterGuid).AsString();
            string selectedCategory = string.Empty;
            using (CategorySelectionDialog categorySelectionDialog = new CategorySelectionDialog(elementFunction, currentCategory))
            {
                RbmCommon.Helpers.WindowInteropHandler.SetOwnerOfWpfWindow(categorySelectionDialog, revitModelData.RevitWindowHandle);
                // Only an explicit false return cancels; a null result proceeds as accepted.
                if (!(categorySelectionDialog.ShowDialog() ?? true))
                {
                    return Result.Succeeded;
                }

                selectedCategory = categorySelectionDialog.SelectedCategory;
            }
            
            using (Transaction transaction = new Transaction(revitModelData.RvtDocument, "RBIM-SetCategory"))
            {
                transaction.Start();
                // Every selected element gets the same category in one transaction, so the change
                // is undone as a single step.
                foreach (var element in physicalElements)
                {
                    element.get_Parameter(GlobalSettings.RbimCategoryParameterGuid).Set(selectedCategory);
                }

                transaction.Commit();
            }

            return Result.Succeeded;
        }
    }
}
