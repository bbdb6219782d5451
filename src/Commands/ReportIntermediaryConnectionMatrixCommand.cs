/*
 * Builds an intermediary connection matrix from every reuse potential element, keyed by int, and
 * shows it in a modal ReportDialog owned by the Revit window. Unlike the from and to reports, it
 * runs no check on the counts of connected elements against elements in assembly first.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using RbmCommon.Models;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;
using ReversibleBIMModule.UI.ViewModels.ViewModelsUC;
using System.Collections.Generic;
using System.Windows;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class ReportIntermediaryConnectionMatrixCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            ReportIntermediaryConnectionsUControlViewModel reportIntermediaryConnectionsUControlViewModel = new ReportIntermediaryConnectionsUControlViewModel();

            Dictionary<int, ReusePotentialElement> reusePotentialElements = ReusePotentialAnalyzerHelper.GetAllReusePotentialElements(revitModelData);

            // A null result from the helper ends the command with no dialog.
            if (reusePotentialElements == null)
                return Result.Succeeded;

            // The table is generated before the dialog is built, so the view model is already
            // filled when the dialog opens.
            reportIntermediaryConnectionsUControlViewModel.GenerateTable(reusePotentialElements);

            using (ReportDialog reportDialog = new ReportDialog(new ReportDialogViewModel("Intermediary Matrix", reportIntermediaryConnectionsUControlViewModel)))
            {
                RbmCommon.Helpers.WindowInteropHandler.SetOwnerOfWpfWindow(reportDialog, revitModelData.RevitWindowHandle);
                reportDialog.ShowDialog();
            }

            return Result.Succeeded;
        }
    }
}
