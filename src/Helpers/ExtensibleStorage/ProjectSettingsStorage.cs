using ReversibleBIMModule.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ReversibleBIMModule.Helpers.ExtensibleStorage
{
    internal class ProjectSettingsStorage : IProjectSettingsStorage
    {
        public string GetSettings(RevitModelData revitModelData)
        {
            using (var sub = new Transaction(revitModelData.RvtDocument, "RBIM-CreateSettings"))
            {
                sub.Start();
                ProjectSettingsExStorage settings = new ProjectSettingsExStorage(revitModelData.UniqueElement, false);
                sub.Commit();

                return settings?.ProjectSettings;
            }
        }

        public bool WriteSettings(RevitModelData revitModelData, string settings)
        {
            using (var sub = new Transaction(revitModelData.RvtDocument, "RBIM-CreateSettings"))
            {
                sub.Start();

                Entity entity = revitModelData.UniqueElement.GetEntity(ProjectSettingsExStorage.ExDataSchema);
                ProjectSettingsExStorage projectSettings;
                if (entity == null || !entity.IsValid())
                {
                    projectSettings = new ProjectSettingsExStorage(revitModelData.UniqueElement, false, settings);
                }
                else
                {
                    projectSettings = ProjectSettingsExStorage.Update(revitModelData.UniqueElement, settings);
                }
                sub.Commit();

                return projectSettings.IsValid;
            }
        }
    }
}
