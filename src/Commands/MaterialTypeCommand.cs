/*
 * Sets material types by passing the model data and application command to MaterialTypeHandler
 * after the base-class gates pass, returning the handler's Result unchanged.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Handlers;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class MaterialTypeCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            return MaterialTypeHandler.SetMaterialType(revitModelData, applicationCommand);
        }

    }
}
