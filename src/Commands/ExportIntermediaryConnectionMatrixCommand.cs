/*
 * Writes the intermediary connection matrix of the model's reuse potential elements to a CSV file.
 * The file is only produced after a model-wide check passes. If the check fails, the user is
 * warned, the elements that block the calculation are selected, and the command ends. No progress
 * window or background thread is used; the data is read and serialized directly on the calling
 * thread.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

using Microsoft.Win32;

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
    internal class ExportIntermediaryConnectionMatrixCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Runs the base-class check with this command's assembly first.
            VerifySecurityEvidenceForIsolatedStorage(GetType().Assembly);

            // This check runs before the file dialog, so the user is never asked for a path when
            // the matrix cannot be built.
            if (!CommonRevitAPIMethods.IsEqualNumberOfConnectedAndElementsInAssembly(revitModelData))
            {
                // Warn a user
                MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Some smart message that will tell user that he needs to define all connections and to create assembly sequence for all elements");
                // Selects the offending elements in Revit so the user can find them. The command
                // still returns Succeeded.
                CommonRevitAPIMethods.SelectElementsInvalidForTotalRPCalculation(revitModelData);
                return Result.Succeeded;
            }

            // define save file dialog parameters
            var saveFileDialog = new SaveFileDialog
            {
                AddExtension = true,
                Filter = "Comma-separated file (.csv)|*.csv",
                DefaultExt = ".csv",
                Title = "Save to CSV file",
                OverwritePrompt = true,
                FileName = "Intermediary matrix"
            };

            // show dialog and set result
            var dialogResult = saveFileDialog.ShowDialog();

            // cancel operation if user did not provided file name
            if (dialogResult != true)
                return Result.Succeeded;

            // A null result ends the command quietly, without writing a file or showing a message.
            var reusePotentialElements = ReusePotentialAnalyzerHelper.GetAllReusePotentialElements(revitModelData);

            if (reusePotentialElements == null)
                return Result.Succeeded;

            // Serializes the whole reuse potential element collection into the chosen CSV path.
            SpecialCSVSerializerHelper.SerializeToIntermediaryMatrix(saveFileDialog.FileName, reusePotentialElements);

            MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Report created!");

            // return result
            return Result.Succeeded;
        }
    }
}
