/*
 * Builds an intermediary connections report from all reuse-potential elements and shows it in a
 * report dialog. A null result from the helper ends the command without a dialog.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using RbmCommon.Helpers;
using RbmCommon.Models;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;
using ReversibleBIMModule.UI.ViewModels.ViewModelsUC;

namespace ReversibleBIMModule.Handlers
{
    /// <summary>
    /// Class containing methods for handling reuse potential analysis of model elements.
    /// </summary>
    internal class ReusePotentialAnalyzerHandler
    {
        internal static Autodesk.Revit.UI.Result HandleReusePotentialAnalysis(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            ReportIntermediaryConnectionsUControlViewModel reportIntermediaryConnectionsUCViewModel = new ReportIntermediaryConnectionsUControlViewModel();
            // The map is keyed by integer element id; a null return is the only case that skips
            // the report.
            Dictionary<int, ReusePotentialElement> rmIdReusePotElemDataPairs = ReusePotentialAnalyzerHelper.GetAllReusePotentialElements(revitModelData);
            if (rmIdReusePotElemDataPairs == null) { return Autodesk.Revit.UI.Result.Succeeded; }
            // The table is filled before the dialog is built, so the dialog opens with its data
            // already in place.
            reportIntermediaryConnectionsUCViewModel.GenerateTable(rmIdReusePotElemDataPairs);
            using (ReportDialog dialog = new ReportDialog(new ReportDialogViewModel("Intermediary Matrix", reportIntermediaryConnectionsUCViewModel)))
            {
                WindowInteropHandler.SetOwnerOfWpfWindow(dialog, revitModelData.RevitWindowHandle);
                // The dialog result is ignored because the report only displays data and writes
                // nothing back.
                dialog.ShowDialog();
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
