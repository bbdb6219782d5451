/*
 * Upgrades the model's extensible storage structures while a progress form runs on its own thread.
 * The constructor turns off the base-class upgrade gate, which would otherwise block this command
 * on exactly the models that need it. After the user confirms, one ProgressFormData object is
 * shared between this thread and the form thread and is handed to UpgradeAll. UpgradeAll returns
 * error text, which is null or empty on success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using RbmCommon.UI.Dialogs;
using RbmCommon.UI.ViewModels;
using System;
using System.Threading;
using System.Windows;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class UpgradeModelCommand : ExternalCommandBase
    {
        public UpgradeModelCommand()
        {
            skipExtensibleStorageValidation = true;
        }

        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            bool? result = MessageHelper.ShowQuestion(revitModelData.RevitWindowHandle,
                "This command will upgrade the Revit model to the latest Reversible BIM structures.\n" +
                "Make sure that you have full and exclusive access to the model if you are using worksharing,\n" +
                "otherwise the upgrade will fail. This command may take some time to run.\n\n" +
                "Do you want to continue?");
            // A null answer is treated the same as no.
            if (!result.GetValueOrDefault())
            {
                return Result.Succeeded;
            }

            // Prepare form on background thread
            var progressFormData = new ProgressFormData
            {
                IsCancelEnabled = false,
                CancelRequested = false,
                ProgressText = "Preparing model upgrade...",
            };

            // The form runs on a separate thread so it can be shown while this thread is busy with
            // the upgrade. Its data arrives as an object array holding the shared ProgressFormData
            // and the Revit window rectangle, whose edges are passed on in Left, Top, Right,
            // Bottom order.
            var progressThread = new Thread((object data) =>
            {
                object[] actualData = data as object[];

                ProgressForm progressForm = new ProgressForm(actualData[0] as ProgressFormData);
                Rectangle revitWindow = actualData[1] as Rectangle;
                progressForm.RevitRectangle = new int[] { revitWindow.Left, revitWindow.Top, revitWindow.Right, revitWindow.Bottom };
                progressForm.ShowDialog();
            });
            // The apartment state must be set to STA before Start, because the form's window needs
            // a single-threaded apartment.
            progressThread.SetApartmentState(ApartmentState.STA);
            progressThread.Start(new object[] { progressFormData, new Rectangle(revitModelData.UiApplication.MainWindowExtents) });
            // Gives the progress thread a 300 ms head start before the upgrade begins on this
            // thread.
            Thread.Sleep(300);

            try
            {
                var upgradeErrorText = ExtensibleStorageUpgradeHelper.UpgradeAll(revitModelData, progressFormData);
                // CancelRequested is set to true after both success and failure, through the
                // shared object, once the upgrade has returned or thrown.
                progressFormData.CancelRequested = true;

                if (string.IsNullOrEmpty(upgradeErrorText))
                {
                    MessageHelper.ShowInformation(
                        revitModelData.RevitWindowHandle,
                        "Model upgrade successful!");
                }
                else
                {
                    MessageHelper.ShowError(
                        revitModelData.RevitWindowHandle,
                        "Model upgrade failed!\n" + upgradeErrorText);
                }
            }
            catch (Exception exc)
            {
                progressFormData.CancelRequested = true;
                MessageHelper.ShowError(
                    revitModelData.RevitWindowHandle,
                    "Model upgrade failed!\n" + exc);
            }            

            return Result.Succeeded;
        }
    }
}
