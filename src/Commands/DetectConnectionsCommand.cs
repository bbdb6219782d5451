/*
 * Runs connection detection once the base-class login and model checks have passed, by handing the
 * model data and application command straight to DetectConnectionHandler and returning its Result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ReversibleBIMModule.Handlers;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class DetectConnectionsCommand : ExternalCommandBase
    {        
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            return DetectConnectionHandler.DetectConnections(RevitModelData, applicationCommand);
        }
    }
}
