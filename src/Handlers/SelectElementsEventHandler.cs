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
        private readonly SelectioCommandType selectionType;
        private readonly IList<int> elementList;

        public Action ExecuteActionAfterSelectingInstances { get; set; }

        public SelectElementsEventHandler(SelectioCommandType selectioCommandType, int elementId)
        {
            this.elementId = elementId;
            selectionType = selectioCommandType;
        }

        public SelectElementsEventHandler(SelectioCommandType selectioCommandType, IList<int> elementList)
        {
            this.elementList = elementList;
            selectionType = selectioCommandType;
        }

        public SelectElementsEventHandler(SelectioCommandType selectioCommandType, int elementId, int numberOfElementsFromSequence) : this(selectioCommandType, elementId)
        {
            this.numberOfElementsFromSequence = numberOfElementsFromSequence;
        }

        public SelectElementsEventHandler(SelectioCommandType selectioCommandType)
        {
            if (selectioCommandType != SelectioCommandType.LastInSequence) throw new Exception("Not implemented");

            this.selectionType = selectioCommandType;
        }

        public void Execute(UIApplication app)
        {
            RevitModelData revitModelData = new RevitModelData(app);
            ICollection<ElementId> toBeSelected = new List<ElementId>();

            switch (selectionType)
            {
                case SelectioCommandType.ElementsOfSameType:
                    {
                        using Element element = revitModelData.RvtDocument.GetElement(new ElementId(elementId));
                        toBeSelected = CommonRevitAPIMethods.GetElementsOfTypeId(revitModelData, element);
                        break;
                    }
                case SelectioCommandType.MultipleElementsInSequence:
                    toBeSelected = AssemblySequenceHelper.GetElementsFromSequence(revitModelData, new ElementId(elementId), numberOfElementsFromSequence);
                    break;
                case SelectioCommandType.LastInSequence:
                    ElementId lastSequenceId = AssemblySequenceHelper.GetLastElementInSequenceId(revitModelData);

                    if (lastSequenceId == ElementId.InvalidElementId)
                    {
                        MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, $"No last element!\nAssembly sequence is not defined!");
                    }

                    toBeSelected.Add(lastSequenceId);
                    break;
                case SelectioCommandType.SingleElement:
                    toBeSelected.Add(new ElementId(elementId));
                    break;
                case SelectioCommandType.MultipleElements:
                    foreach (int eid in elementList)
                    {
                        toBeSelected.Add(new ElementId(eid));
                    }

                    elementList.Clear();
                    break;
            }

            CommonRevitAPIMethods.SelectElements(revitModelData, toBeSelected);
            ExecuteActionAfterSelectingInstances?.Invoke();
        }

        public string GetName()
        {
            return $"RBM-SelectElements {RevitClientInfo.RevitVersion}";
        }
    }
}
