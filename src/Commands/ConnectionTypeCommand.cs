/*
 * Requires exactly two selected elements before handing the connection update to
 * ConnectionTypeHandler. With any other count it shows a message and returns Succeeded without
 * calling the handler.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Handlers;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class ConnectionTypeCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Zero, one, or three or more selected elements all take this branch.
            if (revitModelData.UiDocument.Selection.GetElementIds().Count != 2)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle,
                                              "Invalid selection!\nPlease select two Revit elements.");
                return Result.Succeeded;
            }

            return ConnectionTypeHandler.HandleConnectionUpdate(RevitModelData,applicationCommand);
        }
    }
}
