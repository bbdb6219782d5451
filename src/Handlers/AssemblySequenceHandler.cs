/*
 * Runs the modeless assembly-sequence dialog for Revit and keeps its two element lists in step
 * with the model. HandleAssemblySequence opens one dialog, hooks the application's Idling event
 * and creates an external event, all held in static fields, so one dialog exists per session. On
 * each idle pass the handler checks the dialog's request flags. When a refresh is requested, it
 * prunes copied elements in a transaction and resequences gaps. It then splits the document's
 * physical elements by whether they carry assembly-sequence storage, sorts both lists, wraps
 * parallel-assembly groups in start and end markers and hands the lists to the dialog.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using RbmCommon.Helpers;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.Models;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReversibleBIMModule.Handlers
{
    internal static class AssemblySequenceHandler
    {
        public static UIApplication UIApplication;

        public static AssemblySequenceDialog assemblySequenceDialog;

        public static ExternalEvent ExternalEvent { get; set; }

        public static BaseExternalEventHandler BaseExternalEventHandler { get; set; }

        /// <summary>
        /// Entry point for the command: it shows the dialog without blocking Revit and returns at
        /// once. The lists are filled later by the Idling handler, not here.
        /// </summary>
        internal static Result HandleAssemblySequence(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // A dialog that is still open is left as it is, so a second call never creates a
            // second window, a second Idling subscription or a second external event.
            if (assemblySequenceDialog != null && !assemblySequenceDialog.IsClosed)
            {
                return Result.Succeeded;
            }

            assemblySequenceDialog = new AssemblySequenceDialog(new AssemblySequenceDialogViewModel());
            WindowInteropHandler.SetOwnerOfWpfWindow(assemblySequenceDialog, revitModelData.RevitWindowHandle);

            UIApplication = revitModelData.UiApplication;
            // All model reads for the dialog happen in this callback, because Idling runs inside
            // Revit's API context and the modeless dialog's own WPF events do not.
            UIApplication.Idling += UiApplication_Idling;

            BaseExternalEventHandler = new BaseExternalEventHandler();
            // One external event serves the session. Its handler forwards to whatever
            // ExecuteAction is assigned before the event is raised.
            ExternalEvent = ExternalEvent.Create(BaseExternalEventHandler);

            assemblySequenceDialog.Show();

            return Result.Succeeded;
        }

        /// <summary>
        /// Revit calls this on every idle pass. It does real work only when the dialog has set
        /// IsRequestedSelectionFromModel.
        /// </summary>
        private static void UiApplication_Idling(object sender, IdlingEventArgs e)
        {
            UIApplication uiapp = sender as UIApplication;

            // Once the user has closed the dialog, the subscription and the external event are
            // released, which ends this dialog's session.
            if (assemblySequenceDialog.IsClosed)
            {
                UIApplication.Idling -= UiApplication_Idling;
                if (ExternalEvent != null) ExternalEvent.Dispose();
                return;
            }
            else if (uiapp.ActiveUIDocument == null)
            {
                // With no active document there is nothing to list, so the handler unhooks itself
                // and closes the dialog.
                if (!assemblySequenceDialog.IsClosed)
                {
                    UIApplication.Idling -= UiApplication_Idling;
                    assemblySequenceDialog.Close();
                }
                return;
            }

            if (!assemblySequenceDialog.IsRequestedSelectionFromModel) return;

            // The flag is cleared before any work, so one request produces one refresh even if a
            // later step throws.
            assemblySequenceDialog.IsRequestedSelectionFromModel = false;
            Document doc = uiapp.ActiveUIDocument.Document;
            RevitModelData revitModelData = new RevitModelData(uiapp);

            // A filter-by-selection request only sends the current selection's integer ids to the
            // dialog as a set and skips the list rebuild.
            if (assemblySequenceDialog.IsFilterBySelectedRequested)
            {
                assemblySequenceDialog.IsFilterBySelectedRequested = false;
                IEnumerable<int> filteredElementsBySelection = CommonRevitAPIMethods.GetSelectedElementIds(revitModelData).Select(x => x.IntegerValue);
                assemblySequenceDialog.SetFilterBySelectionList(new HashSet<int>(filteredElementsBySelection));
                return;
            }
            IAssemblyStorage<AssemblySequenceExStorage> assemblySequence = new AssemblyExStorage();
            IProjectStorage<ProjectExStorage> projectStorageManager = new ProjectStorage();

            Dictionary<int, SequenceElement> extStorageInReusedElements;

            // Pruning writes to element storage, so it runs in its own committed transaction. The
            // map it returns drives the gap check below.
            using (Transaction tr = new Transaction(revitModelData.RvtDocument, "RBM-RemoveCopiedElements"))
            {
                tr.Start();

                extStorageInReusedElements = AssemblySequenceHelper.PruneModelFromCopiedElements(revitModelData, assemblySequence);

                tr.Commit();
            }

            ProjectExStorage projectExStore = null;

            // Project storage is read only when pruning returned entries; an empty map skips the
            // resequencing check entirely.
            if (extStorageInReusedElements.Count > 0)
            {
                projectExStore = projectStorageManager.GetOrCreateExtensibleStorageOnElement(revitModelData.UniqueElement, true);
                if (extStorageInReusedElements.Count < projectExStore.SequenceCount)
                {
                    //There was at least one element for which we need to check if it was in an assembly sequence.
                    //The number of extStorageInReusedElements indicates their number but we don't know if they were part of an assembly sequence.
                    //SequenceCount holds the current number of elements that are in the assembly sequence.
                    //If this number is lower then there is a 'gap' in the sequence and we need to resequence it.
                    AssemblySequenceHelper.OverwriteModelData(revitModelData, AssemblySequenceHelper.GetElementsForGapFixing(revitModelData, extStorageInReusedElements));
                }
            }

            List<AssemblyElementViewModel> listOfHandledElements = new List<AssemblyElementViewModel>();
            List<AssemblyElementViewModel> listOfNotHandledElements = new List<AssemblyElementViewModel>();

            IEnumerable<Element> allFilteredPhysicalElements = CommonRevitAPIMethods.GetAllPhysicalElements(revitModelData.RvtDocument);

            foreach (Element element in allFilteredPhysicalElements)
            {
                AssemblySequenceExStorage elementExStorage = assemblySequence.GetOrCreateExtensibleStorageOnElement(element, true);
                // Elements whose storage reports SchemaExists go to the sequenced list; all others
                // go to the not-in-sequence list, built from the same fields.
                if (elementExStorage.SchemaExists)
                {
                    listOfHandledElements.Add(new AssemblyElementViewModel(
                        elementExStorage.SchemaExists,
                        elementExStorage.InGroup,
                        elementExStorage.GroupId,
                        CommonRevitAPIMethods.GetElementInfo(revitModelData, element)));
                }
                else
                {
                    listOfNotHandledElements.Add(new AssemblyElementViewModel(
                        elementExStorage.SchemaExists,
                        elementExStorage.InGroup,
                        elementExStorage.GroupId,
                        CommonRevitAPIMethods.GetElementInfo(revitModelData, element)));
                }
            }

            // The sort must run before markers are inserted, because the marker loop assumes that
            // members of one group sit next to each other.
            listOfHandledElements.Sort(new SortElementsInAssemblySequence());

            for (int i = 0; i < listOfHandledElements.Count; i++)
            {
                // An unmarked parallel-assembly element opens a group. For example, [A(g0), B(g5),
                // C(g5), D(g0)] with B parallel at i=1 gives a start marker at 1 and i=2. The scan
                // passes B and C, stops at D with i=4, and inserts the end marker at 4, giving [A,
                // Start, B, C, End, D]. The outer i++ then lands on D.
                if (!listOfHandledElements[i].IsGroupEnding && !listOfHandledElements[i].IsGroupStart && listOfHandledElements[i].ElementIsInParallelAssembly)
                {
                    int firstGroupMemberIndex = i + 1;

                    listOfHandledElements.Insert(i, AssemblySequenceHelper.GetGroupStartViewModel());

                    i++;

                    for (; i < listOfHandledElements.Count && listOfHandledElements[firstGroupMemberIndex].GroupId == listOfHandledElements[i].GroupId; i++)
                    {
                    }

                    listOfHandledElements.Insert(i, AssemblySequenceHelper.GetGroupEndViewModel());
                }
            }

            listOfNotHandledElements.Sort(new SortElementsThatAreNotInAssemblySequence());

            assemblySequenceDialog.UpdateSelectionViewModel(listOfNotHandledElements, listOfHandledElements);
        }

        private static List<int> previousSelection = new List<int>();
    }
}
