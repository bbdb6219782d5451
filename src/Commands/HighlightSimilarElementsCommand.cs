/*
 * Hands the whole command to ConnectionTypeHandler.HandleHighlightOfSimilarElements and returns
 * its result unchanged.
 */
using Autodesk.Revit.Attributes;
using ReversibleBIMModule.Handlers;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class HighlightSimilarElementsCommand : ExternalCommandBase
    {
        public override Autodesk.Revit.UI.Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            return ConnectionTypeHandler.HandleHighlightOfSimilarElements(revitModelData, applicationCommand);
        }
    }
}
