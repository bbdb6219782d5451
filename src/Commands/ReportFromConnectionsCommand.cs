/*
 * Shows a report of connections to following elements. It runs only when CommonRevitAPIMethods
 * finds equal counts of connected elements and elements in assembly; otherwise it warns and
 * selects the elements that block the total RP calculation. The values of the connection
 * dictionary become the rows of a list view model, which is shown in a modal ReportDialog headed
 * "From connections".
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
    class ReportFromConnectionsCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            if (!CommonRevitAPIMethods.IsEqualNumberOfConnectedAndElementsInAssembly(revitModelData))
            {
                MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Some smart message that will tell user that he needs to define all connections and to create assembly sequence for all elements");
                CommonRevitAPIMethods.SelectElementsInvalidForTotalRPCalculation(revitModelData);
                return Result.Succeeded;
            }
            string header = "From connections";

            ReportFromToConnectionListUControlViewModel reportFromToConnectionListUControlViewModel = new ReportFromToConnectionListUControlViewModel();
            var connections = ReusePotentialAnalyzerHelper.GetFollowingElementsConnections(revitModelData);
            // A null dictionary ends the command without a dialog, but an empty one still opens an
            // empty report.
            if (connections is null)
                return Result.Succeeded;
            reportFromToConnectionListUControlViewModel.ReportElements = connections.Values.ToList();


            using (ReportDialog reportDialog = new ReportDialog(new ReportDialogViewModel(header, reportFromToConnectionListUControlViewModel)))
            {
                // Setting the Revit window as owner ties the modal report to Revit's main window.
                RbmCommon.Helpers.WindowInteropHandler.SetOwnerOfWpfWindow(reportDialog, revitModelData.RevitWindowHandle);
                reportDialog.ShowDialog();
            }

            return Result.Succeeded;
        }

    }
}
