/*
 * Sends the model's reuse-potential elements to the RBIM platform through RestClient. If the
 * stored token is not valid, a login dialog opens first, and cancelling it ends the command.
 * Elements are collected while a progress window runs on a separate STA thread that shares a
 * ProgressFormData object with this thread. The finally block sets CancelRequested, which closes
 * the window on early return, success, failure or exception.
 */
using Autodesk.Revit.Attributes;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using RbmCommon.Helpers;
using RbmCommon.Models;
using RbmCommon.UI.Dialogs;
using RbmCommon.UI.ViewModels;
using System.Threading;
using System.Windows;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class SendToRbimCommand : ExternalCommandBase
    {
        /// <summary>
        /// Prompts for login when the stored token is not valid, then sends the elements with their
        /// RP indicators to the RBIM platform and tells the user the result.
        /// </summary>
        public override Autodesk.Revit.UI.Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Login is skipped entirely while the token is still valid.
            if (!revitModelData.RestClient.IsValidToken)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Starting login");
                using (LogInDialog logInDialog = new LogInDialog(new LogInDialogViewModel(revitModelData.RestClient)))
                {
                    WindowInteropHandler.SetOwnerOfWpfWindow(logInDialog, revitModelData.RevitWindowHandle);
                    if (logInDialog.ShowDialog() == false)
                    {
                        return Autodesk.Revit.UI.Result.Succeeded;
                    }
                }
            }

            // Prepare progress dialog
            var progressFormData = new ProgressFormData { CloseOnMax = false, ProgressText = "Collecting elements" };

            // Start progress dialog in seperate thread
            var progressFormThread = new Thread(data =>
            {
                var objects = data as object[];
                // A missing or wrong argument ends the thread without showing a window.
                if (objects == null) return;

                var progress = new ProgressForm(objects[0] as ProgressFormData);
                var revitRectangle = objects[1] as Autodesk.Revit.DB.Rectangle;
                // Without a rectangle the form is shown with RevitRectangle left unset.
                if (revitRectangle != null) progress.RevitRectangle = new[] { revitRectangle.Left, revitRectangle.Top, revitRectangle.Right, revitRectangle.Bottom };
                progress.ShowDialog();
            })
            {
                // Progress bar has properties that requires STA
                ApartmentState = ApartmentState.STA
            };
            progressFormThread.Start(new object[] { progressFormData, new Autodesk.Revit.DB.Rectangle(revitModelData.UiApplication.MainWindowExtents) });
            // A short pause so the progress window can open before collection starts.
            Thread.Sleep(300);

            try
            {
                ModelExport modelExport = GetExportElements(revitModelData, ref progressFormData);
                // A null export means the connection check failed and the user was already warned,
                // so nothing is sent.
                if (modelExport == null)
                    return Autodesk.Revit.UI.Result.Succeeded;

                // Progress becomes indeterminate here because the upload reports no steps.
                progressFormData.IsIndeterminate = true;
                progressFormData.ProgressText = "Sending to RBIM... This operation can't be canceled!";
                // errorMessage is shown only when SendModelExport returns false.
                if (revitModelData.RestClient.SendModelExport(modelExport, out string errorMessage))
                    MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Model sent to RBIM!");
                else
                    MessageHelper.ShowError(revitModelData.RevitWindowHandle, errorMessage);
            }
            finally
            {
                // Kill progress window
                progressFormData.CancelRequested = true;
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Returns null, after warning the user and selecting the elements invalid for Total RP
        /// calculation, when connected and assembly element counts differ; otherwise it returns the
        /// collected export.
        /// </summary>
        private ModelExport GetExportElements(RevitModelData revitModelData, ref ProgressFormData progressData)
        {
            if (!CommonRevitAPIMethods.IsEqualNumberOfConnectedAndElementsInAssembly(revitModelData))
            {
                MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Some smart message that will tell user that he needs to define all connections and to create assembly sequence for all elements");
                CommonRevitAPIMethods.SelectElementsInvalidForTotalRPCalculation(revitModelData);
                return null;
            }

            // Collects all reuse-potential elements with new element and assembly storage objects,
            // advancing progressData through ref.
            return CommonRevitAPIMethods.GetExportElements(
                revitModelData,
                new ElementExStorage(),
                new AssemblyExStorage(),
                ReusePotentialAnalyzerHelper.GetAllReusePotentialElementIds(revitModelData),
                ref progressData);
        }
    }
}
