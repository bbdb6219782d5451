/*
 * Calculates reuse potential indicators for every reuse potential element and exports them to a
 * file the user names. This only happens after the same model-wide connection and assembly check
 * used by the intermediary matrix export has passed. The helper is built once from the
 * load-bearing totals and the following and previous connection maps, and that shared state is
 * then used for each element in turn. No progress window is shown.
 */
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
    internal class ExportRPIndicatorsPerElementCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Runs the base-class check with this command's assembly before the model check.
            VerifySecurityEvidenceForIsolatedStorage(GetType().Assembly);

            // If the check fails, the user is warned, the offending elements are selected, and the
            // command ends as Succeeded before any file dialog appears.
            if (!CommonRevitAPIMethods.IsEqualNumberOfConnectedAndElementsInAssembly(revitModelData))
            {
                // Warn a user
                Helpers.MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Some smart message that will tell user that he needs to define all connections and to create assembly sequence for all elements");
                CommonRevitAPIMethods.SelectElementsInvalidForTotalRPCalculation(revitModelData);
                return Result.Succeeded;
            }

            var saveFileDialog = RbmDataExporter.Helpers.SaveFileDialogHelper.GetSaveFileDialog("RP indicator per element");

            var dialogResult = saveFileDialog.ShowDialog();

            // Cancel operation if user did not provided file name
            if (dialogResult != true)
                return Result.Succeeded;

            // A null collection ends the command without a report or a message.
            var reusePotentialElements = ReusePotentialAnalyzerHelper.GetAllReusePotentialElements(revitModelData);

            if (reusePotentialElements == null)
                return Result.Succeeded;

            // The element collection is passed by ref, so this call can change it before the
            // indicators are calculated.
            var loadbearingTypesTotal = CommonRevitAPIMethods.GetLoadbearingTypes(revitModelData, ref reusePotentialElements);

            // The following and previous connection maps are each read once for the whole model
            // and shared by every indicator calculation.
            var followingElementsConnections = ReusePotentialAnalyzerHelper.GetFollowingElementsConnections(revitModelData);

            var previousElementsConnections = ReusePotentialAnalyzerHelper.GetPreviousElementsConnections(revitModelData);


            // One helper holds the totals and both connection maps for the whole loop.
            var reusePotentialIndicatorHelper = new Helpers.ReusePotentialIndicatorHelper(revitModelData, loadbearingTypesTotal, followingElementsConnections, previousElementsConnections);

            foreach (var reusePotentialElementData in reusePotentialElements)
            {
                var reusePotentialElement = reusePotentialElementData.Value;
              
                // Each element is calculated with the whole collection available by ref and with
                // the project built date, so an element's indicators can draw on the other
                // elements.
                reusePotentialIndicatorHelper.CalculateReuseIndicators(ref reusePotentialElements, ref reusePotentialElement, revitModelData.ProjectBuiltDate);
            }

            // Only the dictionary values, meaning the calculated elements, are written to the
            // report.
            ExportExcelReport.ExportReusePotentialIndicators(saveFileDialog.FileName, reusePotentialElements.Values);

            Helpers.MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Report created!");

            // return result
            return Result.Succeeded;
        }
    }
}
