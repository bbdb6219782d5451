/*
 * Wraps the extensible-storage entity that records each element's connections to other elements.
 * One static schema, looked up by its current GUID or built on first use, has two fields: the
 * element's own integer id and a map from other element ids to a connection-type value. A writable
 * instance creates the entity when the element has none; a read-only instance just reads it.
 * Static helpers find or count elements that carry the schema, detect documents that still hold
 * only first-version data, and copy that data into the current schema inside one transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReversibleBIMModule.Helpers.ExtensibleStorage
{
    internal class ReversibileModuleExStorage
    {
        private static readonly string _vendorId = "lanroDor";

        private static readonly Guid schemaGuidV1 = new Guid("08153136-0E30-4361-A242-414911FCCF7F");

        private static readonly Guid _currentExDataGuid = new Guid("D9584062-CDCA-4F6F-9BE0-95CDF9BF99EA");

        private static readonly Guid _applicationguid = new Guid("DA4083ED-5099-49D7-9910-823A0F09109B");

        /// <summary>
        /// Cached after the first access; Schema.Lookup searches schemas loaded in the Revit
        /// session, not per document.
        /// </summary>
        private static Schema _exDataSchema = null;
        internal static Guid ExDataGuid { get => _currentExDataGuid; }

        internal static Schema ExDataSchema
        {
            get
            {
                if (_exDataSchema == null)
                {
                    // Lookup comes first because building a schema whose GUID is already
                    // registered would fail.
                    _exDataSchema = Schema.Lookup(_currentExDataGuid) ?? buildReversibileModuleExStorage_v1();
                }

                return _exDataSchema;
            }
        }

        internal int ElementId { get; }

        internal int TotalNumberOfConnections { get => ElementConnectionTypeMap.Count; }

        /// <summary>
        /// Counts map entries whose value is not Removed; for example, a map {12: some type, 15:
        /// Removed} gives a total of 2 and 1 existing.
        /// </summary>
        internal int NumberOfExistingConnections
        {
            get => ElementConnectionTypeMap.Where(x => x.Value != (int)RbmCommon.Models.ConnectionSubType.Removed).Count();
        }

        internal bool IsValid { get; }

        private static Schema buildReversibileModuleExStorage_v1()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(_currentExDataGuid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            // Anyone can read the data, but only this vendor and application may write it.
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
            schemaBuilder.SetApplicationGUID(_applicationguid);
            schemaBuilder.SetVendorId(_vendorId);
            schemaBuilder.SetSchemaName("ReversibileModuleExStorage_v1");

            FieldBuilder elementIdFieldBuilder = schemaBuilder.AddSimpleField("ElementId", typeof(int));
            elementIdFieldBuilder.SetDocumentation("Original element Id.");

            FieldBuilder elementIdConnectionTypeMapBuilder = schemaBuilder.AddMapField("ElementConnectionTypeMap", typeof(int), typeof(int));
            elementIdConnectionTypeMapBuilder.SetDocumentation("Key is other element id, value is type of connection.");

            return schemaBuilder.Finish();
        }

        internal ReversibileModuleExStorage(Element rvtElement, bool isReadOnly) : this(rvtElement, isReadOnly, new Dictionary<int, int>())
        {
        }

        internal ReversibileModuleExStorage(Element rvtElement, int elementId, int connectionType) : this(rvtElement, false, new Dictionary<int, int>() { { elementId, connectionType } })
        {
        }

        /// <summary>
        /// Replaced by the stored map when a valid entity is read; otherwise it stays empty.
        /// </summary>
        internal Dictionary<int, int> ElementConnectionTypeMap { get; private set; } = new Dictionary<int, int>();

        /// <summary>
        /// Starts from an invalid state with ElementId -1, so a read-only call on an element
        /// without an entity yields an empty, invalid instance.
        /// </summary>
        internal ReversibileModuleExStorage(Element rvtElement, bool isReadOnly, IDictionary<int, int> connections)
        {
            IsValid = false;
            ElementId = Autodesk.Revit.DB.ElementId.InvalidElementId.IntegerValue;

            Entity e = rvtElement.GetEntity(ExDataSchema);

            // A new entity records the host's current id. SetEntity changes the document, so this
            // branch needs an open transaction.
            if (!isReadOnly && !e.IsValid())
            {
                e = new Entity(ExDataSchema);
                e.Set(ExDataSchema.GetField(nameof(ElementId)), rvtElement.Id.IntegerValue);
                e.Set(ExDataSchema.GetField(nameof(ElementConnectionTypeMap)), connections);

                rvtElement.SetEntity(e);
            }

            // Any entity already on the element is read as it is; the connections argument is used
            // only when a new entity is created.
            if (e.IsValid())
            {
                ElementId = e.Get<int>(ExDataSchema.GetField(nameof(ElementId)));
                ElementConnectionTypeMap = (Dictionary<int, int>)e.Get<IDictionary<int, int>>(ExDataSchema.GetField(nameof(ElementConnectionTypeMap)));
            }

            // IsValid holds only when the stored id equals the host's id; an element carrying
            // another element's entity is reported as invalid.
            IsValid = ElementId == rvtElement.Id.IntegerValue;
        }

        /// <summary>
        /// Requires an existing valid entity and throws otherwise. Both fields are rewritten, so
        /// afterwards the stored id matches the host and the returned read-only view is valid.
        /// </summary>
        internal static ReversibileModuleExStorage Update(Element rvtElement, IDictionary<int, int> connections)
        {
            Entity e = rvtElement.GetEntity(ExDataSchema);

            if (e == null || !e.IsValid())
            {
                throw new InvalidOperationException("No ReversibileModuleExStorage object to update.");
            }

            e.Set(ExDataSchema.GetField(nameof(ElementId)), rvtElement.Id.IntegerValue);
            e.Set(ExDataSchema.GetField(nameof(ElementConnectionTypeMap)), connections);
            rvtElement.SetEntity(e);

            return new ReversibileModuleExStorage(rvtElement, true);
        }

        internal static List<ElementId> GetElementsWithSchema(Document doc, Schema otherSchema = null)
        {
            List<ElementId> _toReturn = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(doc);

            // ExtensibleStorageFilter keeps only elements that carry an entity of the given
            // schema; the current schema is used by default.
            collector.WherePasses(new ExtensibleStorageFilter((otherSchema ?? ExDataSchema).GUID));

            _toReturn.AddRange(collector.ToElementIds());
            return _toReturn;
        }

        internal static long GetElementWithSchemaCount(Document doc, Schema otherSchema = null)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.WherePasses(new ExtensibleStorageFilter((otherSchema ?? ExDataSchema).GUID));
            return collector.GetElementCount();
        }

        /// <summary>
        /// Returns false only when the first-version schema is loaded, some element holds its data
        /// and no element holds current-schema data. Every other combination counts as up to date.
        /// </summary>
        internal static bool IsDocumentSchemaGuidUpdated(RevitModelData revitModelData)
        {
            // If the old schema is not loaded at all, no element can hold old data, so the check
            // ends early.
            using (var tmpSchema = Schema.Lookup(schemaGuidV1))
            {
                if (tmpSchema == null)
                {
                    return true;
                }
            }

            var previousSchemaPresentIds = new FilteredElementCollector(revitModelData.RvtDocument)
            .WherePasses(new ExtensibleStorageFilter(schemaGuidV1)).FirstElementId();

            var currentSchemaPresentIds = new FilteredElementCollector(revitModelData.RvtDocument)
                .WherePasses(new ExtensibleStorageFilter(_currentExDataGuid)).FirstElementId();

            bool isSchemaPresent = previousSchemaPresentIds != Autodesk.Revit.DB.ElementId.InvalidElementId;
            bool isCurrentSchemaPresent = currentSchemaPresentIds != Autodesk.Revit.DB.ElementId.InvalidElementId;

            if (isSchemaPresent)
            {
                return isCurrentSchemaPresent;
            }

            return true;
        }

        /// <summary>
        /// Returns an empty string on success or when there is nothing to migrate, and a message
        /// when the migration is refused.
        /// </summary>
        internal static string UpdateSchemaV1(Document document)
        {
            Schema oldSchema = Schema.Lookup(schemaGuidV1);
            if (oldSchema == null) return string.Empty;

            List<ElementId> ids = GetElementsWithSchema(document, oldSchema);
            List<ReversibileModuleExStorageBackup> backups = new List<ReversibileModuleExStorageBackup>();

            // Old data is read in full before any transaction opens, so the writes below never mix
            // with reads of half-migrated elements.
            for (int i = 0; i < ids.Count; i++)
            {
                Element element = document.GetElement(ids[i]);
                Entity en = element.GetEntity(oldSchema);

                if (en.IsValid())
                {
                    backups.Add(new ReversibileModuleExStorageBackup()
                    {
                        Id = element.Id,
                        ElementId = en.Get<int>(oldSchema.GetField("ElementId")),
                        Connections = (Dictionary<int, int>)en.Get<IDictionary<int, int>>(oldSchema.GetField("ElementConnectionTypeMap")),
                    });
                }
            }

            if (backups.Count == 0) return string.Empty;

            using (Transaction tr = new Transaction(document))
            {
                tr.Start("RBIM-RestoreData");
                foreach (ReversibileModuleExStorageBackup backup in backups)
                {
                    using (SubTransaction sub = new SubTransaction(document))
                    {
                        Element element = document.GetElement(backup.Id);

                        // In a workshared model, if any element is being edited by another user,
                        // the whole transaction is rolled back and nothing is migrated.
                        if (element.Document.IsWorkshared && ExtensibleStorageUpgradeHelper.GetEditedBy(element) is string editedBy && editedBy != element.Document.Application.Username)
                        {
                            tr.RollBack();
                            return $"A locked workshared element was found. Changes were rolled back!\nMake sure that you have full and exclusive access to the model and try again.\n";
                        }

                        sub.Start();
                        // The writable constructor adds a current-schema entity holding the
                        // element's current id and the backed-up connections. An element that
                        // already has a current entity keeps it unchanged.
                        new ReversibileModuleExStorage(element, isReadOnly: false, backup.Connections);
                        sub.Commit();
                    }
                }

                tr.Commit();
            }

            return string.Empty;
        }
    }
}
