/*
 * Exports, for each collected model element, the types of its connections to a file chosen by the
 * user, using a template from the application's templates path. A progress window runs on a
 * separate STA thread and reads the same ProgressFormData that collection updates on this thread.
 * Before the export, every element's integer connection values are mirrored into a
 * ConnectionSubType dictionary. The finally block raises CancelRequested on every exit after the
 * thread starts, which closes the window.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

using Microsoft.Win32;

using RbmCommon.Helpers;
using RbmCommon.Models;
using RbmCommon.UI.Dialogs;
using RbmCommon.UI.ViewModels;

using RbmDataExporter.Handlers;

using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;

using RevitModelData = ReversibleBIMModule.RevitModelData;

using Rectangle = Autodesk.Revit.DB.Rectangle;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class ExportConnectionTypesPerElementCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Runs the base-class check on this command's assembly before any dialog opens.
            VerifySecurityEvidenceForIsolatedStorage(GetType().Assembly);

            var saveFileDialog = RbmDataExporter.Helpers.SaveFileDialogHelper.GetSaveFileDialog("Connections per element");

            // The result is a nullable bool.
            var dialogResult = saveFileDialog.ShowDialog();

            // Cancel operation if user did not provided file name
            if (dialogResult == false)
                return Result.Succeeded;

            // Prepare progress dialog
            var progressFormData = new ProgressFormData
            {
                ProgressMax = 100,
                ProgressStep = 0,
                CancelRequested = false,
                CloseOnMax = false,
                ProgressText = "Collecting elements"
            };

            // Start progress dialog in seperate thread
            var progressFormThread = new Thread(data =>
            {
                // Prepare progress dialog
                var objects = data as object[];
                // A start argument that is not an object array makes the thread exit without a
                // window.
                if (objects == null) return;

                var progress = new ProgressForm(objects[0] as ProgressFormData);
                var revitRectangle = objects[1] as Rectangle;
                // The Revit window extents reach the form as Left, Top, Right, Bottom in that
                // order. The array is only set when the rectangle is present.
                if (revitRectangle != null) progress.RevitRectangle = new[] { revitRectangle.Left, revitRectangle.Top, revitRectangle.Right, revitRectangle.Bottom };
                // This call blocks the worker thread for as long as the form stays open.
                progress.ShowDialog();
            })
            {
                // Progress bar has properties that requires STA
                ApartmentState = ApartmentState.STA
            };
            // Index 0 carries the shared progress data and index 1 carries the Revit main window
            // rectangle, matching how the thread unpacks them.
            progressFormThread.Start(new object[] { progressFormData, new Rectangle(revitModelData.UiApplication.MainWindowExtents) });
            // Waits 300 ms so the progress thread can put its window up before the collection
            // begins.
            Thread.Sleep(300);

            // The finally block closes the progress window however collection and export end.
            try
            {
                // progressFormData is passed by ref, so progress written during collection lands
                // in the object the form is watching.
                var modelReport = CommonRevitAPIMethods.GetModelReportElements(revitModelData, new ElementExStorage(), new AssemblyExStorage(), ReusePotentialAnalyzerHelper.GetAllReusePotentialElementIds(revitModelData), ref progressFormData);

                // Cancel export if user cancel element collection or no elements are found
                if (modelReport.Elements == null)
                    return Result.Succeeded;

                // Clears the collection steps and switches to an indeterminate bar, because the
                // export reports no steps.
                progressFormData.ResetSteps();
                progressFormData.IsIndeterminate = true;
                progressFormData.ProgressText = "Generating report... This operation can't be canceled!";
                Thread.Sleep(300);

                // Fix connection enum
                modelReport.Elements.ForEach(x => {
                    // Keeps each key and casts its integer value to ConnectionSubType. For
                    // example, an entry whose value is v becomes (ConnectionSubType)v under the
                    // same key, and ElementConnections itself stays unchanged.
                    x.ElementConnectionsAsEnum = x.ElementConnections.ToDictionary(k => k.Key, v => (ConnectionSubType)v.Value);
                });

                // Debug information
                var exportStopwatch = new System.Diagnostics.Stopwatch();

                // Execute the command
                exportStopwatch.Start();
                // Uses the templates path from the application command together with the file name
                // chosen in the dialog.
                ExportExcelReport.ExportConnectionsPerElement(applicationCommand.TemplatesPath, saveFileDialog.FileName, modelReport);
                exportStopwatch.Stop();

                Helpers.MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Report created!");
            }
            finally
            {
                // Kill progress window
                progressFormData.CancelRequested = true;
            }

            // Return result
            return Result.Succeeded;
        }
    }
}
