using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class RbimPropertyPaneCommand : ExternalCommandBase
    {
        /// <summary>
        /// Shows or hides the "RBIM Parameters" pane, which lists the RBIM parameters of the
        /// selected element.
        /// </summary>
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            RbimPropertyPane.SwitchVisibility(revitModelData.UiApplication);
            return Result.Succeeded;
        }
    }
}
