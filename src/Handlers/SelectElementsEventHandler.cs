/*
 * Selects elements in the active Revit document when its external event runs, and then calls an
 * optional follow-up action. Each constructor stores only the data its selection kind needs: a
 * single id, an id plus a count, or an id list. Execute switches on the stored
 * SelectionCommandType to build the set of ids and passes that set to one shared selection call.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Helpers;
using System;
using System.Collections.Generic;

namespace ReversibleBIMModule.Handlers
{
    internal class SelectElementsEventHandler : IExternalEventHandler
    {
        private readonly int elementId;
        private readonly int numberOfElementsFromSequence;
        private readonly SelectionCommandType selectionType;
        private readonly IList<int> elementList;

        public Action ExecuteActionAfterSelectingInstances { get; set; }

        /// <summary>
        /// Only elementId is set; numberOfElementsFromSequence stays 0 unless the three-argument
        /// overload chains through here.
        /// </summary>
        public SelectElementsEventHandler(SelectionCommandType selectionCommandType, int elementId)
        {
            this.elementId = elementId;
            selectionType = selectionCommandType;
        }

        public SelectElementsEventHandler(SelectionCommandType selectionCommandType, IList<int> elementList)
        {
            this.elementList = elementList;
            selectionType = selectionCommandType;
        }

        public SelectElementsEventHandler(SelectionCommandType selectionCommandType, int elementId, int numberOfElementsFromSequence) : this(selectionCommandType, elementId)
        {
            this.numberOfElementsFromSequence = numberOfElementsFromSequence;
        }

        /// <summary>
        /// This parameterless form accepts only LastInSequence, because that case needs no id or
        /// list. Any other type throws.
        /// </summary>
        public SelectElementsEventHandler(SelectionCommandType selectionCommandType)
        {
            if (selectionCommandType != SelectionCommandType.LastInSequence) throw new Exception("Not implemented");

            this.selectionType = selectionCommandType;
        }

        public void Execute(UIApplication app)
        {
            RevitModelData revitModelData = new RevitModelData(app);
            // Starts empty, so a selection type with no case below ends up selecting nothing.
            ICollection<ElementId> toBeSelected = new List<ElementId>();

            switch (selectionType)
            {
                case SelectionCommandType.ElementsOfSameType:
                    {
                        using Element element = revitModelData.RvtDocument.GetElement(new ElementId(elementId));
                        // The element is fetched only to find every element that shares its type,
                        // and it is disposed when the block ends.
                        toBeSelected = CommonRevitAPIMethods.GetElementsOfTypeId(revitModelData, element);
                        break;
                    }
                case SelectionCommandType.MultipleElementsInSequence:
                    // Collects numberOfElementsFromSequence elements of the sequence, counted from
                    // the given element.
                    toBeSelected = AssemblySequenceHelper.GetElementsFromSequence(revitModelData, new ElementId(elementId), numberOfElementsFromSequence);
                    break;
                case SelectionCommandType.LastInSequence:
                    ElementId lastSequenceId = AssemblySequenceHelper.GetLastElementInSequenceId(revitModelData);

                    if (lastSequenceId == ElementId.InvalidElementId)
                    {
                        MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, $"No last element!\nAssembly sequence is not defined!");
                    }

                    toBeSelected.Add(lastSequenceId);
                    break;
                case SelectionCommandType.SingleElement:
                    toBeSelected.Add(new ElementId(elementId));
                    break;
                case SelectionCommandType.MultipleElements:
                    // Ids are copied into the selection, and then the caller's own list is
                    // emptied, because the handler holds a reference to that list rather than a
                    // copy.
                    foreach (int eid in elementList)
                    {
                        toBeSelected.Add(new ElementId(eid));
                    }

                    elementList.Clear();
                    break;
            }

            // The follow-up action runs only after the selection has been applied.
            CommonRevitAPIMethods.SelectElements(revitModelData, toBeSelected);
            ExecuteActionAfterSelectingInstances?.Invoke();
        }

        public string GetName()
        {
            return $"RBM-SelectElements {RevitClientInfo.RevitVersion}";
        }
    }
}
