using Autodesk.Revit.Attributes;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using RbmCommon.Helpers;
using RbmCommon.Models;
using RbmCommon.UI.Dialogs;
using RbmCommon.UI.ViewModels;
using System.Windows;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class SendToRbimCommand : ExternalCommandBase
    {
        /// <summary>
        /// Only prompts for login when the stored token is not valid; nothing is sent after the
        /// login dialog closes.
        /// </summary>
        public override Autodesk.Revit.UI.Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            if (!revitModelData.RestClient.IsValidToken)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Starting login");
                LogInDialogViewModel logInDialogViewModel = new LogInDialogViewModel(revitModelData.RestClient);
                using (LogInDialog logInDialog = new LogInDialog(logInDialogViewModel))
                {
                    WindowInteropHandler.SetParetOfWpfWindow(logInDialog, revitModelData.RevitWindowHandle);
                    if (logInDialog.ShowDialog() == false)
                    {
                        return Autodesk.Revit.UI.Result.Succeeded;
                    }
                }
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Returns null when connections and assembly sequences do not cover all elements, after
        /// selecting the elements that block the total calculation, so callers must check for null.
        /// </summary>
        private ModelExport GetExportElements(RevitModelData revitModelData, ref ProgressFormData progressData)
        {
            if (!CommonRevitAPIMethods.IsEqualNumberOfConnectedAndElementsInAssembly(revitModelData))
            {
                MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Some smart message that will tell user that he needs to define all connections and to create assembly sequence for all elements");
                CommonRevitAPIMethods.SelectElementsInvalidForTotalRPCalculation(revitModelData);
                return null;
            }

            // The progress data is passed by ref so the helper can update the same instance the
            // caller watches.
            return CommonRevitAPIMethods.GetExportElements(
                revitModelData,
                new ElementExStorage(),
                new AssemblyExStorage(),
                ReusePotentialAnalyzerHelper.GetAllReusePotentialElementIds(revitModelData),
                ref progressData);
        }
    }
}
