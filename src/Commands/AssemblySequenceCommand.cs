/*
 * Forwards the assembly-sequence command to AssemblySequenceHandler and returns whatever Result
 * the handler produces; the command adds no checks or state of its own.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Handlers;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class AssemblySequenceCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            return AssemblySequenceHandler.HandleAssemblySequence(RevitModelData, applicationCommand);
        }
    }
}
