/*
 * Sets a Part ID through PartIDHandler.Calculate, but only when exactly one element is selected.
 */
using Autodesk.Revit.Attributes;
using ReversibleBIMModule.Handlers;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class PartIDCommand : ExternalCommandBase
    {
        public override Autodesk.Revit.UI.Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // A selection of zero elements and a selection of two or more both stop here with a
            // message, and the command still returns Succeeded.
            if (revitModelData.UiDocument.Selection.GetElementIds().Count != 1)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Please select one Revit element to set Part ID.");
                return Autodesk.Revit.UI.Result.Succeeded;
            }

            return PartIDHandler.Calculate(RevitModelData, applicationCommand);
        }
    }
}
