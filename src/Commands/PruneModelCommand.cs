/*
 * Removes data for deleted connections from the model inside a single Revit transaction named
 * "RBIM-RefreshModel", then tells the user it is done.
 */
using Autodesk.Revit.Attributes;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class PruneModelCommand : ExternalCommandBase
    {
        public override Autodesk.Revit.UI.Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // The prune helper reaches element storage through this interface-typed
            // ElementExStorage, created anew on each run.
            IReversibileModuleStorage<ReversibileModuleExStorage> reversibileModuleStorage = new ElementExStorage();

            using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(
                revitModelData.RvtDocument,
                "RBIM-RefreshModel"))
            {
                // Revit only allows model changes inside a started transaction. If the prune
                // throws, the using block disposes the uncommitted transaction, which rolls its
                // changes back and skips the success message.
                transaction.Start();

                DetectConnectionHelper.PruneModelFromDeletedConnections(revitModelData, reversibileModuleStorage);

                transaction.Commit();
            }

            MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Model has been refreshed successfully!");

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
