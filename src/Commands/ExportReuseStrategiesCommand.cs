/*
 * Exports a reuse strategies workbook for the whole model into a folder the user picks. The file
 * is always named "Reuse strategies.xlsx" and is built from the "ReuseStrategies" template in the
 * application's templates path. While the model report elements are collected and exported, a
 * progress window on a separate STA thread shows the shared ProgressFormData. Setting
 * CancelRequested closes it, and the finally block does this on every exit after the thread
 * starts.
 */
using System;
using System.IO;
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
    internal class ExportReuseStrategiesCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Runs the base-class check with this command's assembly before the folder picker
            // opens.
            VerifySecurityEvidenceForIsolatedStorage(GetType().Assembly);

            // Asks for a folder rather than a file, because the file name is fixed later.
            var folderPath = RbmDataExporter.Helpers.SaveFileDialogHelper.GetDirectoryPicker(revitModelData.RevitWindowHandle);
            // A null path means the user closed the picker without choosing a folder, so the
            // command ends.
            if (folderPath == null)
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
                // The thread exits without a form when its argument is not an object array.
                if (objects == null) return;

                var progress = new ProgressForm(objects[0] as ProgressFormData);
                var revitRectangle = objects[1] as Rectangle;
                // Passes the Revit window bounds as Left, Top, Right, Bottom when a rectangle was
                // supplied.
                if (revitRectangle != null) progress.RevitRectangle = new[] { revitRectangle.Left, revitRectangle.Top, revitRectangle.Right, revitRectangle.Bottom };
                // The form runs modally here, keeping the worker thread alive until it closes.
                progress.ShowDialog();
            })
            {
                // Progress bar has properties that requires STA
                ApartmentState = ApartmentState.STA
            };
            // Index 0 holds the shared progress data and index 1 holds the Revit main window
            // rectangle.
            progressFormThread.Start(new object[] { progressFormData, new Rectangle(revitModelData.UiApplication.MainWindowExtents) });
            // Waits 300 ms so the window can appear before the collection.
            Thread.Sleep(300);

            // The finally block closes the progress window however collection and export end.
            try
            {
                // progressFormData is passed by ref, so the collection's progress shows in the
                // window.
                var modelReport = CommonRevitAPIMethods.GetModelReportElements(revitModelData, new ElementExStorage(), new AssemblyExStorage(), ReusePotentialAnalyzerHelper.GetAllReusePotentialElementIds(revitModelData), ref progressFormData);

                // Cancel export if user cancel element collection or no elements are found
                if (modelReport.Elements == null)
                    return Result.Succeeded;

                // The bar is reset and set to indeterminate, because the export step gives no
                // progress counts.
                progressFormData.ResetSteps();
                progressFormData.IsIndeterminate = true;
                progressFormData.ProgressText = "Generating report... This operation can't be canceled!";
                Thread.Sleep(300);

                // Debug information
                var exportStopwatch = new System.Diagnostics.Stopwatch();

                // Execute the command
                exportStopwatch.Start();
                // For example, choosing folder D gives the output path Path.Combine(D, "Reuse
                // strategies.xlsx"). "ReuseStrategies" selects the template inside TemplatesPath.
                ExportExcelReport.ExportExcelFile(applicationCommand.TemplatesPath, Path.Combine(folderPath, "Reuse strategies.xlsx"), "ReuseStrategies", modelReport);
                exportStopwatch.Stop();

                // The message speaks of reports in the plural, although this call writes a single
                // workbook.
                Helpers.MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Reports created!");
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
