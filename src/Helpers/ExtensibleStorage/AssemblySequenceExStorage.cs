/*
 * Stores each element's assembly-sequence links (previous, next, group membership and group id,
 * all as integers except the flag) in Revit extensible storage and reads them back. Every
 * constructor, Update and query gets its schema through ExDataSchema, which either finds the
 * registered current schema or builds it. The constructors read the element's entity and, when
 * writing is allowed and none exists, write one with the given values first. Update overwrites an
 * existing entity. IsDocumentSchemaGuidUpdated and UpdateSchemaV1 detect data still kept under the
 * older schema GUID and copy it into the current one inside a single transaction.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ReversibleBIMModule.Helpers.ExtensibleStorage
{
    /// <summary>
    /// Serialization of AssemblySequenceExStorage object.
    /// </summary>
    internal class AssemblySequenceExStorage
    {
        private static readonly string _vendorId = "elroToAmsterdam";
        /// <summary>
        /// GUID of the older schema; it is only looked up and filtered on by the two migration
        /// methods, never written to.
        /// </summary>
        private static readonly Guid schemaGuidV1 = new Guid("8A4BD0AF-8C91-4CF7-B5DC-F54652FBA85C");
        /// <summary>
        /// GUID of the schema that all reads and writes use; ExDataSchema and the migration check
        /// both look it up by this value.
        /// </summary>
        private static readonly Guid _currentExDataGuid = new Guid("A1AE3090-5EBC-4984-B43A-F23AAD8A91FC");
        private static readonly Guid _applicationguid = new Guid("DA4083ED-5099-49D7-9910-823A0F09109B");
        /// <summary>
        /// Cache behind ExDataSchema; it stays null until the first access and is then reused by
        /// every later call, because nothing else assigns it.
        /// </summary>
        private static Schema _exDataSchema = null;

        /// <summary>
        /// Assembly Sequence extensible storage guid.
        /// </summary>
        internal static Guid ExDataGuid => _currentExDataGuid;

        internal static Schema ExDataSchema
        {
            get
            {
                if (_exDataSchema == null)
                {
                    // Schema.Lookup returns null when no schema with this GUID is registered in
                    // the session, and only then is the schema built.
                    _exDataSchema = Schema.Lookup(_currentExDataGuid) ?? buildAssemblySequenceExStorage_v1();
                }
                return _exDataSchema;
            }
        }

        /// <summary>
        /// Holds the id stored inside the entity, which is the invalid id until an entity is read;
        /// it is compared with the host element's id to set IsValid.
        /// </summary>
        internal int ElementId { get; }

        /// <summary>
        /// Is element previous in sequence.
        /// </summary>
        public int Previous { get; private set; } = -1;

        /// <summary>
        /// Is element next in sequence.
        /// </summary>
        public int Next { get; private set; } = -1;

        /// <summary>
        /// Is this element in a group.
        /// </summary>
        public bool InGroup { get; private set; }

        /// <summary>
        /// The Group Id.
        /// </summary>
        public int GroupId { get; private set; } = -1;

        /// <summary>
        /// True only when an entity was read and its stored ElementId equals the host's own id.
        /// </summary>
        internal bool IsValid { get; }

        /// <summary>
        /// Set once an entity exists on the element, whether found or just written; it stays false
        /// for a read-only instance on an element without one.
        /// </summary>
        internal bool SchemaExists { get; }

        /// <summary>
        /// Builds the Assembly Sequence extensible storage V1.
        /// </summary>
        /// <returns>AssemblySequenceExStorage - V1</returns>
        private static Schema buildAssemblySequenceExStorage_v1()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(_currentExDataGuid);
            // set access levels for end users
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            // Any add-in may read the data, but only one whose vendor id matches the one set below
            // may write it.
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);

            schemaBuilder.SetApplicationGUID(_applicationguid);
            schemaBuilder.SetVendorId(_vendorId);
            // set a name so user can access through getEntity
            schemaBuilder.SetSchemaName("AssemblySequenceExStorage_v1");

            // The field names must match the GetField strings used in the constructor, Update and
            // UpdateSchemaV1, or those lookups find no field.
            schemaBuilder.AddSimpleField("ElementId", typeof(Int32))
                .SetDocumentation("Original element Id.");

            schemaBuilder.AddSimpleField("Previous", typeof(Int32))
                .SetDocumentation("Previous element in assembly sequence.");

            schemaBuilder.AddSimpleField("Next", typeof(Int32))
                .SetDocumentation("Next element in assembly sequence.");

            schemaBuilder.AddSimpleField("InGroup", typeof(Boolean))
                .SetDocumentation("Indicates if an element is part of a group.");

            schemaBuilder.AddSimpleField("GroupId", typeof(Int32))
                .SetDocumentation("Group id.");

            // Finish registers the schema in the session, so later Schema.Lookup calls for this
            // GUID find it.
            return schemaBuilder.Finish();
        }

        /// <summary>
        /// The defaults -1, -1, false, -1 are written only when isReadOnly is false and the element
        /// has no entity yet.
        /// </summary>
        internal AssemblySequenceExStorage(Element rvtElement, bool isReadOnly) : this(rvtElement, isReadOnly, -1, -1, false, -1) { }

        /// <summary>
        /// Starts from the given values and then lets any stored entity override them. With
        /// isReadOnly true and no entity, the object keeps the arguments and IsValid is false,
        /// because ElementId still holds the invalid id.
        /// </summary>
        internal AssemblySequenceExStorage(Element rvtElement, bool isReadOnly, int previous, int next, bool inGroup, int groupId)
        {
            IsValid = false;
            SchemaExists = false;
            ElementId = Autodesk.Revit.DB.ElementId.InvalidElementId.IntegerValue;
            Previous = previous;
            Next = next;
            InGroup = inGroup;
            GroupId = groupId;

            // GetEntity returns an entity whose IsValid() is false when the element has none for
            // this schema; both checks below rely on that.
            Entity assemblySequenceEntity = rvtElement.GetEntity(ExDataSchema);

            //If no record is found and writing is allowed, create one
            if (!isReadOnly && assemblySequenceEntity.IsValid() == false)
            {
                assemblySequenceEntity = new Entity(ExDataSchema);

                // The host's own id is saved so that the IsValid comparison at the end holds for
                // the record just written.
                assemblySequenceEntity.Set<Int32>(ExDataSchema.GetField("ElementId"), rvtElement.Id.IntegerValue);
                assemblySequenceEntity.Set<Int32>(ExDataSchema.GetField("Previous"), Previous);
                assemblySequenceEntity.Set<Int32>(ExDataSchema.GetField("Next"), Next);
                assemblySequenceEntity.Set<bool>(ExDataSchema.GetField("InGroup"), InGroup);
                assemblySequenceEntity.Set<Int32>(ExDataSchema.GetField("GroupId"), GroupId);
                // SetEntity changes the document, so a call with isReadOnly false needs an open
                // transaction or sub-transaction, which UpdateSchemaV1 provides.
                rvtElement.SetEntity(assemblySequenceEntity);

                SchemaExists = true;
            }

            // Runs for both a found and a just-written entity, so the properties hold what storage
            // holds; for a new entity those equal the arguments.
            if (assemblySequenceEntity.IsValid())
            {
                ElementId = assemblySequenceEntity.Get<Int32>(ExDataSchema.GetField("ElementId"));
                Previous = assemblySequenceEntity.Get<Int32>(ExDataSchema.GetField("Previous"));
                Next = assemblySequenceEntity.Get<Int32>(ExDataSchema.GetField("Next"));
                InGroup = assemblySequenceEntity.Get<bool>(ExDataSchema.GetField("InGroup"));
                GroupId = assemblySequenceEntity.Get<Int32>(ExDataSchema.GetField("GroupId"));
                SchemaExists = true;
            }

            // Example: element 205 whose entity stores ElementId 205 gives true, while an entity
            // storing 100 on element 205 gives false.
            IsValid = ElementId == rvtElement.Id.IntegerValue;
        }

        // Update an element storage object
        internal static AssemblySequenceExStorage Update(Element rvtElement, int previous, int next, bool inGroup, int groupId)
        {
            // Update only changes an existing entity; an element without one must first go through
            // the writing constructor.
            Entity assemblySequenceEntity = rvtElement.GetEntity(ExDataSchema);

            if (assemblySequenceEntity == null || assemblySequenceEntity.IsValid() == false) { throw new InvalidOperationException("No AssemblySequenceExStorage object to update."); }

            // ElementId is rewritten with the host's id, so the returned object's IsValid is true.
            assemblySequenceEntity.Set<Int32>(ExDataSchema.GetField("ElementId"), rvtElement.Id.IntegerValue);
            assemblySequenceEntity.Set<Int32>(ExDataSchema.GetField("Previous"), previous);
            assemblySequenceEntity.Set<Int32>(ExDataSchema.GetField("Next"), next);
            assemblySequenceEntity.Set<bool>(ExDataSchema.GetField("InGroup"), inGroup);
            assemblySequenceEntity.Set<Int32>(ExDataSchema.GetField("GroupId"), groupId);

            rvtElement.SetEntity(assemblySequenceEntity);

            // Re-reads the element in read-only mode, so the returned values are the ones actually
            // stored.
            return new AssemblySequenceExStorage(rvtElement, true);
        }

        // Get all the elements that have this schema.
        internal static List<ElementId> GetElementsWithSchema(Document doc, Schema otherSchema = null)
        {
            List<ElementId> intendedElements = new List<ElementId>();
            FilteredElementCollector col = new FilteredElementCollector(doc);
            // Without otherSchema the current schema is used; UpdateSchemaV1 passes the old schema
            // to find elements that still carry old data.
            col.WherePasses(new ExtensibleStorageFilter(otherSchema == null ? ExDataSchema.GUID : otherSchema.GUID));
            intendedElements.AddRange(col.ToElementIds());
            return intendedElements;
        }

        //get the count of elements that have this schema.
        internal static long GetElementWithSchemaCount(Document doc, Schema otherSchema = null)
        {
            FilteredElementCollector col = new FilteredElementCollector(doc);
            col.WherePasses(new ExtensibleStorageFilter(otherSchema == null ? ExDataSchema.GUID : otherSchema.GUID));
            // Uses the same filter as GetElementsWithSchema but only counts the matches, without
            // building a list.
            return col.GetElementCount();
        }

        /// <summary>
        /// Returns false only when the old schema is registered, some element carries old-schema
        /// data and no element carries current-schema data; every other case returns true.
        /// </summary>
        internal static bool IsDocumentSchemaGuidUpdated(RevitModelData revitModelData)
        {
            using (Schema assemblySequenceExStorageSchema = Schema.Lookup(schemaGuidV1))
            {
                // An unregistered old schema ends the check with true before any collector runs.
                if (assemblySequenceExStorageSchema == null) { return true; }
            }

            FilteredElementCollector col = new FilteredElementCollector(revitModelData.RvtDocument);
            ExtensibleStorageFilter filter = new ExtensibleStorageFilter(schemaGuidV1);
            col.WherePasses(filter);
            // FirstElementId stops at the first match, so this is an existence test, not a count.
            bool hasOldSchema = col.FirstElementId() != Autodesk.Revit.DB.ElementId.InvalidElementId;

            col = new FilteredElementCollector(revitModelData.RvtDocument);
            filter = new ExtensibleStorageFilter(_currentExDataGuid);
            col.WherePasses(filter);
            bool hasNewSchema = col.FirstElementId() != Autodesk.Revit.DB.ElementId.InvalidElementId;

            if (hasOldSchema) { return hasNewSchema; }

            return true;
        }

        /// <summary>
        /// Returns an empty string on success or when there is nothing to copy, and a message when
        /// a locked element stops the whole run.
        /// </summary>
        internal static string UpdateSchemaV1(Document document)
        {
            Schema schemaV1 = Schema.Lookup(schemaGuidV1);
            if (schemaV1 == null) { return string.Empty; }

            List<ElementId> elementIds = GetElementsWithSchema(document, schemaV1);

            // get data
            List<AssemblySequenceExStorageBackup> lstOriginalStorage = new List<AssemblySequenceExStorageBackup>();
            for (int i = 0; i < elementIds.Count; i++)
            {
                Element elem = document.GetElement(elementIds[i]);
                Entity assemblySequenceEntity = elem.GetEntity(schemaV1);

                // Elements whose old entity is not valid are left out of the copy.
                if (assemblySequenceEntity.IsValid())
                {
                    lstOriginalStorage.Add(new AssemblySequenceExStorageBackup()
                    {
                        Id = elem.Id,
                        ElementId = assemblySequenceEntity.Get<Int32>(schemaV1.GetField("ElementId")),
                        GroupId = assemblySequenceEntity.Get<Int32>(schemaV1.GetField("GroupId")),
                        InGroup = assemblySequenceEntity.Get<bool>(schemaV1.GetField("InGroup")),
                        Next = assemblySequenceEntity.Get<Int32>(schemaV1.GetField("Next")),
                        Previous = assemblySequenceEntity.Get<Int32>(schemaV1.GetField("Previous"))
                    });
                }
            }

            if (lstOriginalStorage.Count == 0) { return string.Empty; }

            // set data back to the elements
            using (Transaction tran = new Transaction(document))
            {
                // One outer transaction wraps all elements, and each element gets its own
                // sub-transaction inside it.
                tran.Start("RBIM-RestoreData");

                foreach (AssemblySequenceExStorageBackup item in lstOriginalStorage)
                {
                    using (SubTransaction st = new SubTransaction(document))
                    {
                        Element elem = document.GetElement(item.Id);
                        // checked ownership if elem is taken
                        if (elem.Document.IsWorkshared)
                        {
                            string username = ExtensibleStorageUpgradeHelper.GetEditedBy(elem);
                            // if not null and is not equal to the current username
                            if (username != null && username != elem.Document.Application.Username)
                            {
                                // Rolling back the outer transaction discards every element
                                // already written in this run, so no element keeps a partial copy.
                                tran.RollBack();
                                return "A locked workshared element was found. Changes were rolled back!\nMake sure that you have full and exclusive access to the model and try again.\n";
                            }
                        }
                        st.Start();
                        // The writing constructor adds a current-schema entity only when the
                        // element lacks one; an element that already has current data keeps it,
                        // and the backup values are ignored for it. The old entity is left in
                        // place.
                        _ = new AssemblySequenceExStorage(elem, false, item.Previous, item.Next, item.InGroup, item.GroupId);
                        st.Commit();
                    }
                }

                tran.Commit();
            }

            return string.Empty;
        }
    }
}
