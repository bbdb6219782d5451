/*
 * Exports materials per element for the whole model to a file chosen by the user. The work runs in
 * a fixed order: save dialog, then a progress window on its own STA thread, then collection of
 * model report elements into the shared ProgressFormData, then the export. The progress object is
 * the only state both threads touch. The main thread writes counts and text into it, and the form
 * reads them until CancelRequested is set in the finally block.
 */
using System;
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
    internal class ExportMaterialsPerElementCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Runs the base-class check with this command's assembly before the dialog opens.
            VerifySecurityEvidenceForIsolatedStorage(GetType().Assembly);

            var saveFileDialog = RbmDataExporter.Helpers.SaveFileDialogHelper.GetSaveFileDialog("Materials per element");

            // The nullable-bool result cancels on both false and null.
            var dialogResult = saveFileDialog.ShowDialog();

            // Cancel operation if user did not provided file name
            if (dialogResult != true)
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
                // Nothing is shown when the thread argument is not an object array.
                if (objects == null) return;

                var progress = new ProgressForm(objects[0] as ProgressFormData);
                var revitRectangle = objects[1] as Rectangle;
                // Passes the Revit main window bounds to the form as Left, Top, Right, Bottom. A
                // missing rectangle leaves the property unset.
                if (revitRectangle != null) progress.RevitRectangle = new[] { revitRectangle.Left, revitRectangle.Top, revitRectangle.Right, revitRectangle.Bottom };
                // The worker thread stays blocked here until CancelRequested makes the form close.
                progress.ShowDialog();
            })
            {
                // Progress bar has properties that requires STA
                ApartmentState = ApartmentState.STA
            };
            // The element at index 0 must be the progress data and the element at index 1 the
            // window rectangle, because that is how the thread unpacks them.
            progressFormThread.Start(new object[] { progressFormData, new Rectangle(revitModelData.UiApplication.MainWindowExtents) });
            // Pauses 300 ms so the progress thread can open its window before collection.
            Thread.Sleep(300);

            // The finally block closes the progress window however collection and export end.
            try
            {
                // progressFormData is passed by ref into collection, so the counts it records
                // appear in the open window.
                var modelReport = CommonRevitAPIMethods.GetModelReportElements(revitModelData, new ElementExStorage(), new AssemblyExStorage(), ReusePotentialAnalyzerHelper.GetAllReusePotentialElementIds(revitModelData), ref progressFormData);

                // Cancel export if user cancel element collection or no elements are found
                if (modelReport.Elements == null)
                    return Result.Succeeded;

                // The export step has no measurable progress, so the counter is reset and the bar
                // runs as indeterminate.
                progressFormData.ResetSteps();
                progressFormData.IsIndeterminate = true;
                progressFormData.ProgressText = "Generating report... This operation can't be canceled!";

                // Debug information
                var exportStopwatch = new System.Diagnostics.Stopwatch();

                // Execute the command
                exportStopwatch.Start();
                // No template path is passed for this export, only the chosen file name and the
                // collected report.
                ExportExcelReport.ExportElementsPerFunction(saveFileDialog.FileName, modelReport);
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
