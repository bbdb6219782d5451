/*
 * Selects the elements whose connections are still undefined, after first making sure connection
 * detection has written data into the model. It counts the elements that carry the
 * ReversibileModuleExStorage schema; a count of zero means detection has not run, so the user is
 * told to run it instead of getting an empty selection.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class SelectUndefinedConnectionsCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            ElementExStorage dataStorage = new ElementExStorage();

            int total = CommonRevitAPIMethods.TotalNumberOfElementsThatHaveSchema(revitModelData, ReversibleBIMModule.Helpers.ExtensibleStorage.ReversibileModuleExStorage.ExDataGuid);
            // Only a count of zero stops here; one element with the schema is enough to continue.
            if (total == 0)
            {
                MessageHelper.ShowInformation(
                            revitModelData.RevitWindowHandle,
                            "Please first run command to detect connections in model, than try again.");
                return Result.Succeeded;
            }

            CommonRevitAPIMethods.SelectElements(revitModelData, DetectConnectionHelper.GetElementWithUndefinedConnections(revitModelData));

            return Result.Succeeded;
        }
    }
}
