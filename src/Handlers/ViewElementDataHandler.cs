/*
 * Shows a read-only dialog with the stored data and connections of the first selected element. It
 * reads the element's connections from extensible storage. If any connected element has been
 * deleted, it prunes the stored connections across the model in a transaction and reads them
 * again. The connections are turned into single-connection entries and passed with the element's
 * info to the dialog's view model.
 */
using Autodesk.Revit.UI;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;
using System.Windows;

namespace ReversibleBIMModule.Handlers
{
    internal class ViewElementDataHandler
    {
        internal static Result ViewElementData(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            //get selected
            var selectedElements = CommonRevitAPIMethods.GetSelectedElements(revitModelData);
            // Only the first selected element is examined; any others in the selection are
            // ignored.
            if (!CommonRevitAPIMethods.ElementHasExStorage(selectedElements[0], ReversibileModuleExStorage.ExDataSchema))
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "No connections created for selected element.");
                return Result.Succeeded;
            }
            IReversibileModuleStorage<ReversibileModuleExStorage> elementStorage = new ElementExStorage();
            var allElementConnections = elementStorage.GetAllConnectionsOnElement(selectedElements[0]);

            //if connection has deleted element, prune model
            if (!CommonRevitAPIMethods.ElementsExistsInModel(revitModelData, allElementConnections.Keys))
            {
                // Pruning changes stored data, so it needs its own transaction. It covers the
                // whole model, not just this element, and the connections are re-read because the
                // earlier result may still name deleted elements.
                using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(revitModelData.RvtDocument, "RBIM-UpdateModelConnections"))
                {
                    transaction.Start();
                    DetectConnectionHelper.PruneModelFromDeletedConnections(revitModelData, elementStorage);
                    transaction.Commit();
                }
                //get connections again
                allElementConnections = elementStorage.GetAllConnectionsOnElement(selectedElements[0]);
            }

            // This step runs after any pruning, so every connection it expands points at an
            // existing element.
            var connectedElements = CommonRevitAPIMethods.GetConnectionsAsSingleConnections(revitModelData, allElementConnections);

            //show dialog
            using (ViewRBModuleDataDialog viewRbmDataDialog = new ViewRBModuleDataDialog(new ViewRBModuleDataViewModel(revitModelData, CommonRevitAPIMethods.GetElementInfo(revitModelData, selectedElements[0].Id), connectedElements, Visibility.Collapsed)))
            {
                // Owning the dialog with the Revit window keeps it above Revit while it is open.
                RbmCommon.Helpers.WindowInteropHandler.SetOwnerOfWpfWindow(viewRbmDataDialog, revitModelData.RevitWindowHandle);
                viewRbmDataDialog.ShowDialog();
            }

            return Result.Succeeded;
        }
    }
}
