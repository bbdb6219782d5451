/*
 * Writes and reads extensible storage on boxes in a fresh model: each element's connection map,
 * the assembly-sequence links, the project record on the model's unique element, and the project
 * settings string. Writes run through the model's transaction helper. One test rolls a transaction
 * back to show that nothing written inside it survives.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using Xunit;

namespace ReversibleBIMModule.Tests
{
    public class StorageTests
    {
        private readonly TestModel model = new TestModel();
        /// <summary>
        /// The storage is typed through its interface; the removal call below casts it to the
        /// concrete class.
        /// </summary>
        private readonly IReversibileModuleStorage<ReversibileModuleExStorage> storage = new ElementExStorage();

        [Fact]
        public void ConnectionMapIsCreatedMergedTypedAndRemoved()
        {
            var a = model.AddBox(0, 0, 0, 1, 1, 1);
            var b = model.AddBox(1, 0, 0, 2, 1, 1);
            var c = model.AddBox(2, 0, 0, 3, 1, 1);
            int ia = a.Id.IntegerValue, ib = b.Id.IntegerValue, ic = c.Id.IntegerValue;

            // A new map stores each neighbour id with a connection type; -1 is a connection whose
            // type has not been set, as the next steps show.
            model.InTransaction(() => storage.CreateOrUpdateExtensibleStorage(a, new Dictionary<int, int> { { ib, -1 } }));
            Assert.Equal(new Dictionary<int, int> { { ib, -1 } }, storage.GetAllConnectionsOnElement(a));

            // An update keeps a typed connection and adds the new one.
            model.InTransaction(() => storage.InsertOrUpdateConnectionType(a, ib, 201));
            // The update merges rather than replaces. b's incoming -1 does not overwrite its
            // stored 201, and c is added with -1.
            model.InTransaction(() => storage.CreateOrUpdateExtensibleStorage(a, new Dictionary<int, int> { { ib, -1 }, { ic, -1 } }));
            Assert.Equal(new Dictionary<int, int> { { ib, 201 }, { ic, -1 } }, storage.GetAllConnectionsOnElement(a));

            // Removal marks both sides as removed, and they no longer count as existing.
            model.InTransaction(() => storage.CreateOrOverwriteExtensibleStorage(b, new Dictionary<int, int> { { ia, 201 } }));
            // The call returns true on success. The connection stays in both maps with -2 instead
            // of being deleted.
            Assert.True(model.InTransaction(() => ((ElementExStorage)storage).RemoveConnectionBetweenElements(a, b)));
            Assert.Equal(-2, storage.GetAllConnectionsOnElement(a)[ib]);
            Assert.Equal(-2, storage.GetAllConnectionsOnElement(b)[ia]);
            // Existing connections leave out the -2 entries, so only c is left.
            Assert.Equal(new Dictionary<int, int> { { ic, -1 } }, storage.GetExistingConnectionsOnElement(a));
        }

        [Fact]
        public void RolledBackWriteLeavesNoEntity()
        {
            var a = model.AddBox(0, 0, 0, 1, 1, 1);
            using (var transaction = new Transaction(model.Document, "test"))
            {
                transaction.Start();
                storage.CreateOrOverwriteExtensibleStorage(a, new Dictionary<int, int> { { 5, -1 } });
                transaction.RollBack();
            }
            // The rollback undoes the entity, so a has no valid entity for the schema and the
            // schema query finds no element.
            Assert.False(a.GetEntity(ReversibileModuleExStorage.ExDataSchema).IsValid());
            Assert.Empty(storage.GetElementsWithSchema(model.Data));
        }

        [Fact]
        public void AssemblySequenceAndProjectRecordsAreWrittenAndReadBack()
        {
            var a = model.AddBox(0, 0, 0, 1, 1, 1);
            var data = model.Data;
            IAssemblyStorage<AssemblySequenceExStorage> sequence = new AssemblyExStorage();
            IProjectStorage<ProjectExStorage> project = new ProjectStorage();

            // Before any write, the read returns a record whose IsValid is false, not a null.
            Assert.False(sequence.GetOrCreateExtensibleStorageOnElement(a).IsValid);
            // The arguments are Previous 7, Next 9, InGroup true and GroupId 3, in the order they
            // are read back; the ids need not be real elements.
            model.InTransaction(() => sequence.CreateOrOverwriteExtensibleStorage(a, 7, 9, true, 3));
            // The project record names a as first element, 9 as last, and a count of 2.
            model.InTransaction(() => project.CreateOrOverwriteExtensibleStorage(data.UniqueElement, a.Id.IntegerValue, 9, 2));

            var record = sequence.GetOrCreateExtensibleStorageOnElement(a);
            Assert.Equal((7, 9, true, 3), (record.Previous, record.Next, record.InGroup, record.GroupId));
            var projectRecord = project.GetOrCreateExtensibleStorageOnElement(data.UniqueElement);
            Assert.Equal((a.Id.IntegerValue, 9, 2), (projectRecord.FirstElementInSequence, projectRecord.LastElementInSequence, projectRecord.SequenceCount));
            // The last element id is read from the project record, here 9.
            Assert.Equal(new ElementId(9), Helpers.AssemblySequenceHelper.GetLastElementInSequenceId(data));
            // Asked for another schema, the storage lists the elements carrying that one.
            Assert.Equal(new[] { data.UniqueElement.Id }, sequence.GetElementsWithSchema(data, ProjectExStorage.ExDataSchema));
        }

        [Fact]
        public void ProjectSettingsStringIsStored()
        {
            IProjectSettingsStorage settings = new ProjectSettingsStorage();
            // WriteSettings returns true on success, and GetSettings returns the same JSON text.
            Assert.True(settings.WriteSettings(model.Data, "{\"year\":1990}"));
            Assert.Equal("{\"year\":1990}", settings.GetSettings(model.Data));
        }
    }
}
