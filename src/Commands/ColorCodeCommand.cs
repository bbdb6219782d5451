/*
 * Forwards the color-coding command to ColorCodeHandler.HandleModelColoring and returns its Result
 * unchanged; no logic or state lives here.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Handlers;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class ColorCodeCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            return ColorCodeHandler.HandleModelColoring(revitModelData,applicationCommand);
        }
    }
}
