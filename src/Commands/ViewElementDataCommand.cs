/*
 * Shows data for a single element. The command stops with a message unless exactly one element is
 * selected, so both an empty selection and a multiple selection are refused; otherwise it hands
 * over to ViewElementDataHandler.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Handlers;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class ViewElementDataCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            if (revitModelData.UiDocument.Selection.GetElementIds().Count != 1)
            {
                MessageHelper.ShowInformation(
                            revitModelData.RevitWindowHandle,
                            "Invalid selection!\nPlease select one Revit element.");
                return Result.Succeeded;
            }

            return ViewElementDataHandler.ViewElementData(RevitModelData, applicationCommand);
        }
    }
}
