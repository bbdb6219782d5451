/*
 * Collects every element that carries the assembly-sequence storage schema, builds one report row
 * per element, and shows the rows in a modal report dialog owned by the Revit window. The assembly
 * storage supplies the element ids. The element storage is handed to GetElementReportData to fill
 * each row. The rows go into the list view model that the dialog's own view model wraps. No
 * transaction is opened, so the model is only read.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RbmCommon.Helpers;
using RbmCommon.Models;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;
using ReversibleBIMModule.UI.ViewModels.ViewModelsUC;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class AssemblyElementsReportCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            List<ElementReportData> reportElements = new List<ElementReportData>();
            IAssemblyStorage<AssemblySequenceExStorage> storage = new AssemblyExStorage();
            IReversibileModuleStorage<ReversibileModuleExStorage> elementStorage = new ElementExStorage();

            //Get elements in assembly
            List<ElementId> elementsInAssembly = storage.GetElementsWithSchema(revitModelData).ToList();

            // Rows are added in the order the assembly storage returns the ids; an empty result
            // still opens the dialog with an empty list.
            foreach (ElementId elementId in elementsInAssembly)
            {
                reportElements.Add(CommonRevitAPIMethods.GetElementReportData(revitModelData, elementStorage, elementId));
            }

            string title = "Elements in assembly sequence";
            ReportSequenceListUControlViewModel reportSequenceListUControlViewModel = new ReportSequenceListUControlViewModel
            {
                ReportElements = reportElements
            };

            // The dialog is disposed when the using block ends, and the command returns Succeeded
            // whatever the user does in it.
            using (ReportDialog reportDialog = new ReportDialog(new ReportDialogViewModel(title, reportSequenceListUControlViewModel)))
            {
                RbmCommon.Helpers.WindowInteropHandler.SetOwnerOfWpfWindow(reportDialog, revitModelData.RevitWindowHandle);
                reportDialog.ShowDialog();
            }

            return Result.Succeeded;
        }
    }
}
