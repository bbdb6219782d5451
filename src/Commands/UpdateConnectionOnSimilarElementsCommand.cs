/*
 * Hands the update of similar elements to ConnectionTypeHandler.HandleUpdateOfSimilarElements once
 * the base-class checks pass, returning its Result unchanged.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Handlers;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class UpdateConnectionOnSimilarElementsCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            return ConnectionTypeHandler.HandleUpdateOfSimilarElements(revitModelData, applicationCommand);
        }

    }
}
