/*
 * Forwards the disassembly-typology command to
 * ElementDisassemblyTypologyHandler.SetElementDisassemblyTypology and returns its Result
 * unchanged.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Handlers;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class ElementTypologyCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            return ElementDisassemblyTypologyHandler.SetElementDisassemblyTypology(revitModelData, applicationCommand);
        }
    }
}
