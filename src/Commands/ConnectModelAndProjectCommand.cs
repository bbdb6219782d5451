/*
 * Ensures the REST client holds a valid token by showing a modal login dialog when it does not.
 * The command always returns Succeeded and never touches the Revit model.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using RbmCommon.Helpers;
using RbmCommon.UI.Dialogs;
using RbmCommon.UI.ViewModels;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class ConnectModelAndProjectCommand : ExternalCommandBase
    {
        public ConnectModelAndProjectCommand()
        {
            // Sets the base-class flag skipParameterValidation, so this command opts out of that
            // base behaviour.
            this.skipParameterValidation = true;
        }

        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            if (!revitModelData.RestClient.IsValidToken)
            {
                using (LogInDialog loginForm = new LogInDialog(new LogInDialogViewModel(revitModelData.RestClient)))
                {
                    WindowInteropHandler.SetOwnerOfWpfWindow(loginForm, revitModelData.RevitWindowHandle);
                    // ShowDialog returns a nullable bool and a null result counts as accepted;
                    // either way the command returns Succeeded.
                    if (!(loginForm.ShowDialog() ?? true))
                    {
                        return Result.Succeeded;
                    }
                }
            }

            return Result.Succeeded;
        }
    }
}
