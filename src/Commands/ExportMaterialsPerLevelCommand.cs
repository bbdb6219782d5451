/*
 * Exports materials grouped by level for the whole model to a file the user selects. It follows
 * the sequence of save dialog, a progress window on an STA worker thread, collection of model
 * report elements, and the export. Both threads share one ProgressFormData: collection and this
 * thread write to it, and the form reads it. The finally block sets CancelRequested on every exit
 * once the thread is running.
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
    internal class ExportMaterialsPerLevelCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Runs the base-class check with this command's assembly before anything else.
            VerifySecurityEvidenceForIsolatedStorage(GetType().Assembly);

            var saveFileDialog = RbmDataExporter.Helpers.SaveFileDialogHelper.GetSaveFileDialog("Materials per level");

            // Nullable-bool result; only true continues.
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
                // A non-array argument ends the thread before any form is created.
                if (objects == null) return;

                var progress = new ProgressForm(objects[0] as ProgressFormData);
                var revitRectangle = objects[1] as Rectangle;
                // Gives the form the Revit main window bounds as Left, Top, Right, Bottom when the
                // rectangle is not null.
                if (revitRectangle != null) progress.RevitRectangle = new[] { revitRectangle.Left, revitRectangle.Top, revitRectangle.Right, revitRectangle.Bottom };
                // Keeps the worker thread inside the form's modal loop until the form closes.
                progress.ShowDialog();
            })
            {
                // Progress bar has properties that requires STA
                ApartmentState = ApartmentState.STA
            };
            // The thread reads index 0 as the progress data and index 1 as the Revit rectangle.
            progressFormThread.Start(new object[] { progressFormData, new Rectangle(revitModelData.UiApplication.MainWindowExtents) });
            // Waits 300 ms so the progress window is up before the collection starts.
            Thread.Sleep(300);

            // The finally block closes the progress window however collection and export end.
            try
            {
                // progressFormData is passed by ref, so the running window shows the counts
                // produced during collection.
                var modelReport = CommonRevitAPIMethods.GetModelReportElements(revitModelData, new ElementExStorage(), new AssemblyExStorage(), ReusePotentialAnalyzerHelper.GetAllReusePotentialElementIds(revitModelData), ref progressFormData);

                // Cancel export if user cancel element collection or no elements are found
                if (modelReport.Elements == null)
                    return Result.Succeeded;

                // Switches the bar to indeterminate mode for the export, which reports no steps.
                progressFormData.ResetSteps();
                progressFormData.IsIndeterminate = true;
                progressFormData.ProgressText = "Generating report... This operation can't be canceled!";
                // Pauses briefly so the form can pick up the new text before the export starts.
                Thread.Sleep(300);

                // Debug information
                var exportStopwatch = new System.Diagnostics.Stopwatch();

                // Execute the command
                exportStopwatch.Start();
                // Writes the report to the chosen path without a template path.
                ExportExcelReport.ExportMaterialsPerLevel(saveFileDialog.FileName, modelReport);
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
