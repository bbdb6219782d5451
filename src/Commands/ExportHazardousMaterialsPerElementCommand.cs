/*
 * Exports a list of elements that either carry hazardous material or have a connection at or above
 * FromConnection, using a template from the application's templates path. Model report elements
 * are collected while a progress window on its own STA thread shows the shared ProgressFormData.
 * The in-memory list is then filtered, and the export is skipped when nothing is left.
 * CancelRequested closes the window. It is set before each early return and again in the finally
 * block, so the window closes however the method ends.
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
    internal class ExportHazardousMaterialsPerElementCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Runs the base-class check with this command's assembly before asking for a file
            // name.
            VerifySecurityEvidenceForIsolatedStorage(GetType().Assembly);

            var saveFileDialog = RbmDataExporter.Helpers.SaveFileDialogHelper.GetSaveFileDialog("Hazardous element list");

            // A null or false result from the nullable-bool dialog stops the command.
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
                // The thread exits with no window if its argument is not an object array.
                if (objects == null) return;

                var progress = new ProgressForm(objects[0] as ProgressFormData);
                var revitRectangle = objects[1] as Rectangle;
                // Converts the Revit rectangle into a four-value array: Left, Top, Right, Bottom.
                if (revitRectangle != null) progress.RevitRectangle = new[] { revitRectangle.Left, revitRectangle.Top, revitRectangle.Right, revitRectangle.Bottom };
                progress.ShowDialog();
            })
            {
                // Progress bar has properties that requires STA
                ApartmentState = ApartmentState.STA
            };
            // The thread expects the progress data at index 0 and the Revit window rectangle at
            // index 1.
            progressFormThread.Start(new object[] { progressFormData, new Rectangle(revitModelData.UiApplication.MainWindowExtents) });
            // Gives the progress thread 300 ms to show its window before collection starts.
            Thread.Sleep(300);

            // The finally block closes the progress window however collection and export end.
            try
            {
                // progressFormData is shared by ref with collection, so the window displays
                // collection progress as it happens.
                var modelReport = CommonRevitAPIMethods.GetModelReportElements(revitModelData, new ElementExStorage(), new AssemblyExStorage(), ReusePotentialAnalyzerHelper.GetAllReusePotentialElementIds(revitModelData), ref progressFormData);

                // Cancel export if user cancel element collection or no elements are found
                if (modelReport.Elements == null)
                {
                    // Closes the progress window before the early return.
                    progressFormData.CancelRequested = true;
                    return Result.Succeeded;
                }

                // An element is dropped only if it has no hazardous material and none of its
                // connection values reaches the integer value of ConnectionType.FromConnection.
                // For example, an element without hazardous material whose connection values all
                // lie below that value is removed. The same element with one value at or above it
                // is kept. Only the in-memory report changes, not the model.
                modelReport.Elements.RemoveAll(x => !x.HasHazardousMaterial && !x.ElementConnections.Values.Any(y => y >= (int)ConnectionType.FromConnection));

                // If no elements has hazardous materials, cancel export
                if (modelReport.Elements.Count == 0)
                {
                    // Stops without a report when no element passed the filter, after closing the
                    // progress window.
                    progressFormData.CancelRequested = true;
                    return Result.Succeeded;
                }

                // Switches the shared progress to an indeterminate bar for the export, which
                // reports no steps.
                progressFormData.ResetSteps();
                progressFormData.IsIndeterminate = true;
                progressFormData.ProgressText = "Generating report... This operation can't be canceled!";

                // Debug information
                var exportStopwatch = new System.Diagnostics.Stopwatch();

                // Execute the command
                exportStopwatch.Start();
                // The template location comes from the application command, and the output path
                // comes from the dialog.
                ExportExcelReport.ExportHazardousElementsPerFunction(applicationCommand.TemplatesPath, saveFileDialog.FileName, modelReport);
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
