/*
 * Writes a batch of new assembly-sequence numbers to the model when its external event runs, then
 * calls an optional follow-up action. The whole batch goes into one transaction, so an exception
 * leaves the model unchanged and shows a full error report.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Models;
using System;
using System.Collections.Generic;
using System.Windows;

namespace ReversibleBIMModule.Handlers
{
    internal class UpdateAssemblySequenceNrEventHandler : IExternalEventHandler
    {
        private readonly Window parentWindow;
        /// <summary>
        /// Keyed by integer element id; each value is the new sequence data for that element.
        /// </summary>
        private readonly Dictionary<int, SequenceElement> updateValues;

        public Action ExecuteActionAfterSelectingInstances { get; set; }

        public UpdateAssemblySequenceNrEventHandler(Window parentWindow, Dictionary<int, SequenceElement> updateValues)
        {
            this.parentWindow = parentWindow;
            this.updateValues = updateValues;
        }

        public void Execute(UIApplication app)
        {
            RevitModelData revitModelData = new RevitModelData(app);
            try
            {
                using (Transaction tr = new Transaction(revitModelData.RvtDocument))
                {
                    tr.Start("RBM-UpdateAssemblySeqNr");
                    // parentWindow is passed to the helper, which can then parent any window it
                    // opens to the dialog.
                    AssemblySequenceHelper.OverwriteAssemblySequenceInModel(parentWindow, revitModelData, updateValues);
                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                MessageHelper.ShowFullError(revitModelData.RevitWindowHandle, $"Unexpected error occurred while updating assembly sequence number!\n", ex);
            }

            // The callback runs on success and on failure alike.
            ExecuteActionAfterSelectingInstances?.Invoke();
        }

        public string GetName()
        {
            return $"RBM-UpdateAssemblySeq {RevitClientInfo.RevitVersion}";
        }
    }
}
