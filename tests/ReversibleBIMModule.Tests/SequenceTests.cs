/*
 * Drives the assembly sequence on small box models. Rows are built with group start and end
 * separators, numbered by the helper, turned into a dictionary of sequence elements and written
 * inside a transaction through the assembly and project storages. The tests then read back the
 * parameter strings, each element's Previous/Next/InGroup/GroupId record and the project record.
 * They also walk the links, delete or remove elements and rerun the gap fix. The last test calls
 * the drag-and-drop library's default handler directly on plain collections.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GongSolutions.Wpf.DragDrop;
using RbmCommon;
using RbmCommon.Models;
using ReversibleBIMModule.Handlers;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.Models;
using ReversibleBIMModule.UI.ViewModels;
using Xunit;

namespace ReversibleBIMModule.Tests
{
    /// <summary>
    /// The assembly sequence beneath its dialog. The dialog's view model holds WPF collection views
    /// and does not load without WPF, so its rules are reached through the numbering helper and the
    /// drop handler it calls.
    /// </summary>
    public class SequenceTests
    {
        /// <summary>
        /// One object serves as both drop info and drag info: DragInfo returns the object itself,
        /// so the SourceCollection set on a test drop is what the handler sees as the drag source.
        /// </summary>
        private class Drop : IDropInfo, IDragInfo
        {
            public object Data { get; set; }
            public IDragInfo DragInfo => this;
            public IEnumerable SourceCollection { get; set; }
            public IEnumerable TargetCollection { get; set; }
            public int InsertIndex { get; set; }
            public bool IsDropAllowed { get; set; }
        }

        /// <summary>
        /// Builds a row for one element id, as opposed to the group start and end separators below.
        /// </summary>
        private static AssemblyElementViewModel Row(int id) => new AssemblyElementViewModel(new ElementInfo { ElementId = id, FamilyTypeName = "Wall" });

        /// <summary>
        /// Single-item lists, so a group opener or closer can be spliced into a row list with
        /// Concat; each access builds a new list.
        /// </summary>
        private static List<AssemblyElementViewModel> Start => new List<AssemblyElementViewModel> { AssemblySequenceHelper.GetGroupStartViewModel() };

        private static List<AssemblyElementViewModel> End => new List<AssemblyElementViewModel> { AssemblySequenceHelper.GetGroupEndViewModel() };

        /// <summary>
        /// xUnit creates a new instance of the class for each fact, so every test starts with an
        /// empty model and fresh storages.
        /// </summary>
        private readonly TestModel model = new TestModel();
        private readonly IAssemblyStorage<AssemblySequenceExStorage> storage = new AssemblyExStorage();
        private readonly IProjectStorage<ProjectExStorage> project = new ProjectStorage();

        /// <summary>Boxes with the sequence parameter, as many as given.</summary>
        private List<FamilyInstance> Boxes(int count)
        {
            // Box x spans x to x+1 along X, so the boxes sit side by side at 0, 1, 2 and so on.
            // Each gets its own type, named after its start, because no type is passed.
            var elements = Enumerable.Range(0, count).Select(x => model.AddBox(x, 0, 0, x + 1, 1, 1)).ToList();
            // Each box gets the sequence parameter as an empty string parameter; the save writes
            // numbers there and Numbers reads them back.
            elements.ForEach(x => x.AddParameter(GlobalSettings.RbimAssemblySequenceParameterGuid, "RBIM Assembly Sequence", StorageType.String));
            return elements;
        }

        /// <summary>Numbers the rows and saves them as the dialog's save does.</summary>
        private void Save(List<AssemblyElementViewModel> rows)
        {
            // Numbers the rows in place through the ref list. The dictionary below reads
            // GeneratedAssemblySequenceNumber, InGroup and GroupId from the rows, so numbering
            // must come first.
            AssemblySequenceHelper.GenerateAssemblySequenceNumber(ref rows);

            // As the dialog's save hands the rows to the update handler: in order, without separators.
            var sequence = rows.Where(x => !x.IsSeparator).ToDictionary(x => x.ElementId, x => new SequenceElement { ElementId = x.ElementId, SequenceNumber = x.GeneratedAssemblySequenceNumber, InGroup = x.InGroup, GroupId = x.GroupId });
            // Data builds a new RevitModelData on every read, so one instance is captured here and
            // shared by both helper calls.
            var data = model.Data;
            model.InTransaction(() =>
            {
                // Copied elements are pruned first; the write then lays down links, parameter
                // numbers and the project record from the dictionary.
                AssemblySequenceHelper.PruneModelFromCopiedElements(data, storage);
                AssemblySequenceHelper.CreateOrOverwriteAssemblySequenceInModel(data, storage, project, sequence);
                // InTransaction needs a result type, so the lambda returns 0.
                return 0;
            });
        }

        /// <summary>
        /// Reads the sequence parameter string of each element in the order given, so the
        /// assertions compare element by element.
        /// </summary>
        private static string[] Numbers(params Element[] elements) => elements.Select(x => x.get_Parameter(GlobalSettings.RbimAssemblySequenceParameterGuid).AsString()).ToArray();

        [Fact]
        public void SavedSequenceIsLinkedNumberedAndRecordedOnTheProject()
        {
            var elements = Boxes(3);
            int[] ids = elements.Select(x => x.Id.IntegerValue).ToArray();
            // Element 0 stands alone, followed by a group that holds elements 1 and 2 between a
            // start and an end separator.
            var rows = new[] { Row(ids[0]) }.Concat(Start).Concat(new[] { Row(ids[1]), Row(ids[2]) }).Concat(End).ToList();
            Save(rows);
            var data = model.Data;

            // Element 0 takes 1, both group members share 2, and the separators take no number.
            Assert.Equal(new[] { "1", "2", "2" }, Numbers(elements.ToArray()));
            // Tuples are (Previous, Next, InGroup, GroupId). -1 marks no neighbour at either end,
            // the links pass over the separators, and the group's id equals its number 2.
            Assert.Equal(new[] { (-1, ids[1], false, -1), (ids[0], ids[2], true, 2), (ids[1], -1, true, 2) },
                elements.Select(x => storage.GetOrCreateExtensibleStorageOnElement(x)).Select(x => (x.Previous, x.Next, x.InGroup, x.GroupId)));
            var record = project.GetOrCreateExtensibleStorageOnElement(data.UniqueElement);
            // The record counts three elements, not the two numbers used.
            Assert.Equal((ids[0], ids[2], 3), (record.FirstElementInSequence, record.LastElementInSequence, record.SequenceCount));

            // The previous/following 15 highlight walks the links.
            Assert.Equal(new[] { ids[1], ids[2] }, AssemblySequenceHelper.GetElementsFromSequence(data, elements[0].Id, 15).Select(x => x.IntegerValue));
            // A negative count walks back along Previous, nearest first, so from element 2 the
            // walk gives 1 and then 0. A count of 15 on a three-element chain just stops at the
            // end.
            Assert.Equal(new[] { ids[1], ids[0] }, AssemblySequenceHelper.GetElementsFromSequence(data, elements[2].Id, -15).Select(x => x.IntegerValue));

            // A copy (its record names the original) is left out, and the walk goes on along its links.
            var copy = model.Document.CopyElement(elements[1].Id);
            // Element 0's Next now names the copy. The walk skips the copy but follows its Next,
            // which still names element 2, so element 2 is the only one listed.
            model.InTransaction(() => storage.OverwriteElementSequence(elements[0], -1, copy.Id.IntegerValue, false, -1));
            Assert.Equal(new[] { ids[2] }, AssemblySequenceHelper.GetElementsFromSequence(data, elements[0].Id, 15).Select(x => x.IntegerValue));
        }

        [Fact]
        public void RemovingTheFirstMemberOfAGroupKeepsTheNumbersThatFollow()
        {
            var elements = Boxes(4);
            int[] ids = elements.Select(x => x.Id.IntegerValue).ToArray();
            // Element 0, a group of elements 1 and 2, then element 3: the stored numbers are 1, 2,
            // 2, 3.
            Save(new[] { Row(ids[0]) }.Concat(Start).Concat(new[] { Row(ids[1]), Row(ids[2]) }).Concat(End).Concat(new[] { Row(ids[3]) }).ToList());

            // Runs the delete handler's Execute directly for element 1, the group's first member,
            // with a UIApplication over the test document.
            new DeleteElementFromSequenceEventHandler(ids[1]).Execute(new UIApplication(model.UiDocument));
            // Element 2 keeps the shared number 2 and element 3 keeps 3, so removing one member
            // leaves the group's number and the numbers after it unchanged.
            Assert.Equal(new[] { "1", "2", "3" }, Numbers(elements[0], elements[2], elements[3]));
            // Element 2's links bridge the gap: Previous now names element 0 and Next names
            // element 3.
            Assert.Equal((ids[0], ids[3]), (storage.GetOrCreateExtensibleStorageOnElement(elements[2]).Previous, storage.GetOrCreateExtensibleStorageOnElement(elements[2]).Next));
        }

        [Fact]
        public void GapFixOnOpeningRelinksTheOneElementLeft()
        {
            var elements = Boxes(2);
            int[] ids = elements.Select(x => x.Id.IntegerValue).ToArray();
            // Two ungrouped rows, so the project record counts 2.
            Save(new List<AssemblyElementViewModel> { Row(ids[0]), Row(ids[1]) });
            // Deleting the element leaves element 0's Next naming a missing id while the project
            // record still counts 2.
            model.Document.Delete(elements[1].Id);

            // As the sequence dialog's Idling handler does when fewer elements are left than the project record counts.
            var data = model.Data;
            // Prune returns the sequence elements still in the model, here only element 0.
            var left = model.InTransaction(() => AssemblySequenceHelper.PruneModelFromCopiedElements(data, storage));
            // One element left against a recorded count of 2 is the case that sends the Idling
            // handler into the gap fix.
            Assert.True(left.Count < project.GetOrCreateExtensibleStorageOnElement(data.UniqueElement, true).SequenceCount);
            // The gap fix reworks what is left and OverwriteModelData writes it back, links and
            // project record included.
            AssemblySequenceHelper.OverwriteModelData(data, AssemblySequenceHelper.GetElementsForGapFixing(data, left));

            var record = storage.GetOrCreateExtensibleStorageOnElement(elements[0]);
            // The lone element has no neighbour on either side.
            Assert.Equal((-1, -1), (record.Previous, record.Next));
            var projectRecord = project.GetOrCreateExtensibleStorageOnElement(data.UniqueElement);
            // First and last are both element 0, and the count drops to 1.
            Assert.Equal((ids[0], ids[0], 1), (projectRecord.FirstElementInSequence, projectRecord.LastElementInSequence, projectRecord.SequenceCount));
        }

        [Fact]
        public void GroupMembersShareANumberAndSeparatorsTakeNone()
        {
            // A group holding only row 1, then loose row 2, a group of rows 3 and 4, and loose row
            // 5; a one-member group still counts as a group.
            var rows = Start.Concat(new[] { Row(1) }).Concat(End).Concat(new[] { Row(2) }).Concat(Start).Concat(new[] { Row(3), Row(4) }).Concat(End).Concat(new[] { Row(5) }).ToList();
            AssemblySequenceHelper.GenerateAssemblySequenceNumber(ref rows);
            // Each group takes one number and loose rows take one each, so the numbers run 1 to 4.
            // Members carry their group's number as GroupId, and loose rows carry -1. For example,
            // rows 3 and 4 both get 3 and row 5 gets 4.
            Assert.Equal(new[] { (1, 1), (2, -1), (3, 3), (3, 3), (4, -1) },
                rows.Where(x => !x.IsSeparator).Select(x => (x.GeneratedAssemblySequenceNumber, x.GroupId)));
            Assert.Equal(new[] { true, false, true, true, false }, rows.Where(x => !x.IsSeparator).Select(x => x.InGroup));
            // Separators show an empty number string.
            Assert.All(rows.Where(x => x.IsSeparator), x => Assert.Equal("", x.GeneratedAsemlbySequenceNumberString));
            // The gap fix after a deleted element keeps the first number: stored 1, 3, 4 become 1, 2, 3.
            Assert.Equal(new[] { 1, 2, 3 }, AssemblySequenceHelper.GetElementsForGapFixing(null, new[] { 1, 3, 4 }.ToDictionary(x => x, x => new SequenceElement { ElementId = x, SequenceNumber = x })).Values.Select(x => x.SequenceNumber));
        }

        [Fact]
        public void DroppedRowsMoveToTheInsertIndex()
        {
            var available = new ObservableCollection<AssemblyElementViewModel> { Row(1), Row(2), Row(3) };
            // The sequence side is the custom selection collection and the available side a plain
            // ObservableCollection, so the handler moves items between two collection types.
            var sequence = new ObservableSelectionCollection(new List<AssemblyElementViewModel> { Row(4), Row(5) });
            // The library's default drop handler is used directly on the collections, with no
            // controls involved.
            IDropTarget handler = GongSolutions.Wpf.DragDrop.DragDrop.DefaultDropHandler;

            // Two available rows dropped between the sequence's rows.
            var drop = new Drop { Data = new List<object> { available[0], available[2] }, SourceCollection = available, TargetCollection = sequence, InsertIndex = 1 };
            // DragOver writes IsDropAllowed on the drop info, which the next assertion reads.
            handler.DragOver(drop);
            Assert.True(drop.IsDropAllowed);
            handler.Drop(drop);
            // Both dragged rows leave the source and go in at index 1 in their source order,
            // giving 4, 1, 3, 5.
            Assert.Equal(new[] { 2 }, available.Select(x => x.ElementId));
            Assert.Equal(new[] { 4, 1, 3, 5 }, sequence.Select(x => x.ElementId));

            // Moved down within the sequence, a row lands before the row it was dropped on.
            handler.Drop(new Drop { Data = sequence[0], SourceCollection = sequence, TargetCollection = sequence, InsertIndex = 3 });
            // Row 4 is dropped at index 3 of [4, 1, 3, 5]. Taking it out of index 0 shifts the
            // later rows up, so it lands at index 2, before row 5, giving 1, 3, 4, 5.
            Assert.Equal(new[] { 1, 3, 4, 5 }, sequence.Select(x => x.ElementId));
        }
    }
}
