/*
 * Computes a disassembly step count for every reuse-potential element and writes it, as text, into
 * each element's RBIM Disassembly Steps parameter inside one transaction. It first checks that
 * every element has connections and an assembly sequence; if not, it warns, selects the invalid
 * elements and leaves the model untouched. The count comes from comparing each element's sequence
 * number with those of its direct neighbours and of the neighbours' own neighbours. Intermediary
 * elements are not counted and receive 0.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RbmCommon;
using RbmCommon.Models;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class CalculateDisassemblyStepsCommand : ExternalCommandBase
    {
        /// <summary>
        /// Counts the unprocessed neighbours of reusePotentialElement, excluding current, that are
        /// non-intermediary with a sequence number at or above currentSequenceNumber, plus 1 if any
        /// unprocessed neighbour is intermediary. Counted neighbours are added to processed through
        /// the ref set, so a later call skips them; intermediaries are not added. Example:
        /// neighbours 5 (intermediary), 7 (sequence 3), 9 (sequence 1) with currentSequenceNumber 2
        /// gives n = {7} plus 1, so 2.
        /// </summary>
        public int GetNumberOfSequences(int current, int currentSequenceNumber, Dictionary<int, ReusePotentialElement> reusePotentialElements, ReusePotentialElement reusePotentialElement, ref HashSet<int> processed)
        {
            if (reusePotentialElement.ElementConnections.Count == 0)
                return 0;

            int numberOfSequences = 0;
            HashSet<int> n = new HashSet<int>();
            foreach (var c in reusePotentialElement.ElementConnections)
            {
                // Every key in ElementConnections must exist in reusePotentialElements, or the
                // indexer throws KeyNotFoundException.
                if (c.Key != current && !processed.Contains(c.Key))
                {
                    if (reusePotentialElements[c.Key].ElementBasicInfo.IsIntermediary)
                    {
                        numberOfSequences = 1;
                    }
                    else if (currentSequenceNumber <= reusePotentialElements[c.Key].SequenceNumber)
                    {
                        n.Add(c.Key);
                        processed.Add(c.Key);
                    }
                }
            }

            return n.Count + numberOfSequences;
        }

        /// <summary>
        /// Dictionary keys are integer element ids; they are turned back into ElementIds when the
        /// result is written.
        /// </summary>
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            // Returning Succeeded here ends the command without opening the transaction, so no
            // parameter is changed.
            if (!CommonRevitAPIMethods.IsEqualNumberOfConnectedAndElementsInAssembly(revitModelData))
            {
                MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Some smart message that will tell user that he needs to define all connections and to create assembly sequence for all elements");
                CommonRevitAPIMethods.SelectElementsInvalidForTotalRPCalculation(revitModelData);
                return Result.Succeeded;
            }

            Dictionary<int, ReusePotentialElement> reusePotentialElements = ReusePotentialAnalyzerHelper.GetAllReusePotentialElements(revitModelData);
            if (reusePotentialElements == null)
                return Result.Succeeded;

            using (Transaction transaction = new Transaction(revitModelData.RvtDocument, "RBIM-StoreDisassemblyStep"))
            {
                transaction.Start();

                // steps holds distinct sequence numbers, so neighbours sharing a sequence number
                // count as one step.
                foreach (var reusePotentialElement in reusePotentialElements)
                {
                    int stepNumber = 0;
                    HashSet<int> steps = new HashSet<int>();

                    // Intermediary elements skip the whole calculation and keep stepNumber 0,
                    // which is still written below.
                    if (!reusePotentialElement.Value.ElementBasicInfo.IsIntermediary)
                    {
                        foreach (var conn in reusePotentialElement.Value.ElementConnections)
                        {
                            var connectedElement = reusePotentialElements[conn.Key];
                            // Reaching an intermediary adds a step marked 1, plus each
                            // later-or-equal sequence found behind it. Because steps keeps
                            // distinct values, this 1 and a real sequence number 1 count once.
                            if (connectedElement.ElementBasicInfo.IsIntermediary)
                            {
                                steps.Add(1);
                                foreach (var neighbourConnection in connectedElement.ElementConnections)
                                {
                                    //ako je connectovan intermidary element sa trenutnim elementom, preskoci i njega

                                    if (neighbourConnection.Key == reusePotentialElement.Key) continue;

                                    var neighbourElement = reusePotentialElements[neighbourConnection.Key];
                                    if (!neighbourElement.ElementBasicInfo.IsIntermediary && neighbourElement.SequenceNumber >= reusePotentialElement.Value.SequenceNumber)
                                    {
                                        steps.Add(neighbourElement.SequenceNumber);
                                    }
                                }
                                // The continue keeps an intermediary from also being compared by
                                // sequence number below.
                                continue;
                            }

                            //ponavljanje triju koraka: uzmi reuse potential element i pronadji mu zadnji veci sequence od svih koji su mu spojeni 
                            if (connectedElement.SequenceNumber < reusePotentialElement.Value.SequenceNumber)
                            {
                                // With integer sequence numbers this holds only when the neighbour
                                // is exactly one sequence earlier. Then only its own neighbours
                                // with a strictly higher sequence are added, not the neighbour
                                // itself. Example: element at 3, neighbour at 2 whose other
                                // neighbours are at 5 and 3, adds only 5. A gap of two or more
                                // adds nothing.
                                if ((reusePotentialElement.Value.SequenceNumber - connectedElement.SequenceNumber) <= 1)
                                {
                                    foreach (var neighbourConnection in connectedElement.ElementConnections)
                                    {
                                        //ako je connectovan intermidary element sa trenutnim elementom, preskoci i njega

                                        if (neighbourConnection.Key == reusePotentialElement.Key) continue;

                                        var neighbourElement = reusePotentialElements[neighbourConnection.Key];
                                        if (!neighbourElement.ElementBasicInfo.IsIntermediary && neighbourElement.SequenceNumber > reusePotentialElement.Value.SequenceNumber)
                                        {
                                            steps.Add(neighbourElement.SequenceNumber);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A neighbour at the same or a later sequence counts itself, and
                                // so do its non-intermediary neighbours at or above the element's
                                // sequence. Example: element at 2, neighbour at 3 whose other
                                // neighbours are at 4 and 1, gives {3, 4}, so 2 steps.
                                steps.Add(connectedElement.SequenceNumber);
                                foreach (var neighbourConnection in connectedElement.ElementConnections)
                                {
                                    //ako je connectovan intermidary element sa trenutnim elementom, preskoci i njega

                                    if (neighbourConnection.Key == reusePotentialElement.Key) continue;

                                    var neighbourElement = reusePotentialElements[neighbourConnection.Key];
                                    if (!neighbourElement.ElementBasicInfo.IsIntermediary && neighbourElement.SequenceNumber >= reusePotentialElement.Value.SequenceNumber)
                                    {
                                        steps.Add(neighbourElement.SequenceNumber);
                                    }
                                }
                            }
                        }

                        // A non-intermediary element with nothing collected still gets at least
                        // one step.
                        stepNumber = steps.Count == 0 ? 1 : steps.Count;
                    }

                    using (Element element = revitModelData.RvtDocument.GetElement(new ElementId(reusePotentialElement.Key)))
                    {
                        using (var p = element.get_Parameter(GlobalSettings.RbimDisassemblyStepsParameterGuid))
                        {
                            // The offending element is selected so the user can find it. The
                            // exception leaves the transaction uncommitted, so disposing it rolls
                            // back every value already written in this run.
                            if (p is null)
                            {
                                CommonRevitAPIMethods.SelectElements(revitModelData, new List<ElementId>() { element.Id });
                                throw new System.Exception("Missing \"RBIM Disassembly Steps\" parameter on selected element!");
                            }
                            p.Set(stepNumber.ToString());
                        }
                    }
                }

                transaction.Commit();
            }

            // Shown only after the commit succeeds.
            MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "RBIM Disassembly Steps calculated!");
            return Result.Succeeded;
        }
    }
}
