/*
 * Removes one element, given by integer id, from the assembly sequence when its external event
 * runs, then calls the optional follow-up action. The removal runs in a transaction that is
 * committed only if the helper does not throw.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using System;

namespace ReversibleBIMModule.Handlers
{
    internal class DeleteElementFromSequenceEventHandler : IExternalEventHandler
    {
        private readonly int elementId;

        public Action ExecuteActionAfterSelectingInstances { get; set; }

        public DeleteElementFromSequenceEventHandler(int elementId)
        {
            this.elementId = elementId;
        }

        public void Execute(UIApplication app)
        {
            RevitModelData revitModelData = new RevitModelData(app);
            using (Transaction tr = new Transaction(revitModelData.RvtDocument))
            {
                // The transaction is started before the element is fetched, so the helper's
                // storage writes happen inside it.
                tr.Start("RBM-RemoveFromSequence");
                using Element element = revitModelData.RvtDocument.GetElement(new ElementId(elementId));
                try
                {
                    AssemblySequenceHelper.RemoveElementFromSequence(revitModelData, new AssemblyExStorage(), new ProjectStorage(), element);
                    tr.Commit();
                }
                catch (Exception ex)
                {
                    MessageHelper.ShowError(revitModelData.RevitWindowHandle, $"Action not allowed!\n{ex.Message}");
                }
            }

            // The callback runs whether the removal succeeded or failed.
            ExecuteActionAfterSelectingInstances?.Invoke();
        }

        public string GetName()
        {
            return $"RBM-SelectElements {RevitClientInfo.RevitVersion}";
        }
    }
}
