/*
 * Forwards the element-condition command to ElementConditionHandler.SetElementCondition and
 * returns the handler's Result unchanged.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Handlers;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class ElementConditionCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            return ElementConditionHandler.SetElementCondition(revitModelData, applicationCommand);
         }
    }
}
