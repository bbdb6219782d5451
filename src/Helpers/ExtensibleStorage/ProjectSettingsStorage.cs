/*
 * Reads and writes the project settings string on revitModelData.UniqueElement, each call inside
 * its own Revit transaction. Because Revit does not allow starting a transaction while another is
 * open, these methods must be called outside one.
 */
using ReversibleBIMModule.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ReversibleBIMModule.Helpers.ExtensibleStorage
{
    internal class ProjectSettingsStorage : IProjectSettingsStorage
    {
        public string GetSettings(RevitModelData revitModelData)
        {
            using (var transaction = new Transaction(revitModelData.RvtDocument, "RBIM-CreateSettings"))
            {
                transaction.Start();
                // Opened non-read-only, so a first read creates the entity with an empty string.
                // That is why reading also needs a committed transaction.
                ProjectSettingsExStorage settings = new ProjectSettingsExStorage(revitModelData.UniqueElement, false);
                transaction.Commit();

                return settings?.ProjectSettings;
            }
        }

        public bool WriteSettings(RevitModelData revitModelData, string settings)
        {
            using (var transaction = new Transaction(revitModelData.RvtDocument, "RBIM-CreateSettings"))
            {
                transaction.Start();

                Entity entity = revitModelData.UniqueElement.GetEntity(ProjectSettingsExStorage.ExDataSchema);
                ProjectSettingsExStorage projectSettings;
                // A new entity is created with the settings; an existing one goes through Update,
                // which would throw if no valid entity were present.
                if (entity == null || !entity.IsValid())
                {
                    projectSettings = new ProjectSettingsExStorage(revitModelData.UniqueElement, false, settings);
                }
                else
                {
                    projectSettings = ProjectSettingsExStorage.Update(revitModelData.UniqueElement, settings);
                }
                transaction.Commit();

                return projectSettings.IsValid;
            }
        }
    }
}
