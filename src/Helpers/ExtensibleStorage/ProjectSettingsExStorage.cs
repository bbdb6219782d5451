/*
 * Stores one settings string per element in an extensible-storage entity whose schema has a single
 * "ProjectSettings" string field. The schema is found by its current GUID or built on first use,
 * then cached in a static field. Instances are read on construction: a non-read-only constructor
 * creates the entity when missing, and Update overwrites an existing one. A second GUID identifies
 * an older schema with the same field name. IsDocumentSchemaGuidUpdated decides whether a document
 * still needs migrating from it, and UpdateSchemaV1 copies the old strings into the current schema
 * inside one transaction.
 */
using System;
using System.Collections.Generic;


using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ReversibleBIMModule.Helpers.ExtensibleStorage
{
    internal class ProjectSettingsExStorage
    {
        private static readonly string _vendorId = "elroToAmsterdam";
        /// <summary>
        /// GUID of the older schema, only looked up by the migration methods and never built here.
        /// </summary>
        private static readonly Guid schemaGuidV1 = new Guid("12CF001B-07C1-4D4A-B196-505CA1C37E4C");
        private static readonly Guid _currentExDataGuid = new Guid("B993B424-9C35-4957-9D41-40DF6EB914DD");
        /// <summary>
        /// Application GUID stamped on the schema when it is built.
        /// </summary>
        private static readonly Guid _applicationguid = new Guid("DA4083ED-5099-49D7-9910-823A0F09109B");

        internal static Guid ExDataGuid { get { return _currentExDataGuid; } }

        /// <summary>
        /// Cached across calls. Lookup first reuses a schema already registered in the session, and
        /// the builder runs only when none is found.
        /// </summary>
        private static Schema _exDataSchema = null;
        internal static Schema ExDataSchema
        {
            get
            {
                if (_exDataSchema == null)
                {
                    _exDataSchema = Schema.Lookup(_currentExDataGuid)
                        ?? buildProjectSettingsExStorage_V1();
                }

                return _exDataSchema;
            }
        }

        /// <summary>
        /// True only when the element carried, or was given, a valid entity by the end of
        /// construction.
        /// </summary>
        public bool IsValid { get; }

        internal string ProjectSettings { get; private set; } = string.Empty;

        private static Schema buildProjectSettingsExStorage_V1()
        {
            var sb = new SchemaBuilder(_currentExDataGuid);
            sb.SetReadAccessLevel(AccessLevel.Public);
            // Anyone can read the field, but Revit only lets add-ins with the matching vendor id
            // write it.
            sb.SetWriteAccessLevel(AccessLevel.Vendor);

            sb.SetApplicationGUID(_applicationguid);
            sb.SetVendorId(_vendorId);

            // set the name for the Schema.
            sb.SetSchemaName("ProjectSettingsExStorage_v1");

            FieldBuilder fieldBuilder = sb.AddSimpleField("ProjectSettings", typeof(string));
            fieldBuilder.SetDocumentation("Field for storing settings.");

            return sb.Finish();
        }

        #region Constructors 
        internal ProjectSettingsExStorage(Element rvtElement, bool isReadOnly)
            : this(rvtElement, isReadOnly, string.Empty)
        {
        }

        internal ProjectSettingsExStorage(Element rvtElement, bool isReadOnly, string settings)
        {
            // The passed settings are kept only if no entity is read back. A read-only instance on
            // an element without storage reports this value with IsValid false.
            ProjectSettings = settings;

            Entity entity = rvtElement.GetEntity(ExDataSchema);
            // Creating and attaching the entity modifies the document, so a non-read-only
            // construction needs an open transaction. An existing entity is never overwritten
            // here; its stored string replaces settings below.
            if (!isReadOnly && !entity.IsValid())
            {
                entity = new Entity(ExDataSchema);
                entity.Set(ExDataSchema.GetField("ProjectSettings"), ProjectSettings);

                rvtElement.SetEntity(entity);
            }

            if (entity.IsValid())
            {
                ProjectSettings = entity.Get<string>(ExDataSchema.GetField("ProjectSettings"));
            }

            IsValid = entity.IsValid();
        }
        #endregion 

        internal static ProjectSettingsExStorage Update(Element rvtElement, string settings)
        {
            Entity entity = rvtElement.GetEntity(ExDataSchema);
            if (entity == null || !entity.IsValid())
            {
                // Update requires existing storage; creation is the constructor's job, which is
                // why WriteSettings chooses between the two.
                throw new InvalidOperationException("No ProjectSettings object to update.");
            }

            entity.Set(ExDataSchema.GetField("ProjectSettings"), settings);

            rvtElement.SetEntity(entity);

            // The returned instance re-reads the element, so ProjectSettings reflects what was
            // actually stored.
            return new ProjectSettingsExStorage(rvtElement, true);
        }

        #region Extensible storage interface methods
        internal static List<ElementId> GetElementsWithSchema(Document doc, Schema otherSchema = null)
        {
            List<ElementId> resultList = new List<ElementId>();

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // Without otherSchema the search uses the current schema GUID; passing the old schema
            // lets migration find legacy elements.
            collector.WherePasses(new ExtensibleStorageFilter(otherSchema == null ? ExDataSchema.GUID : otherSchema.GUID));
            resultList.AddRange(collector.ToElementIds());

            return resultList;
        }

        internal static long GetElementWithSchemaCount(Document doc, Schema otherSchema = null)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.WherePasses(new ExtensibleStorageFilter(otherSchema == null ? ExDataSchema.GUID : otherSchema.GUID));

            return collector.GetElementCount();
        }

        /// <returns>True if document is updated or no reset required</returns>
        internal static bool IsDocumentSchemaGuidUpdated(RevitModelData revitModelData)
        {
            // Returns true, meaning no migration, when the old schema is not registered in the
            // session, no element carries it, the first carrier's entity is invalid, or any
            // element already has the current schema. Only old data with no current-schema element
            // returns false.
            using (Schema schema = Schema.Lookup(schemaGuidV1))
            {
                if (schema == null)
                {
                    return true;
                }
            }

            FilteredElementCollector col1 = new FilteredElementCollector(revitModelData.RvtDocument)
                .WherePasses(new ExtensibleStorageFilter(schemaGuidV1));

            var currentSchemaElementId = new FilteredElementCollector(revitModelData.RvtDocument)
                .WherePasses(new ExtensibleStorageFilter(_currentExDataGuid))
                .FirstElementId();

            bool hasNewSchema = currentSchemaElementId != ElementId.InvalidElementId;

            if (col1.GetElementCount() == 0)
            {
                return true;
            }

            // The old schema is looked up again because the instance above was disposed at the end
            // of its using block.
            if (!col1.FirstElement().GetEntity(Schema.Lookup(schemaGuidV1)).IsValid())
            {
                return true;
            }

            if (col1.FirstElementId() == ElementId.InvalidElementId)
            {
                return true;
            }

            if (hasNewSchema)
            {
                return true;
            }

            return false;
        }
        #endregion

        internal static string UpdateSchemaV1(Document document)
        {
            Schema schema = Schema.Lookup(schemaGuidV1);
            if (schema == null)
            {
                return string.Empty;
            }

            List<ElementId> idlist = GetElementsWithSchema(document, schema);

            // Old values are collected before the transaction starts, so an empty result returns
            // without opening one.
            List<Tuple<ElementId, string>> settings = new List<Tuple<ElementId, string>>();

            for (int i = 0; i < idlist.Count; i++)
            {
                Element elem = document.GetElement(idlist[i]);

                var entity = elem.GetEntity(schema);
                if (entity.IsValid())
                {
                    string oldSettings = entity.Get<string>(schema.GetField("ProjectSettings"));

                    settings.Add(new Tuple<ElementId, string>(elem.Id, oldSettings));
                }
            }

            if (settings.Count == 0)
            {
                return string.Empty;
            }

            // A single outer transaction covers all elements, so one locked element undoes every
            // change made so far.
            using (Transaction t = new Transaction(document))
            {
                t.Start("RBIM-RestoreData");

                foreach (var element in settings)
                {
                    using (SubTransaction st = new SubTransaction(document))
                    {
                        Element elem = document.GetElement(element.Item1);

                        if (elem.Document.IsWorkshared)
                        {
                            string editedBy = ExtensibleStorageUpgradeHelper.GetEditedBy(elem);
                            // An element edited by a user other than the current one aborts the
                            // migration. The returned text is the failure message, while an empty
                            // string means success or nothing to do.
                            if (editedBy != null && editedBy != elem.Document.Application.Username)
                            {
                                t.RollBack();
                                return "A locked workshared element was found. " +
                                    "Changes were rolled back!\n" +
                                    "Make sure that you have full and exclusive access to the model and try again.\n";
                            }
                        }

                        st.Start();

                        // Attaches a current-schema entity carrying the old string. If the element
                        // already has one, the constructor leaves it unchanged; the old entity is
                        // not removed.
                        new ProjectSettingsExStorage(elem, false, element.Item2);

                        st.Commit();
                    }
                }

                t.Commit();
            }

            return string.Empty;
        }
    }
}
