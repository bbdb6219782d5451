/*
 * Runs connection detection from a 3D view, either over the whole model or for one selected
 * physical element. After the checks and a Yes/No/Cancel choice, it prunes stored connections to
 * deleted elements. It then starts a progress window on its own STA thread, and either computes
 * and saves model-wide connections or selects the elements that touch the selected one.
 * ProgressFormData is shared between this thread and the window's thread. The detection helpers
 * take it by ref, and their results are used only when CancelRequested is still false.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RbmCommon.UI.Dialogs;
using RbmCommon.UI.ViewModels;
using RbmCommon.Models;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;
using System.Windows;
using ReversibleBIMModule.Models;
using System.Windows.Forms;
using ReversibleBIMModule.Interfaces;
using System.Threading;

namespace ReversibleBIMModule.Handlers
{
    /// <summary>
    /// Class containing methods for handling actions with model elements connections.
    /// </summary>
    internal class DetectConnectionHandler
    {
        /// <summary>
        /// Detects connections between solid structural or architectural elements in Revit model.
        /// Allows reevaluation of existing connections. This can be usefull when updating BIM model to newer version of in any other way.
        /// </summary>
        /// <param name="revitModelData">Data object containing aggregated data about Revit exported model.</param>
        /// <param name="applicationCommand">Revit application command data object.</param>
        /// <returns>Revit result object.</returns>
        internal static Autodesk.Revit.UI.Result DetectConnections(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Detection only runs with a 3D view active; any other view shows a message and ends
            // the command.
            if (revitModelData.RvtDocument.ActiveView.ViewType != ViewType.ThreeD)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Wrong view type!\nPlease, open 3D view first!");
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            if (revitModelData.RvtDocument.IsWorkshared)
            {
                bool? proceedDecision = MessageHelper.ShowQuestion(revitModelData.RevitWindowHandle, "Workshared model warrning: This model is shared using Autodesk worksharing technology.\n" +
                    "Make sure to synchronize model with the central model before running this command.\n" +
                    "Do you want to continue?");
                // A null answer, such as closing the question box, is treated the same as No.
                if (proceedDecision != true)
                {
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
            }
            // The Yes/No/Cancel answer decides this flag. Yes keeps typed and removed connections
            // that were not found again, No deletes them, and Cancel or closing the box returns.
            bool deleteUnusedConnections = true;
            MessageBoxResult dialogResult = System.Windows.MessageBox.Show("Do you want to update connections?\n" +
                "Otherwise connections will be overwritten.\n" +
                "\n" +
                "Yes - Connections will be updated.\n" +
                "No - Connections will be overwritten.\n",
                "Possible data loss",
                System.Windows.MessageBoxButton.YesNoCancel,
                System.Windows.MessageBoxImage.Exclamation);
            List<Element> selectedElements;
            IReversibileModuleStorage<ReversibileModuleExStorage> storage;
            ProgressFormData progressFormData;
            switch (dialogResult)
            {
                case MessageBoxResult.Yes:
                    deleteUnusedConnections = false;
                    break;
                case MessageBoxResult.No:
                    break;
                case MessageBoxResult.Cancel:
                default:
                    return Autodesk.Revit.UI.Result.Succeeded;
            }
            selectedElements = CommonRevitAPIMethods.GetSelectedElements(revitModelData);
            storage = new ElementExStorage();
            // Pruning is committed in its own transaction before detection, so detection works on
            // stored data without references to deleted elements.
            using (Transaction transaction = new Transaction(revitModelData.RvtDocument, "RBIM-UpdateModelConnections"))
            {
                transaction.Start();
                DetectConnectionHelper.PruneModelFromDeletedConnections(revitModelData, storage);
                transaction.Commit();
            }
            progressFormData = new ProgressFormData() { ProgressMax = 100, ProgressStep = 0, CancelRequested = false, CloseOnMax = false, ProgressText = "Collecting elements" };
            // The progress window gets its own STA thread so its modal ShowDialog does not block
            // this thread. The form data and Revit's main window extents go in one object array,
            // because ParameterizedThreadStart takes a single argument.
            Thread progressFormThread = new Thread(new ParameterizedThreadStart((object data) =>
            {
                object[] argumentArray = data as object[];
                ProgressForm progressForm = new ProgressForm((ProgressFormData)argumentArray[0]);
                Autodesk.Revit.DB.Rectangle rectangle = argumentArray[1] as Autodesk.Revit.DB.Rectangle;
                progressForm.RevitRectangle = new int[] { rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom };
                progressForm.ShowDialog();
                return;
            }));
            progressFormThread.SetApartmentState(ApartmentState.STA);
            progressFormThread.Start(new object[] { progressFormData, new Autodesk.Revit.DB.Rectangle(revitModelData.UiApplication.MainWindowExtents) });
            // This fixed pause gives the window thread time to start; nothing else waits for the
            // window to appear.
            Thread.Sleep(300);
            try
            {
                // With nothing selected, connections are detected and saved for the whole model.
                if (selectedElements.Count == 0)
                {
                    Dictionary<ElementId, SolidElementConnection> collidingElements = DetectConnectionHelper.ComputeModelElementsConnections(revitModelData, ref progressFormData);
                    // Saving is skipped after a cancel, so partial results are not written; the
                    // dictionary is cleared either way.
                    if (!progressFormData.CancelRequested)
                    {
                        DetectConnectionHelper.SaveModelIntersections(revitModelData, collidingElements, deleteUnusedConnections);
                    }
                    collidingElements.Clear();
                }
                else
                {
                    // Only the first selected element is used. A non-physical one ends the
                    // command, and the finally block still runs.
                    if (!CommonRevitAPIMethods.IsPhysicalElement(selectedElements[0]))
                    {
                        return Autodesk.Revit.UI.Result.Succeeded;
                    }
                    ICollection<ElementId> collidingElementIds = DetectConnectionHelper.GetElementsConnectedToElement(revitModelData, selectedElements[0], ref progressFormData);
                    if (!progressFormData.CancelRequested)
                    {
                        // The connected elements are only selected for the user, not saved.
                        CommonRevitAPIMethods.SelectElements(revitModelData, collidingElementIds);
                    }
                }
            }
            finally
            {
                // Closes the progress window when the work ends.
                progressFormData.CancelRequested = true;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
