/*
 * Mirrors the from-connections report, but for connections to previous elements. It first requires
 * equal counts of connected elements and elements in assembly; otherwise it warns and selects the
 * elements that block total RP calculation. The values of the helper's dictionary are listed in a
 * modal ReportDialog headed "To connections" and owned by the Revit window.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;
using ReversibleBIMModule.UI.ViewModels.ViewModelsUC;
using System.Linq;
using System.Windows;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class ReportToConnectionsCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Failing this check both shows a warning and changes the current selection, then ends
            // with Succeeded and no report.
            if (!CommonRevitAPIMethods.IsEqualNumberOfConnectedAndElementsInAssembly(revitModelData))
            {
                MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Some smart message that will tell user that he needs to define all connections and to create assembly sequence for all elements");
                CommonRevitAPIMethods.SelectElementsInvalidForTotalRPCalculation(revitModelData);
                return Result.Succeeded;
            }

            string header = "To connections";

            ReportFromToConnectionListUControlViewModel reportFromToConnectionListUControlViewModel = new ReportFromToConnectionListUControlViewModel();
            var connections = ReusePotentialAnalyzerHelper.GetPreviousElementsConnections(revitModelData);
            // A null dictionary means no report is shown. Only its values are used, so the keys
            // never reach the view model.
            if (connections is null)
                return Result.Succeeded;
            reportFromToConnectionListUControlViewModel.ReportElements = connections.Values.ToList();

            using (ReportDialog reportDialog = new ReportDialog(new ReportDialogViewModel(header, reportFromToConnectionListUControlViewModel)))
            {
                RbmCommon.Helpers.WindowInteropHandler.SetOwnerOfWpfWindow(reportDialog, revitModelData.RevitWindowHandle);
                reportDialog.ShowDialog();
            }

            return Result.Succeeded;
        }

    }
}
