/*
 * Exports a tonnage and CO2 reuse report for the whole model to a file the user picks. After the
 * save dialog closes, a progress window runs on its own STA thread and shares one ProgressFormData
 * object with this thread. Element collection writes its progress into that object, and the text
 * and indeterminate mode are switched before the export. Setting CancelRequested closes the
 * window. The finally block sets that flag on every exit after the thread has started, including
 * the early return and any exception.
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

using RevitModelData = ReversibleBIMModule.RevitModelData;

using Rectangle = Autodesk.Revit.DB.Rectangle;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class ExportCircularityImpactCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Runs the base-class check with this command's assembly before any dialog is shown.
            VerifySecurityEvidenceForIsolatedStorage(GetType().Assembly);

            var saveFileDialog = RbmDataExporter.Helpers.SaveFileDialogHelper.GetSaveFileDialog("Tonnage and CO2 reuse options");

            // ShowDialog returns a nullable bool, so both false and null count as no file chosen.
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
                // If the start argument is not an object array, the thread ends without showing
                // any window.
                if (objects == null) return;

                var progress = new ProgressForm(objects[0] as ProgressFormData);
                var revitRectangle = objects[1] as Rectangle;
                // Hands the form the Revit main window's bounds as a [Left, Top, Right, Bottom]
                // array. A null rectangle leaves RevitRectangle unset.
                if (revitRectangle != null) progress.RevitRectangle = new[] { revitRectangle.Left, revitRectangle.Top, revitRectangle.Right, revitRectangle.Bottom };
                // ShowDialog blocks this worker thread until the form closes, which keeps the
                // form's message loop running while the main thread collects and exports.
                progress.ShowDialog();
            })
            {
                // Progress bar has properties that requires STA
                ApartmentState = ApartmentState.STA
            };
            // The thread reads the progress data from index 0 and the window extents from index 1,
            // so the order of this array must not change.
            progressFormThread.Start(new object[] { progressFormData, new Rectangle(revitModelData.UiApplication.MainWindowExtents) });
            // The 300 ms pause gives the new thread time to open the progress window before
            // collection starts.
            Thread.Sleep(300);

            // The finally block closes the progress window however collection and export end.
            try
            {
                // The element and assembly storage readers are fresh instances. progressFormData
                // goes by ref, so collection reports into the same object the form displays.
                var modelReport = CommonRevitAPIMethods.GetModelReportElements(revitModelData, new Helpers.ExtensibleStorage.ElementExStorage(), new Helpers.ExtensibleStorage.AssemblyExStorage(), ReusePotentialAnalyzerHelper.GetAllReusePotentialElementIds(revitModelData), ref progressFormData);

                // Cancel export if user cancel element collection or no elements are found
                if (modelReport.Elements == null)
                    return Result.Succeeded;

                // The export gives no step feedback, so the bar is reset and switched to
                // indeterminate mode.
                progressFormData.ResetSteps();
                progressFormData.IsIndeterminate = true;
                progressFormData.ProgressText = "Generating report... This operation can't be canceled!";
                Thread.Sleep(300);

                // Debug information
                var exportStopwatch = new System.Diagnostics.Stopwatch();

                // Execute the command
                exportStopwatch.Start();
                // Writes the workbook to the path chosen in the save dialog. No template path is
                // passed for this report, unlike some other exports.
                ExportExcelReport.ExportCircularityImpact(saveFileDialog.FileName, modelReport);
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
