/*
 * Gathers the active Revit document, its UI objects and one marker element per model, then reads
 * an integer year-built parameter from that element. The marker is the project information element
 * in project files, or the first solid fill pattern element in family files. Three constructors
 * fill different subsets of fields. Only the one taking command data sets the window handle and
 * REST client, so the others leave them at their defaults.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RbmCommon;
using RbmCommon.Rest;

namespace ReversibleBIMModule
{
    public class RevitModelData
    {
        public readonly Document RvtDocument;
        public readonly UIApplication UiApplication;
        public readonly UIDocument UiDocument;
        public readonly nint RevitWindowHandle;
        public readonly Element UniqueElement;
        public readonly RestClientAPI RestClient;

        public bool IsFamilyDocument { get => RvtDocument.IsFamilyDocument; }

        public int ProjectBuiltDate { get; private set; }

        public RevitModelData(ExternalCommandData commandData, nint revitWindowHandle)
        {
            UiApplication = commandData.Application;
            UiDocument = commandData.Application.ActiveUIDocument;
            RvtDocument = UiDocument.Document;
            RevitWindowHandle = revitWindowHandle;

            UniqueElement = GetUniqueElement(UiDocument.Document);
            // This must follow GetUniqueElement, because GetProjectBuiltDate reads UniqueElement
            // and returns 0 while it is null.
            ProjectBuiltDate = GetProjectBuiltDate();
            RestClient = ReversibleBIMModuleExternalApp.RestClient;
        }
        
        /// <summary>
        /// This constructor leaves UiApplication, the window handle and the REST client unset.
        /// </summary>
        public RevitModelData(Document document, UIDocument uiDocument)
        {
            RvtDocument = document;
            UiDocument = uiDocument;
            UniqueElement = GetUniqueElement(document);
            ProjectBuiltDate = GetProjectBuiltDate();
        }
        
        public RevitModelData(UIApplication UiApplication)
        {
            RvtDocument = UiApplication.ActiveUIDocument.Document;
            UiDocument = UiApplication.ActiveUIDocument;
            this.UiApplication = UiApplication;
            UniqueElement = GetUniqueElement(UiDocument.Document);
            ProjectBuiltDate = GetProjectBuiltDate();
        }

        /// <summary>
        /// Family documents have no project information element, so a solid fill pattern serves as
        /// the per-document marker instead.
        /// </summary>
        private Element GetUniqueElement(Document document)
        {
            if (!document.IsFamilyDocument)
            {
                return document.ProjectInformation;
            }

            var fillPatterns = new FilteredElementCollector(document)
                .WherePasses(new ElementClassFilter(typeof(FillPatternElement)))
                .ToElements()
                .Cast<FillPatternElement>()
                .ToList();

            ElementId elementId = null;

            foreach (var fillPattern in fillPatterns)
            {
                // The loop stops at the first solid pattern, so collector order decides which one
                // is chosen when several exist.
                if (fillPattern.GetFillPattern().IsSolidFill)
                {
                    elementId = fillPattern.Id;
                    break;
                }
            }

            return document.GetElement(elementId);
        }

        /// <summary>
        /// Returns 0 when there is no marker element or the parameter is absent on it, and
        /// otherwise returns the parameter's stored integer.
        /// </summary>
        private int GetProjectBuiltDate()
        {
            if (UniqueElement is null) return 0;

            // The parameter is found by the shared GUID from GlobalSettings, so its display name
            // plays no part, and it is disposed once read.
            using (Parameter parameter = UniqueElement.get_Parameter(GlobalSettings.RbimProjectYearBuiltParameterGuid))
            {
                if(parameter is null) return 0;

                return parameter.AsInteger();
            }
        }
    }
}
