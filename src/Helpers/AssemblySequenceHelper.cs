/*
 * Keeps an assembly sequence of Revit elements as a doubly linked list. Each element's extensible
 * storage holds its Previous and Next element ids (-1 for none) with a group flag and group id.
 * Its sequence number is kept as text in a parameter looked up by GUID, and one project element
 * records the first id, last id and count. Methods here read and prune the stored sequence into
 * SequenceElement dictionaries, renumber them, write a whole ordering back, unlink one element
 * while shifting later numbers, and walk a number of links from an element. Except
 * OverwriteModelData, which opens its own Transaction, the writing methods use SubTransactions or
 * direct edits and so need the caller's Transaction to be open.
 */
using Autodesk.Revit.DB;
using RbmCommon;
using RbmCommon.Models;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.Models;
using ReversibleBIMModule.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace ReversibleBIMModule.Helpers
{
  internal class AssemblySequenceHelper
  {
    /// <summary>
    /// Removes any information that was copied from a different model from the model. Returns a list of all elements in sequence.
    /// </summary>
    /// <param name="revitModelData">The <see cref="RevitModelData"/></param>
    /// <param name="sequenceStorage">A storage class for extesible storage of <see cref="AssemblySequenceExStorage"/></param>
    /// <returns>All elements in the sequence, except the deleted ones</returns>
    internal static Dictionary<int, SequenceElement> PruneModelFromCopiedElements(
      RevitModelData revitModelData,
      IAssemblyStorage<AssemblySequenceExStorage> sequenceStorage)
    {
      var elementsInSequence = new Dictionary<int, SequenceElement>();
      var allAssemblySequenceElements = sequenceStorage.GetElementsWithSchema(revitModelData);
      if (allAssemblySequenceElements.Count == 0)
      {
        return elementsInSequence;
      }

      for (int count = 0; count < allAssemblySequenceElements.Count; ++count)
      {
        using var currentElement = revitModelData.RvtDocument.GetElement(allAssemblySequenceElements[count]);
        var sequenceStorageOnCurrentElement = sequenceStorage.GetOrCreateExtensibleStorageOnElement(currentElement);
        // Invalid entries lose their entity and are left out of the result. If the deletion
        // throws, the exception is swallowed and the element is still skipped, so one bad element
        // does not stop the scan.
        if (!sequenceStorageOnCurrentElement.IsValid)
        {
          try
          {
            using var subTransaction = new SubTransaction(revitModelData.RvtDocument);
            _ = subTransaction.Start();
            _ = currentElement.DeleteEntity(AssemblySequenceExStorage.ExDataSchema);
            _ = subTransaction.Commit();
          }
          catch (Exception)
          {
            continue;
          }

          continue;
        }

        // The number comes from the parameter, not the storage, and is -1 when the parameter is
        // missing or blank. Dictionary.Add throws if the same element id is yielded twice.
        int sequenceNumber = AssemblySequenceHelper.GetAssemblySequenceNumber(currentElement);
        elementsInSequence.Add(currentElement.Id.IntegerValue, new SequenceElement()
        {
          ElementId = currentElement.Id.IntegerValue,
          Next = sequenceStorageOnCurrentElement.Next,
          Previous = sequenceStorageOnCurrentElement.Previous,
          SequenceNumber = sequenceNumber,
          InGroup = sequenceStorageOnCurrentElement.InGroup,
          GroupId = sequenceStorageOnCurrentElement.GroupId
        });
      }

      return elementsInSequence;
    }

    /// <summary>
    /// Writes the chain to output.txt on the desktop, replacing any earlier file. It starts at the
    /// element the SequenceElement comparer sorts first, then follows Next links rather than the
    /// sort order, stopping at -1. A Next id that is not a key in the dictionary makes the indexer
    /// throw KeyNotFoundException.
    /// </summary>
    internal static void DebugWriteSequence(RevitModelData revitModelData, Dictionary<int, SequenceElement> elementsInSequence)
    {
      if (elementsInSequence.Count == 0)
      {
        return;
      }
      var ordered = elementsInSequence.OrderBy(x => x.Value, new SequenceElement()).ToDictionary(x => x.Key, y => y.Value);
      var desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
      var fileName = Path.Combine(desktop, "output.txt");
      File.WriteAllText(fileName, "Debug write\n");

      int sequenceNumber = ordered.First().Value.SequenceNumber;

      var current = ordered.First().Value;
      while (true)
      {
        File.AppendAllText(fileName, current.ToString());
        if (current.Next == -1)
        {
          break;
        }

        current = ordered[current.Next];
      }
    }

    /// <summary>
    /// Fixes numbering gaps in the assembly sequencing. No elements are removed.
    /// </summary>
    /// <param name="revitModelData">The <see cref="RevitModelData"/></param>
    /// <param name="elementsInSequence">The <see cref="SequenceElement"/> dictionary</param>
    /// <returns>A dictionary of <see cref="SequenceElement"/>, with elements re-ordered</returns>
    internal static Dictionary<int, SequenceElement> GetElementsForGapFixing(RevitModelData revitModelData, Dictionary<int, SequenceElement> elementsInSequence)
    {
      // SequenceElement doubles as the comparer here, so its ordering decides which element counts
      // as first. An empty input makes First() throw InvalidOperationException.
      var orderedElements = elementsInSequence.OrderBy(x => x.Value, new SequenceElement()).ToDictionary(x => x.Key, y => y.Value);
      // The first element, grouped or not, keeps the first stored number.
      int sequenceNumber = orderedElements.First().Value.SequenceNumber - 1;
      int groupId = int.MinValue;

      // Consecutive elements with the same group id keep one number; ungrouped elements (-1) each
      // advance it. Example: stored 1,1,4,7 with groups 5,5,-1,-1 becomes 1,1,2,3, and stored
      // 1,3,4 ungrouped becomes 1,2,3.
      foreach (var element in orderedElements)
      {
        if (groupId != element.Value.GroupId)
        {
          groupId = element.Value.GroupId;
          ++sequenceNumber;
        }
        else if (groupId == -1 && element.Value.GroupId == -1)
        {
          ++sequenceNumber;
        }

        // The SequenceElement objects are shared with elementsInSequence, so the caller's
        // dictionary sees the new numbers as well.
        element.Value.SequenceNumber = sequenceNumber;
      }

      return orderedElements;
    }

    /// <summary>
    /// Numbers dialog rows in list order, starting at 1. Separator rows are markers: one with
    /// IsGroupStart opens a group and any other separator closes it. Each ungrouped element takes
    /// the next number, and every element inside a group shares one number, which also becomes its
    /// GroupId. Example: Start, A, B, End, C gives A=1 and B=1 (group 1), then C=2. An empty list,
    /// or one made only of separators, fails at the first index access.
    /// </summary>
    internal static void GenerateAssemblySequenceNumber(ref List<AssemblyElementViewModel> selectedElementViewModels)
    {
      int startsFrom = 0;
      if (selectedElementViewModels[0].IsSeparator)
      {
        startsFrom = selectedElementViewModels.FindIndex((x) => !x.IsSeparator);
      }

      int startingPoint = 1;
      selectedElementViewModels[startsFrom].GeneratedAssemblySequenceNumber = startingPoint;

      // Both hold row indexes, -1 for none. When they are equal the last marker was an end, or
      // there was none, so the row is outside a group. When lastSeparator is larger the last
      // marker was a start, so the row is inside a group.
      int lastSeparator = -1;
      int lastGroupEnd = -1;

      if (startsFrom > 0 && selectedElementViewModels[startsFrom - 1].IsGroupStart)
      {
        selectedElementViewModels[startsFrom].InGroup = true;
        selectedElementViewModels[startsFrom].GroupId = 1;
      }

      for (int count = 0; count < selectedElementViewModels.Count; ++count)
      {
        var element = selectedElementViewModels[count];
        if (element.IsSeparator)
        {
          if (element.IsGroupStart)
          {
            // A start directly after another start closes the earlier group. The number advances
            // only if that group held an element, i.e. the markers are more than one row apart.
            // After an end, or at the first marker, no advance is needed because ungrouped
            // elements already advanced it.
            if (lastSeparator != lastGroupEnd && lastSeparator != -1)
            {
              int difference = count - lastSeparator;
              if (difference > 1)
              {
                ++startingPoint;
              }
            }
          }
          else
          {
            // An end after a start advances past the group's shared number unless the group was
            // empty (markers on adjacent rows). An end with no open group changes nothing but
            // still records its index.
            if (lastSeparator != lastGroupEnd)
            {
              int difference = count - lastSeparator;
              if (difference > 1)
              {
                ++startingPoint;
              }
            }

            lastGroupEnd = count;
          }

          lastSeparator = count;

          continue;
        }

        if (lastSeparator == lastGroupEnd)
        {
          element.GeneratedAssemblySequenceNumber = startingPoint;
          ++startingPoint;
          element.InGroup = false;
          element.GroupId = -1;
        }
        else if (lastSeparator > lastGroupEnd)
        {
          // Inside a group the number is not advanced here; the closing marker advances it once
          // for the whole group.
          element.GeneratedAssemblySequenceNumber = startingPoint;
          element.InGroup = true;
          element.GroupId = startingPoint;
        }
      }
    }

    /// <summary>
    /// Overwrites the assembly sequence data of the given elements in the model.
    /// </summary>
    internal static void OverwriteModelData(
      RevitModelData revitModelData,
      Dictionary<int, SequenceElement> orderedElements)
    {
      IAssemblyStorage<AssemblySequenceExStorage> sequenceStorage = new AssemblyExStorage();
      IProjectStorage<ProjectExStorage> projectStorage = new ProjectStorage();

      using var transaction = new Transaction(revitModelData.RvtDocument, "RBM-RemoveDeletedElements");
      _ = transaction.Start();
      // The dictionary's enumeration order is taken as the sequence order. GroupId is written as
      // the element's own sequence number when InGroup is set and -1 otherwise, matching the
      // numbering where a group's id equals its shared number. An empty dictionary throws
      // IndexOutOfRangeException at ordered[0] after the Transaction has started.
      var ordered = orderedElements.ToArray();

      // handle first element (a single element is both first and last, so it gets -1 for both links):
      UpdateAssemblyExStorageAndParameterValue(revitModelData, sequenceStorage, ordered[0].Key, ordered[0].Value.SequenceNumber, -1, ordered.Length > 1 ? ordered[1].Key : -1, ordered[0].Value.InGroup, ordered[0].Value.InGroup ? ordered[0].Value.SequenceNumber : -1);

      // Middle elements get both neighbours' ids. With one or two elements this loop does not run,
      // and only the first and last calls write.
      for (int count = 1; count < ordered.Length - 1; ++count)
      {
        using var subTransaction = new SubTransaction(revitModelData.RvtDocument);
        _ = subTransaction.Start();
        UpdateAssemblyExStorageAndParameterValue(revitModelData, sequenceStorage,
          ordered[count].Key, ordered[count].Value.SequenceNumber,
          ordered[count - 1].Key, ordered[count + 1].Key, ordered[count].Value.InGroup, ordered[count].Value.InGroup ? ordered[count].Value.SequenceNumber : -1);
        _ = subTransaction.Commit();
      }


      int lastIndex = ordered.Length - 1;
      // handle last element:
      UpdateAssemblyExStorageAndParameterValue(revitModelData, sequenceStorage, ordered[lastIndex].Key, ordered[lastIndex].Value.SequenceNumber, lastIndex > 0 ? ordered[lastIndex - 1].Key : -1, -1, ordered[lastIndex].Value.InGroup, ordered[lastIndex].Value.InGroup ? ordered[lastIndex].Value.SequenceNumber : -1);
      // The first id, last id and count stored here are what RemoveElementFromSequence and
      // GetLastElementInSequenceId read later.
      projectStorage.CreateOrOverwriteExtensibleStorage(revitModelData.UniqueElement, ordered[0].Key, ordered[ordered.Length - 1].Key, ordered.Length);
      _ = transaction.Commit();
    }

    internal static void OverwriteAssemblySequenceInModel(Window window,
                                                            RevitModelData revitModelData,
                                                            Dictionary<int, SequenceElement> orderedElements)
    {
      IAssemblyStorage<AssemblySequenceExStorage> sequenceStorage = new AssemblyExStorage();
      IProjectStorage<ProjectExStorage> projectStorage = new ProjectStorage();

      // Pruning first captures which elements held sequence data before the rewrite, and drops
      // invalid entries, so those no longer in orderedElements can be cleared afterwards. Elements
      // in both sets are simply overwritten. It only uses SubTransactions and DeleteEntity, so a
      // Transaction must already be open.
      var allElementsInModel = PruneModelFromCopiedElements(revitModelData, sequenceStorage);

      CreateOrOverwriteAssemblySequenceInModel(revitModelData, sequenceStorage, projectStorage, orderedElements);
      // Elements taken out of the sequence in the dialog lose their sequence data, as in RemoveElementFromSequence.
      foreach (int elementId in allElementsInModel.Keys.Except(orderedElements.Keys))
        _ = revitModelData.RvtDocument.GetElement(new ElementId(elementId)).DeleteEntity(AssemblySequenceExStorage.ExDataSchema);
    }

    /// <summary>
    /// Writes orderedElements in enumeration order as the linked chain, each element in its own
    /// SubTransaction. The given GroupId is kept as is, unlike OverwriteModelData, which derives
    /// it. The project record is written inside the last SubTransaction. A single element gets -1
    /// for both links and is both first and last. An empty dictionary makes the indexing at
    /// ordered[0] throw.
    /// </summary>
    internal static void CreateOrOverwriteAssemblySequenceInModel(
      RevitModelData revitModelData,
      IAssemblyStorage<AssemblySequenceExStorage> sequenceStorage,
      IProjectStorage<ProjectExStorage> projectStorage,
      Dictionary<int, SequenceElement> orderedElements)
    {
      var ordered = orderedElements.ToArray();
      if (ordered.Length == 1)
      {
        using var subTransaction = new SubTransaction(revitModelData.RvtDocument);
        _ = subTransaction.Start();
        CreateAssemblyStorageAndParameterValue(revitModelData, sequenceStorage, ordered[0].Key, ordered[0].Value.SequenceNumber, -1, -1, ordered[0].Value.InGroup, ordered[0].Value.GroupId);
        projectStorage.CreateOrOverwriteExtensibleStorage(revitModelData.UniqueElement, ordered[0].Key, ordered[0].Key, 1);
        _ = subTransaction.Commit();
        return;
      }

      // handle first element:
      using (var subTransaction = new SubTransaction(revitModelData.RvtDocument))
      {
        _ = subTransaction.Start();
        CreateAssemblyStorageAndParameterValue(revitModelData, sequenceStorage, ordered[0].Key, ordered[0].Value.SequenceNumber, -1, ordered[1].Key, ordered[0].Value.InGroup, ordered[0].Value.GroupId);
        _ = subTransaction.Commit();
      }

      for (int count = 1; count < ordered.Length - 1; ++count)
      {
        using var subTransaction = new SubTransaction(revitModelData.RvtDocument);
        _ = subTransaction.Start();
        CreateAssemblyStorageAndParameterValue(revitModelData, sequenceStorage,
          ordered[count].Key, ordered[count].Value.SequenceNumber,
          ordered[count - 1].Key, ordered[count + 1].Key, ordered[count].Value.InGroup, ordered[count].Value.GroupId);
        _ = subTransaction.Commit();
      }

      int lastIndex = ordered.Length - 1;
      // handle last element:
      using (var subTransaction = new SubTransaction(revitModelData.RvtDocument))
      {
        _ = subTransaction.Start();
        CreateAssemblyStorageAndParameterValue(revitModelData, sequenceStorage, ordered[lastIndex].Key, ordered[lastIndex].Value.SequenceNumber, ordered[lastIndex - 1].Key, -1, ordered[lastIndex].Value.InGroup, ordered[lastIndex].Value.GroupId);
        projectStorage.CreateOrOverwriteExtensibleStorage(revitModelData.UniqueElement, ordered[0].Key, ordered[lastIndex].Key, ordered.Length);
        _ = subTransaction.Commit();
      }
    }

    /// <summary>
    /// Creates or replaces the element's sequence entity with the given links and group data. It
    /// then writes the number as decimal text, the form GetAssemblySequenceNumber parses back.
    /// </summary>
    private static void CreateAssemblyStorageAndParameterValue(
      RevitModelData revitModelData,
      IAssemblyStorage<AssemblySequenceExStorage> storage,
      int currentElementId, int sequenceNumber,
      int previousElement, int nextElement, bool inGroup, int groupId)
    {
      using var currentElement = revitModelData.RvtDocument.GetElement(new ElementId(currentElementId));
      storage.CreateOrOverwriteExtensibleStorage(currentElement, previousElement, nextElement, inGroup, groupId);
      currentElement.get_Parameter(GlobalSettings.RbimAssemblySequenceParameterGuid).Set(sequenceNumber.ToString());
    }

    /// <summary>
    /// Works as CreateAssemblyStorageAndParameterValue does, but goes through
    /// OverwriteElementSequence and discards its result.
    /// </summary>
    private static void UpdateAssemblyExStorageAndParameterValue(
      RevitModelData revitModelData,
      IAssemblyStorage<AssemblySequenceExStorage> storage,
      int currentElementId, int sequenceNumber,
      int previousElement, int nextElement, bool inGroup, int groupId)
    {
      using var currentElement = revitModelData.RvtDocument.GetElement(new ElementId(currentElementId));
      _ = storage.OverwriteElementSequence(currentElement, previousElement, nextElement, inGroup, groupId);
      currentElement.get_Parameter(GlobalSettings.RbimAssemblySequenceParameterGuid).Set(sequenceNumber.ToString());
    }

    /// <summary>
    /// Shifts down the numbers of every element after elementToStartFrom once the element that
    /// followed it has been unlinked. Expects elementToStartFrom to have a Next link, which
    /// RemoveElementFromSequence ensures. Its links must already be rewired, because the walk
    /// follows them.
    /// </summary>
    public static void UpdateAssemblySequenceAfterElementIsRemoved(RevitModelData revitModelData, IAssemblyStorage<AssemblySequenceExStorage> sequenceStorage, Element elementToStartFrom)
    {
      var currentStorage = sequenceStorage.GetOrCreateExtensibleStorageOnElement(elementToStartFrom);
      int currentSequence = GetAssemblySequenceNumber(elementToStartFrom);
      int offset = 1;
      // The next element may share this number or the removed one's (a group), or follow on
      // directly, in which case nothing needs renumbering. Example: current 4, next 6 gives
      // offset 1, so next becomes 5.
      if (currentStorage.Next != -1)
      {
        using (var element = revitModelData.RvtDocument.GetElement(new ElementId(currentStorage.Next)))
        {
          int sequenceNumber = GetAssemblySequenceNumber(element);

          if (sequenceNumber == currentSequence)
          {
            return;
          }
          else if (sequenceNumber - currentSequence == 1)
          {
            return;
          }
          else if (sequenceNumber - currentSequence > 1)
          {
            offset = sequenceNumber - currentSequence - 1;
          }
        }
      }

      // The same offset is subtracted from the whole tail, so group members keep sharing a number:
      // 4 followed by 6,6,7 becomes 5,5,6. If the next number is lower than the current one, for
      // example -1 from a missing parameter, the offset stays 1.
      while (true)
      {
        using (var element = revitModelData.RvtDocument.GetElement(new ElementId(currentStorage.Next)))
        {
          int sequenceNumber = GetAssemblySequenceNumber(element);
          using var transaction = new SubTransaction(revitModelData.RvtDocument);
          _ = transaction.Start();
          SetAssemblySequenceNumber(element, sequenceNumber - offset);
          _ = transaction.Commit();

          // Reloads storage from the element just renumbered to step to its Next. The loop ends at
          // the element whose Next is -1.
          currentStorage = sequenceStorage.GetOrCreateExtensibleStorageOnElement(element);
          if (currentStorage.Next == -1)
          {
            break;
          }
        }
      }
    }

    /// <summary>
    /// Returns -1 when the parameter is missing, has no value or holds only whitespace. Other text
    /// goes through Convert.ToInt32, which throws FormatException for non-numeric text and
    /// OverflowException outside the int range.
    /// </summary>
    internal static int GetAssemblySequenceNumber(Element element)
    {
      using var parameter = element.get_Parameter(GlobalSettings.RbimAssemblySequenceParameterGuid);
      return parameter == null || !parameter.HasValue || string.IsNullOrWhiteSpace(parameter.AsString()) ? -1 : Convert.ToInt32(parameter.AsString());
    }

    /// <summary>
    /// Writes the number as decimal text; the document must be inside an open Transaction or
    /// SubTransaction.
    /// </summary>
    internal static void SetAssemblySequenceNumber(Element element, int value)
    {
      element.get_Parameter(GlobalSettings.RbimAssemblySequenceParameterGuid).Set(value.ToString());
    }

    /// <summary>
    /// Walks up to |numberOfElements| links from elementId: along Next when positive, along
    /// Previous when negative, and not at all for zero. The start element is never included. An
    /// empty list comes back if it is missing or its storage is invalid. Example: for chain A-B-C-D
    /// starting at B, 2 gives [C, D] and -2 gives [A], since A's Previous is -1.
    /// </summary>
    internal static List<ElementId> GetElementsFromSequence(RevitModelData revitModelData, ElementId elementId, int numberOfElements)
    {
      IAssemblyStorage<AssemblySequenceExStorage> sequenceStorage = new AssemblyExStorage();
      var elementIds = new List<ElementId>();

      var currentElement = revitModelData.RvtDocument.GetElement(elementId);
      if (currentElement == null)
      {
        return elementIds;
      }

      var exData = sequenceStorage.GetOrCreateExtensibleStorageOnElement(currentElement);
      if (!exData.IsValid || !exData.SchemaExists)
      {
        return elementIds;
      }

      int nextId = exData.Next;
      bool forward = true;
      if (numberOfElements < 0)
      {
        numberOfElements *= -1;
        forward = false;
        nextId = exData.Previous;
      }

      // Each step, skipped or not, uses up one of the count, so invalid elements on the way can
      // leave the result shorter than asked.
      for (int count = 0; count < numberOfElements; ++count)
      {
        if (nextId == -1)
        {
          return elementIds;
        }

        using var currentElementFromLoop = revitModelData.RvtDocument.GetElement(new ElementId(nextId));
        var loopedExData = sequenceStorage.GetOrCreateExtensibleStorageOnElement(currentElementFromLoop);
        if (!loopedExData.IsValid || !loopedExData.SchemaExists)
        {
          // Elements without valid storage are not added; the walk moves on along their links.
          nextId = forward ? loopedExData.Next : loopedExData.Previous;
          continue;
        }

        elementIds.Add(new ElementId(nextId));
        if (forward)
        {
          nextId = loopedExData.Next;
          continue;
        }

        nextId = loopedExData.Previous;
      }

      return elementIds;
    }

    /// <summary>
    /// Unlinks one element from the chain and clears its sequence entity. Returns true after
    /// removal or when the stored data was invalid, where the entity is simply deleted. Returns
    /// false when the element has no sequence schema, and throws InvalidOperationException for the
    /// first element (Previous -1). Edits are direct, so the caller's Transaction must be open.
    /// </summary>
    internal static bool RemoveElementFromSequence(RevitModelData revitModelData, IAssemblyStorage<AssemblySequenceExStorage> sequenceStorage, IProjectStorage<ProjectExStorage> projectStorage, Element elementToRemove)
    {
      var currentAssemblyData = sequenceStorage.GetOrCreateExtensibleStorageOnElement(elementToRemove);
      if (!currentAssemblyData.IsValid)
      {
        _ = elementToRemove.DeleteEntity(AssemblySequenceExStorage.ExDataSchema);
        return true;
      }

      if (!currentAssemblyData.SchemaExists)
      {
        return false;
      }

      if (currentAssemblyData.Previous == -1)
      {
        throw new InvalidOperationException("Can't delete first element from sequence!");
      }

      // Read before any links change; the record keeps its first id and loses one from the count.
      var projectExData = projectStorage.GetOrCreateExtensibleStorageOnElement(revitModelData.UniqueElement);

      // Last element: the previous one becomes the chain's end and the project's last id, and no
      // numbers after it need shifting.
      if (currentAssemblyData.Next == -1)
      {
        using (var previousElement = revitModelData.RvtDocument.GetElement(new ElementId(currentAssemblyData.Previous)))
        {
          var previousData = sequenceStorage.GetOrCreateExtensibleStorageOnElement(previousElement);
          _ = sequenceStorage.OverwriteElementSequence(previousElement, previousData.Previous, -1, previousData.InGroup, previousData.GroupId);
        }

        projectStorage.CreateOrOverwriteExtensibleStorage(revitModelData.UniqueElement, projectExData.FirstElementInSequence, currentAssemblyData.Previous, projectExData.SequenceCount - 1);
      }
      else
      {
        // Middle element: previous and next are linked to each other, each keeping its other link
        // and its group data.
        using var previousElement = revitModelData.RvtDocument.GetElement(new ElementId(currentAssemblyData.Previous));
        var previousData = sequenceStorage.GetOrCreateExtensibleStorageOnElement(previousElement);

        _ = sequenceStorage.OverwriteElementSequence(previousElement, previousData.Previous, currentAssemblyData.Next, previousData.InGroup, previousData.GroupId);
        var nextElement = revitModelData.RvtDocument.GetElement(new ElementId(currentAssemblyData.Next));
        try
        {
          var nextData = sequenceStorage.GetOrCreateExtensibleStorageOnElement(nextElement);
          _ = sequenceStorage.OverwriteElementSequence(nextElement, currentAssemblyData.Previous, nextData.Next, nextData.InGroup, nextData.GroupId);
        }
        finally
        {
          nextElement?.Dispose();
        }

        projectStorage.CreateOrOverwriteExtensibleStorage(revitModelData.UniqueElement, projectExData.FirstElementInSequence, projectExData.LastElementInSequence, projectExData.SequenceCount - 1);

        // Runs after the relinking because the renumbering walks from previousElement's new Next.
        // Example: 3, [4 removed], 5, 6 gives offset 1 and becomes 3, 4, 5.
        UpdateAssemblySequenceAfterElementIsRemoved(revitModelData, sequenceStorage, previousElement);
      }

      _ = elementToRemove.DeleteEntity(AssemblySequenceExStorage.ExDataSchema);

      return true;
    }

    /// <summary>
    /// Reads the last element id from the project record, giving InvalidElementId when that record
    /// is not valid.
    /// </summary>
    public static ElementId GetLastElementInSequenceId(RevitModelData revitModelData)
    {
      var projectExStorage = ((IProjectStorage<ProjectExStorage>)new ProjectStorage()).GetOrCreateExtensibleStorageOnElement(revitModelData.UniqueElement);
      return !projectExStorage.IsValid ? ElementId.InvalidElementId : new ElementId(projectExStorage.LastElementInSequence);
    }

    /// <summary>
    /// Builds the marker row that opens a parallel group in the dialog, with FamilyTypeName
    /// supplying its text. GenerateAssemblySequenceNumber tells markers apart by IsGroupStart.
    /// </summary>
    internal static AssemblyElementViewModel GetGroupStartViewModel()
    {
      return new AssemblyElementViewModel(new ElementInfo()
      {
        FamilyTypeName = "Start: Parallel assemblies"
      }, true, false);
    }

    /// <summary>
    /// Builds the matching marker row that closes a parallel group in the dialog.
    /// </summary>
    internal static AssemblyElementViewModel GetGroupEndViewModel()
    {
      return new AssemblyElementViewModel(new ElementInfo()
      {
        FamilyTypeName = "End: Parallel assemblies"
      }, false, true);
    }
  }
}
