/*
 * Keeps project-level sequence bookkeeping (first and last element ids and an element count) in
 * Revit extensible storage on a given element. It follows the same pattern as
 * AssemblySequenceExStorage. ExDataSchema finds or builds the current schema, the constructors
 * read the entity and can write one first, and Update overwrites an existing entity.
 * IsDocumentSchemaGuidUpdated and UpdateSchemaV1 detect and copy data still kept under the older
 * schema GUID, the copy running in one transaction with a sub-transaction per element.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ReversibleBIMModule.Helpers.ExtensibleStorage
{
    /// <summary>
    /// The properties default to -1, -1 and 0 until an entity is read or written.
    /// </summary>
    internal class ProjectExStorage
    {
        private static readonly string _vendorId = "elroToAmsterdam";
        /// <summary>
        /// GUID of the older schema; it is only used by the migration methods.
        /// </summary>
        private static readonly Guid schemaGuidV1 = new Guid("9932DF26-F8EB-421E-8B86-57C8689D81CD");
        private static readonly Guid _currentExDataGuid = new Guid("F775CBDB-1E31-472E-82A8-BA073B21A6E8");
        private static readonly Guid _applicationguid = new Guid("DA4083ED-5099-49D7-9910-823A0F09109B");
        /// <summary>
        /// Cache behind ExDataSchema; it is filled on first access and reused afterwards.
        /// </summary>
        private static Schema _exDataSchema = null;

        internal static Guid ExDataGuid => _currentExDataGuid;

        internal static Schema ExDataSchema
        {
            get
            {
                if (_exDataSchema == null)
                {
                    // The schema is built only when no schema with this GUID is registered in the
                    // session.
                    _exDataSchema = Schema.Lookup(_currentExDataGuid) ?? buildProjectExStorage_V1();
                }
                return _exDataSchema;
            }
        }

        /// <summary>
        /// ID of the first element in sequence.
        /// </summary>
        internal int FirstElementInSequence { get; private set; } = -1;

        /// <summary>
        /// ID of the last element in sequence.
        /// </summary>
        public int LastElementInSequence { get; private set; } = -1;

        /// <summary>
        /// Number of elements in the sequence
        /// </summary>
        public int SequenceCount { get; private set; }

        /// <summary>
        /// Reflects only whether an entity exists after construction; unlike
        /// AssemblySequenceExStorage, no stored id is compared with the host.
        /// </summary>
        public bool IsValid { get; }

        /// <summary>
        /// Builds the Project extensible storage V1.
        /// </summary>
        /// <returns>ProjectExStorage - V1</returns>
        private static Schema buildProjectExStorage_V1()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(_currentExDataGuid);
            // set access levels for end users
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            // Only an add-in with the matching vendor id may write these fields, while any add-in
            // may read them.
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);

            schemaBuilder.SetApplicationGUID(_applicationguid);
            schemaBuilder.SetVendorId(_vendorId);
            // set a name so user can access through getEntity
            schemaBuilder.SetSchemaName("ProjectExStorage_v1");

            // These names must match the GetField strings used by the constructor, Update and
            // UpdateSchemaV1.
            schemaBuilder.AddSimpleField("FirstElementInSequence", typeof(int))
                .SetDocumentation("First element in assembly sequence.");

            schemaBuilder.AddSimpleField("LastElementInSequence", typeof(int))
                .SetDocumentation("Last element in assembly sequence.");

            schemaBuilder.AddSimpleField("SequenceCount", typeof(int))
                .SetDocumentation("Number of elements in sequence.");

            // Finish registers the schema, so later lookups by this GUID succeed.
            return schemaBuilder.Finish();
        }

        /// <summary>
        /// The defaults -1, -1, 0 are stored only when writing is allowed and no entity exists.
        /// </summary>
        internal ProjectExStorage(Element rvtElement, bool isReadOnly) : this(rvtElement, isReadOnly, -1, -1, 0) { }

        /// <summary>
        /// Example: a writable call with 12, 40, 7 on an element without data stores and exposes
        /// 12, 40, 7; on an element that already stores 5, 9, 3, it exposes 5, 9, 3 and writes
        /// nothing.
        /// </summary>
        internal ProjectExStorage(Element rvtElement, bool isReadOnly, int firstElementInSequence, int lastElementInSequence, int totalSequenceCount)
        {
            FirstElementInSequence = firstElementInSequence;
            LastElementInSequence = lastElementInSequence;
            SequenceCount = totalSequenceCount;

            // An element without this schema yields an entity whose IsValid() is false.
            Entity projectExStorageEntity = rvtElement.GetEntity(ExDataSchema);

            //If no record is found and writing is allowed, create one
            if (!isReadOnly && projectExStorageEntity.IsValid() == false)
            {
                projectExStorageEntity = new Entity(ExDataSchema);
                projectExStorageEntity.Set<int>(ExDataSchema.GetField("FirstElementInSequence"), FirstElementInSequence);
                projectExStorageEntity.Set<int>(ExDataSchema.GetField("LastElementInSequence"), LastElementInSequence);
                projectExStorageEntity.Set<int>(ExDataSchema.GetField("SequenceCount"), SequenceCount);
                // This changes the document, so a writable call must run inside a transaction.
                rvtElement.SetEntity(projectExStorageEntity);
            }

            // Runs for a found or just-written entity, so the properties match storage.
            if (projectExStorageEntity.IsValid())
            {
                FirstElementInSequence = projectExStorageEntity.Get<Int32>(ExDataSchema.GetField("FirstElementInSequence"));
                LastElementInSequence = projectExStorageEntity.Get<Int32>(ExDataSchema.GetField("LastElementInSequence"));
                SequenceCount = projectExStorageEntity.Get<Int32>(ExDataSchema.GetField("SequenceCount"));
            }

            // False only for a read-only instance on an element with no entity.
            IsValid = projectExStorageEntity.IsValid();
        }

        // Update an element storage object
        internal static ProjectExStorage Update(Element rvtElement, int firstElementInSequence, int lastElementInSequence, int totalNumberOfElementsInSequence)
        {
            Entity projectExStorageEntity = rvtElement.GetEntity(ExDataSchema);

            // Update never creates an entity; the element must already have one.
            if (projectExStorageEntity == null || projectExStorageEntity.IsValid() == false) { throw new InvalidOperationException("No AssemblySequenceExStorage object to update."); }

            projectExStorageEntity.Set<Int32>(ExDataSchema.GetField("FirstElementInSequence"), firstElementInSequence);
            projectExStorageEntity.Set<Int32>(ExDataSchema.GetField("LastElementInSequence"), lastElementInSequence);
            projectExStorageEntity.Set<Int32>(ExDataSchema.GetField("SequenceCount"), totalNumberOfElementsInSequence);

            rvtElement.SetEntity(projectExStorageEntity);

            // The returned object is re-read from the element in read-only mode.
            return new ProjectExStorage(rvtElement, true);
        }

        // Get all the elements that have this schema.
        internal static List<ElementId> GetElementsWithSchema(Document doc, Schema otherSchema = null)
        {
            List<ElementId> intendedElements = new List<ElementId>();
            FilteredElementCollector col = new FilteredElementCollector(doc);
            // Passing otherSchema lets UpdateSchemaV1 collect elements holding old-schema data.
            col.WherePasses(new ExtensibleStorageFilter(otherSchema == null ? ExDataSchema.GUID : otherSchema.GUID));
            intendedElements.AddRange(col.ToElementIds());
            return intendedElements;
        }

        //get the count of elements that have this schema.
        internal static long GetElementWithSchemaCount(Document doc, Schema otherSchema = null)
        {
            FilteredElementCollector col = new FilteredElementCollector(doc);
            col.WherePasses(new ExtensibleStorageFilter(otherSchema == null ? ExDataSchema.GUID : otherSchema.GUID));
            // Counts the matches of the same filter without materialising the ids.
            return col.GetElementCount();
        }

        /// <summary>
        /// Returns false only when the old schema is registered, the first old-schema element has a
        /// valid old entity, and no element holds current-schema data.
        /// </summary>
        internal static bool IsDocumentSchemaGuidUpdated(RevitModelData revitModelData)
        {
            FilteredElementCollector col;
            ExtensibleStorageFilter filter;
            using (Schema schemaV1 = Schema.Lookup(schemaGuidV1))
            {
                if (schemaV1 == null) { return true; }
            }

            col = new FilteredElementCollector(revitModelData.RvtDocument);
            filter = new ExtensibleStorageFilter(schemaGuidV1);
            col.WherePasses(filter);

            FilteredElementCollector newCol = new FilteredElementCollector(revitModelData.RvtDocument);
            filter = new ExtensibleStorageFilter(_currentExDataGuid);
            newCol.WherePasses(filter);
            bool hasNewSchema = newCol.FirstElementId() != ElementId.InvalidElementId;

            // A document with no old-schema element returns true whatever hasNewSchema holds.
            if (col.GetElementCount() == 0) { return true; }

            // Only the first matching element's entity is inspected.
            var entityV1 = col.FirstElement().GetEntity(Schema.Lookup(schemaGuidV1));
            if (!entityV1.IsValid()) { return true; }

            if (col.FirstElementId() != ElementId.InvalidElementId) { return hasNewSchema; }

            return true;
        }

        /// <summary>
        /// Returns an empty string on success or when there is nothing to copy, and a message when
        /// a locked element stops the run.
        /// </summary>
        internal static string UpdateSchemaV1(Document document)
        {
            Schema schemaV1 = Schema.Lookup(schemaGuidV1);
            if (schemaV1 == null) { return string.Empty; }

            List<ElementId> elementIds = GetElementsWithSchema(document, schemaV1);

            // get data
            List<Tuple<ElementId, int, int, int>> lstOriginalStorage = new List<Tuple<ElementId, int, int, int>>();
            for (int i = 0; i < elementIds.Count; i++)
            {
                Element elem = document.GetElement(elementIds[i]);
                Entity entityV1 = elem.GetEntity(schemaV1);

                if (entityV1.IsValid())
                {
                    // Item2, Item3 and Item4 hold first, last and count, in the same order as the
                    // constructor arguments used below.
                    lstOriginalStorage.Add(new Tuple<ElementId, int, int, int>
                    (
                        elem.Id,
                        entityV1.Get<int>(schemaV1.GetField("FirstElementInSequence")),
                        entityV1.Get<int>(schemaV1.GetField("LastElementInSequence")),
                        entityV1.Get<int>(schemaV1.GetField("SequenceCount"))
                   ));
                }
            }

            if (lstOriginalStorage.Count == 0) { return string.Empty; }

            // set data back to the elements
            using (Transaction tran = new Transaction(document))
            {
                // One outer transaction holds a sub-transaction for each element.
                tran.Start("RBIM-RestoreData");

                foreach (Tuple<ElementId, int, int, int> item in lstOriginalStorage)
                {
                    using (SubTransaction st = new SubTransaction(document))
                    {
                        Element elem = document.GetElement(item.Item1);
                        // checked ownership if elem is taken
                        if (elem.Document.IsWorkshared)
                        {
                            string username = ExtensibleStorageUpgradeHelper.GetEditedBy(elem);
                            // if not null and is not equal to the current username
                            if (username != null && username != elem.Document.Application.Username)
                            {
                                // Rolling back the outer transaction also discards elements
                                // already written in this run.
                                tran.RollBack();
                                return "A locked workshared element was found. Changes were rolled back!\nMake sure that you have full and exclusive access to the model and try again.\n";
                            }
                        }
                        st.Start();
                        // Writes current-schema data only if the element has none; existing
                        // current data is kept and the old entity stays.
                        _ = new ProjectExStorage(elem, false, item.Item2, item.Item3, item.Item4);
                        st.Commit();
                    }
                }

                tran.Commit();
            }

            return string.Empty;
        }
    }
}
