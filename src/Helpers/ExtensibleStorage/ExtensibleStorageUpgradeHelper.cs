/*
 * Migrates extensible-storage data in a Revit document from an older schema layout to a newer one,
 * and can erase a schema together with its data. Each per-type upgrade makes two passes. The first
 * reads every element that carries the old schema into an in-memory backup list. The second opens
 * one transaction and rewrites each element through its storage class from the backup, using one
 * sub-transaction per element. In workshared documents an element edited by another user rolls
 * back that whole transaction. UpgradeAll chains the storage classes' UpdateSchemaV1 steps while
 * advancing a shared progress model, and IsValidForUpgrade asks the same four storage kinds
 * whether any still needs updating.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using RbmCommon.UI.ViewModels;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ReversibleBIMModule.Helpers.ExtensibleStorage
{
    /// <summary>
    /// Provides functionalities to update the revit models extensible storage schemas from version to version.
    /// </summary>
    internal class ExtensibleStorageUpgradeHelper
    {
        /// <summary>
        /// Deletes the schema with the provided if from all revit elements in the provided document
        /// </summary>
        /// <param name="document">Revit document to search within</param>
        /// <param name="schemaguid">GUID of the schema to remove</param>
        internal static void DeleteSchema(Document document, Guid schemaguid)
        {
            // Schema.Lookup returns null when no schema with this GUID is known, so there is
            // nothing to erase and no transaction is opened.
            if (Schema.Lookup(schemaguid) == null)
                return;

            // Erasing a schema changes the document, so it has to run inside a started
            // transaction.
            using (Transaction created = new Transaction(document))
            {
                created.Start("RBIM-DeleteSchemaFromDocument");
                // The schema is looked up again by GUID instead of reusing the earlier result, and
                // true is passed as the second argument of the erase call.
                Schema.EraseSchemaAndAllEntities(Schema.Lookup(schemaguid), true);
                created.Commit();
            }

            //Needs to be done as an extra step, as the DataStorage.Name is evaluated from a field of the schema, which is deleted in the previous step.
            using (Schema schema = Schema.Lookup(schemaguid))
            {
                // The per-element pass only runs when the schema can still be found after the
                // erase; a null lookup ends the method here.
                if (schema == null)
                    return;

                FilteredElementCollector collector = new FilteredElementCollector(document);
                // ExtensibleStorageFilter keeps only elements that carry an entity of this
                // schema's GUID, so the loop below touches just those elements.
                collector.WherePasses(new ExtensibleStorageFilter(schema.GUID));
                // The ids are gathered before the transaction starts, so removing entities cannot
                // change the set being iterated.
                ICollection<ElementId> idsWithDataStorage = collector.ToElementIds();

                //A transaction is needed to do changes to a model.
                using (Transaction created = new Transaction(document))
                {
                    created.Start("RBIM-DeleteSchemaFromInstances");

                    foreach (ElementId elementId in idsWithDataStorage)
                    {
                        using (Element element = document.GetElement(elementId))
                        {
                            element.GetEntity(schema); //This might be unnecessary 
                            // DeleteEntity removes only this schema's data from the element; the
                            // element itself stays, and it is disposed after each iteration.
                            element.DeleteEntity(schema);
                        }
                    }
                    // One commit after the loop puts all the entity deletions into a single
                    // transaction.
                    created.Commit();
                }
            }
        }

        /// <summary>
        /// Erases the schema with the provided GUID and all harbored datastorages with the extensible storage 
        /// </summary>
        /// <param name="document">Revit document to search within</param>
        /// <param name="schemaguid">GUID of the schema to erase</param>
        internal static void EraseSchemaAndEntities(Document document, Guid schemaguid)
        {
            // This is the same null guard as in DeleteSchema, but no per-element cleanup follows
            // the erase here.
            if (Schema.Lookup(schemaguid) == null)
                return;

            using (Transaction created = new Transaction(document))
            {
                created.Start("RBIM-EraseSchemaFromDocument");
                Schema.EraseSchemaAndAllEntities(Schema.Lookup(schemaguid), true);
                created.Commit();
            }
        }

        /// <summary>
        /// Reads the element's built-in Edited By parameter, which in a workshared model names the
        /// user who currently owns the element. It returns null both when the parameter is missing
        /// and when it is empty, so callers can treat "owned by nobody" with a single null check.
        /// </summary>
        internal static string GetEditedBy(Element rvtElement)
        {
            using (Parameter parameter = rvtElement.get_Parameter(BuiltInParameter.EDITED_BY))
            {
                string editedBy = parameter?.AsString();
                return string.IsNullOrEmpty(editedBy) ? null : editedBy;
            }
        }

        /// <summary>
        /// Rewrites every element that holds the old reversible-module schema. The result is false
        /// only when a locked workshared element forces a rollback; it is true when the upgrade
        /// succeeded, when no elements matched, or when the old schema is absent. The read pass
        /// builds the storage object with true and copies its ElementConnectionTypeMap, and the
        /// write pass builds it with false and that saved map.
        /// </summary>
        internal static bool UpgradeSchemaReversibileModuleExStorageV1(RevitModelData revitModelData)
        {
            // A fixed GUID identifies the old schema; if it is not loaded there is nothing to
            // migrate, and that counts as success.
            Schema schema = Schema.Lookup(new Guid("08153136-0E30-4361-A242-414911FCCF7F"));
            if (schema == null)
                return true;

            List<ElementId> elementIds = ReversibileModuleExStorage.GetElementsWithSchema(revitModelData.RvtDocument, schema);
            List<ReversibileModuleExStorageBackup> reversibileModules = new List<ReversibileModuleExStorageBackup>();
            for (int i = 0; i < elementIds.Count; i++)
            {
                Element element = revitModelData.RvtDocument.GetElement(elementIds[i]);
                // Only elements whose entity for the old schema is valid are backed up; the others
                // are skipped without notice.
                if (element.GetEntity(schema).IsValid())
                {
                    ReversibileModuleExStorage reversibileModule = new ReversibileModuleExStorage(element, true);
                    // The id is stored as IntegerValue, and the write pass fetches the element
                    // again through a new ElementId built from it.
                    reversibileModules.Add(new ReversibileModuleExStorageBackup() { ElementId = elementIds[i].IntegerValue, Connections = reversibileModule.ElementConnectionTypeMap });
                }
            }

            // When nothing was backed up, a message is shown and true is returned without opening
            // any transaction.
            if (reversibileModules.Count == 0)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "No elements to upgrade!\n");
                return true;
            }

            using Transaction transaction = new Transaction(revitModelData.RvtDocument);
            // A single outer transaction covers every write, so a rollback on a later locked
            // element also undoes the elements that were already rewritten.
            transaction.Start("RBIM-RestoreData");
            foreach (ReversibileModuleExStorageBackup reversibileModule in reversibileModules)
            {
                using SubTransaction subTransaction = new SubTransaction(revitModelData.RvtDocument);
                Element element = revitModelData.RvtDocument.GetElement(new ElementId(reversibileModule.ElementId));
                if (element.Document.IsWorkshared)
                {
                    string editedBy = GetEditedBy(element);
                    // For example, editedBy "userA" with current user "userB" is neither null nor
                    // equal, so the method rolls back and returns false; a null owner or a match
                    // lets the write go ahead.
                    if (!(editedBy == null || editedBy == element.Document.Application.Username))
                    {
                        transaction.RollBack();
                        MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "At least one locked, workshared element was found. The model is in an unfinished state - return to the backup!");
                        return false;
                    }
                }

                // The sub-transaction starts only after the ownership check has passed for this
                // element.
                subTransaction.Start();
                // The constructor performs the write, so the instance is discarded.
                _ = new ReversibileModuleExStorage(element, false, reversibileModule.Connections);
                subTransaction.Commit();
            }

            transaction.Commit();

            MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Schema upgrade successful!");
            return true;
        }

        /// <summary>
        /// Follows the same two-pass flow as the reversible-module upgrade, but for the
        /// assembly-sequence schema; each backup holds GroupId, InGroup, Next and Previous.
        /// </summary>
        internal static bool UpgradeAssemblySequenceExStorageV1(RevitModelData revitModelData)
        {
            Schema schema = Schema.Lookup(new Guid("8A4BD0AF-8C91-4CF7-B5DC-F54652FBA85C"));
            if (schema == null)
                return true;

            List<ElementId> elementIds = AssemblySequenceExStorage.GetElementsWithSchema(revitModelData.RvtDocument, schema);
            List<AssemblySequenceExStorageBackup> sequenceBackups = new List<AssemblySequenceExStorageBackup>();
            for (int i = 0; i < elementIds.Count; i++)
            {
                Element element = revitModelData.RvtDocument.GetElement(elementIds[i]);
                if (element.GetEntity(schema).IsValid())
                {
                    AssemblySequenceExStorage sequence = new AssemblySequenceExStorage(element, true);
                    sequenceBackups.Add(new AssemblySequenceExStorageBackup() { ElementId = elementIds[i].IntegerValue, GroupId = sequence.GroupId, InGroup = sequence.InGroup, Next = sequence.Next, Previous = sequence.Previous });
                }
            }

            if (sequenceBackups.Count == 0)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "No elements to upgrade!\n");
                return true;
            }

            using Transaction transaction = new Transaction(revitModelData.RvtDocument);
            transaction.Start("RBIM-RestoreData");
            foreach (AssemblySequenceExStorageBackup sequenceBackup in sequenceBackups)
            {
                using SubTransaction subTransaction = new SubTransaction(revitModelData.RvtDocument);
                Element element = revitModelData.RvtDocument.GetElement(new ElementId(sequenceBackup.ElementId));
                if (element.Document.IsWorkshared)
                {
                    string editedBy = GetEditedBy(element);
                    if (!(editedBy == null || editedBy == element.Document.Application.Username))
                    {
                        transaction.RollBack();
                        MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "At least one locked, workshared element was found. The model is in an unfinished state - return to the backup!");
                        return false;
                    }
                }

                subTransaction.Start();
                // The constructor takes Previous, Next, InGroup, GroupId in that order, which
                // differs from the order in the backup initializer, so the argument order matters
                // here.
                _ = new AssemblySequenceExStorage(element, false, sequenceBackup.Previous, sequenceBackup.Next, sequenceBackup.InGroup, sequenceBackup.GroupId);
                subTransaction.Commit();
            }
            transaction.Commit();

            MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Schema upgrade successful!");
            return true;
        }

        /// <summary>
        /// Runs the four UpdateSchemaV1 steps in a fixed order and returns the first message that
        /// is not blank. A null, empty or whitespace result means every step ran. ProgressMax is 5
        /// because each of the four steps and the final saving stage advance ProgressStep by one.
        /// </summary>
        internal static string UpgradeAll(RevitModelData revitModelData, ProgressFormData progressFormData)
        {
            progressFormData.ProgressMax = 5;
            progressFormData.ProgressText = "Upgrade: Step 1...";
            progressFormData.ProgressStep++;

            // Actual overwrite schema version + modify document instances

            string result = ReversibileModuleExStorage.UpdateSchemaV1(revitModelData.RvtDocument);
            if (!string.IsNullOrWhiteSpace(result))
                return result;

            progressFormData.ProgressText = "Upgrade: Step 2...";
            progressFormData.ProgressStep++;
            // Blocks the calling thread for two seconds after the progress text has been updated.
            System.Threading.Thread.Sleep(2000);

            result = AssemblySequenceExStorage.UpdateSchemaV1(revitModelData.RvtDocument);
            if (!string.IsNullOrWhiteSpace(result))
                return result;

            progressFormData.ProgressText = "Upgrade: Step 3...";
            progressFormData.ProgressStep++;
            System.Threading.Thread.Sleep(2000);

            // Every earlier non-blank result has already returned, so result is null, empty or
            // whitespace here, and += yields the new message with at most that prefix.
            result += ProjectSettingsExStorage.UpdateSchemaV1(revitModelData.RvtDocument);
            if (!string.IsNullOrWhiteSpace(result))
                return result;

            progressFormData.ProgressText = "Upgrade: Step 4...";
            progressFormData.ProgressStep++;
            System.Threading.Thread.Sleep(2000);

            result += ProjectExStorage.UpdateSchemaV1(revitModelData.RvtDocument);
            if (!string.IsNullOrWhiteSpace(result))
                return result;

            // The last progress stage is announced here, but this method does not save the
            // document.
            progressFormData.ProgressText = "Saving changes...";
            progressFormData.ProgressStep++;

            return result;
        }

        internal static bool IsValidForUpgrade(RevitModelData revitModelData)
        {
            // True when at least one of the four storage kinds reports that its schema GUID is not
            // yet updated. The && short-circuits, so the checks stop at the first kind that
            // reports not updated.
            return !(ReversibileModuleExStorage.IsDocumentSchemaGuidUpdated(revitModelData) &&
               AssemblySequenceExStorage.IsDocumentSchemaGuidUpdated(revitModelData) &&
               ProjectSettingsExStorage.IsDocumentSchemaGuidUpdated(revitModelData) &&
               ProjectExStorage.IsDocumentSchemaGuidUpdated(revitModelData));
        }

        /// <summary>
        /// Closes a generic method over the .NET type a schema field is stored as: the value type
        /// for simple fields, IList&lt;T&gt; for arrays and IDictionary&lt;K,V&gt; for maps. For
        /// example, a map field with string keys and int values yields invoker closed over
        /// IDictionary&lt;string,int&gt;. Any other container type throws.
        /// </summary>
        private static MethodInfo MakeGenericInvoker(Field field, MethodInfo invoker)
        {
            switch (field.ContainerType)
            {
                case ContainerType.Simple:
                    return invoker.MakeGenericMethod(field.ValueType);
                case ContainerType.Array:
                    return invoker.MakeGenericMethod(typeof(IList<>).MakeGenericType(field.ValueType));
                case ContainerType.Map:
                    return invoker.MakeGenericMethod(typeof(IDictionary<,>).MakeGenericType(field.KeyType,field.ValueType));
                default:
                    throw new Exception("Unsupported ContainerType");
            }
        }
    }
}
