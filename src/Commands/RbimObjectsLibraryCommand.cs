/*
 * Writes a type catalog text file for each family type, limited to families of selected elements
 * that carry both assembly sequence and reversible module storage data. After the user picks a
 * folder, report data for all reuse-potential elements is collected while a progress window runs
 * on its own STA thread. TypeCatalogHelper then groups the elements by family and type name. For
 * each selected family it opens the family document to read parameters per type and builds rows of
 * element id plus one value per column. Computed RBIM values come from propertyValueSelector;
 * other columns take the family type's stored value.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using RbmCommon.Models;
using RbmCommon.UI.Dialogs;
using RbmCommon.UI.ViewModels;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class RbimObjectsLibraryCommand : ExternalCommandBase
    {
        public override Autodesk.Revit.UI.Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            List<ElementId> selectedElementIds = CommonRevitAPIMethods.GetSelectedElementIds(revitModelData);

            if (selectedElementIds.Count == 0)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Please select elements!");
                return Autodesk.Revit.UI.Result.Succeeded;
            }

            // Keeps only selected elements with the assembly sequence schema; if none remain, the
            // command ends silently without a message.
            selectedElementIds = CommonRevitAPIMethods.FilterElementsBySchemaGuid(revitModelData, selectedElementIds, AssemblySequenceExStorage.ExDataGuid);

            if (selectedElementIds.Count == 0)
            {
                return Autodesk.Revit.UI.Result.Succeeded;
            }

            // This second filter runs on the already filtered list, so the remaining elements
            // carry both schemas.
            selectedElementIds = CommonRevitAPIMethods.FilterElementsBySchemaGuid(revitModelData, selectedElementIds, ReversibileModuleExStorage.ExDataGuid);

            if (selectedElementIds.Count == 0)
            {
                return Autodesk.Revit.UI.Result.Succeeded;
            }

            string saveDirectoryPath = string.Empty;
            // Cancelling the folder dialog or getting a blank path ends the command before any
            // collection work starts.
            using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderBrowserDialog.Description = "Please, select folder where type catalogs will be saved.";

                if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return Autodesk.Revit.UI.Result.Succeeded;
                }

                if (string.IsNullOrWhiteSpace(folderBrowserDialog.SelectedPath))
                {
                    return Autodesk.Revit.UI.Result.Succeeded;
                }

                saveDirectoryPath = folderBrowserDialog.SelectedPath;
            }

            // The export covers every reuse-potential element in the model; the selection is used
            // later only to choose which families get catalogs.
            List<ElementId> reusePotEids = ReusePotentialAnalyzerHelper.GetAllReusePotentialElementIds(revitModelData);

            // The progress window's thread and this thread share this object: collection advances
            // it, and the finally block below sets CancelRequested.
            ProgressFormData progressData = new ProgressFormData()
            {
                ProgressMax = reusePotEids.Count,
                ProgressStep = 0,
                CancelRequested = false,
                CloseOnMax = true,
                ProgressText = "Collecting elements"
            };

            // The form runs its own modal loop on a separate thread while this thread collects. It
            // receives an object array holding the progress data and the Revit main window
            // rectangle, which is handed to the form as RevitRectangle.
            System.Threading.Thread thread = new System.Threading.Thread((data) => {
                object[] castedData = data as object[];
                ProgressForm progressForm = new ProgressForm((ProgressFormData)castedData[0]);
                Rectangle rectangle = castedData[1] as Rectangle;
                progressForm.RevitRectangle = new int[] { rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom };
                progressForm.ShowDialog();
                return;
            });
            // SetApartmentState must be called before Start; calling it on a started thread
            // throws.
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start(new object[] { progressData, new Rectangle(revitModelData.UiApplication.MainWindowExtents) });

            // A short pause so the progress window can open before the collection begins.
            System.Threading.Thread.Sleep(300);

            // Collects the family names of the selected elements' types. Elements whose type is
            // not a FamilySymbol add no name.
            HashSet<string> selectedFamilyNames = new HashSet<string>();
            foreach(ElementId id in selectedElementIds)
            {
                // Revit Element is IDisposable, so each element is released once its type has been
                // read.
                using(Element element = revitModelData.RvtDocument.GetElement(id))
                {
                    FamilySymbol typeFamilySymbol = TypeCatalogHelper.GetFamilySymbol(revitModelData, element.GetTypeId().IntegerValue);
                    if (!(typeFamilySymbol is null))
                    {
                        selectedFamilyNames.Add(typeFamilySymbol.FamilyName);
                    }
                }
            }

            ModelExport modelExport;
            try
            {
                // progressData is passed by ref so the collection can update the same object the
                // progress window reads.
                modelExport = CommonRevitAPIMethods.GetModelReportElements(
                    revitModelData,
                    new ElementExStorage(),
                    new AssemblyExStorage(),
                    reusePotEids,
                    ref progressData,
                    null);
            }
            finally
            {
                // The progress window shows the collection only, and closes however it ends.
                progressData.CancelRequested = true;
            }

            // Null elements: the collection was cancelled or a type has no RBIM material.
            if (modelExport.Elements is null)
            {
                return Autodesk.Revit.UI.Result.Succeeded;
            }

            // Returns family name mapped to type name mapped to elements, without elements of
            // non-family types.
            Dictionary<string, Dictionary<string, List<ElementReportData>>> groupedElements = TypeCatalogHelper.GroupAndFilterElements(revitModelData, modelExport);

            foreach (KeyValuePair<string, Dictionary<string, List<ElementReportData>>> familyType in groupedElements)
            {
                // Families with no selected element are skipped. A single selected instance
                // therefore yields catalogs for every type of its family that appears in the
                // export.
                if (selectedFamilyNames.Contains(familyType.Key) == false)
                {
                    continue;
                }

                // Every type in this group belongs to the same family, so the first element of the
                // first type is enough to find it.
                int typeId = familyType.Value.First().Value.First().TypeId;

                Family family = TypeCatalogHelper.GetFamilySymbol(revitModelData, typeId).Family;
                // EditFamily opens a separate family document, which the family manager below is
                // read from; it is closed unsaved once the parameters are read.
                Document familyDoc = TypeCatalogHelper.GetFamilyDocument(revitModelData, family);

                Dictionary<string, Dictionary<string, TypeCatalogParameter>> typeCatalogParameters = TypeCatalogHelper.GetTypeCatalogParametersPerFamilyType(revitModelData, familyDoc, family);
                // Closing with false saves nothing back to the family; its parameters have already
                // been read into typeCatalogParameters.
                familyDoc.Close(false);

                // The header comes from the first type's parameters and is reused for every type.
                // It starts with a comma, leaving the first column for the element id; columns A
                // and B give ",A,B" followed by a newline.
                string header = TypeCatalogHelper.GetHeader(typeCatalogParameters.First().Value);
                System.Text.StringBuilder tableContent = new System.Text.StringBuilder(header);

                foreach (KeyValuePair<string, List<ElementReportData>> typeAndElements in familyType.Value)
                {
                    // A new builder for each type, so each file holds the header and only that
                    // type's rows.
                    tableContent = new System.Text.StringBuilder(header);

                    string typeName = typeAndElements.Key;
                    foreach (ElementReportData element in typeAndElements.Value)
                    {
                        tableContent.AppendFormat("{0}", element.ElementId);

                        // Columns follow this type's own parameter dictionary. A row is the
                        // element id followed by one comma-prefixed value per column, e.g.
                        // 1234,5.2,"Oak".
                        foreach(KeyValuePair<string, TypeCatalogParameter> typeParameterNameToParameter in typeCatalogParameters[typeAndElements.Key])
                        {
                            tableContent.AppendFormat(",{0}", TypeCatalogHelper.GetValue(typeCatalogParameters, element, typeParameterNameToParameter.Value));
                        }

                        tableContent.Append("\n");
                    }
                    // File name is the family name, a space and the type name, giving one file per
                    // type.
                    TypeCatalogHelper.CreateTypeCatalogForFamily(tableContent.ToString(), family.Name + " " + typeName, saveDirectoryPath);
                }
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }

    /// <summary>
    /// Helpers that group export data, read family parameters per type and write the catalog text
    /// used by the command above.
    /// </summary>
    public static class TypeCatalogHelper
    {
        public static void CreateTypeCatalogForFamily(string catalogContent, string familyName, string saveLocation)
        {
            // Folder and name are joined with a backslash. The text is written as UTF-16
            // (Encoding.Unicode), and an existing file of that name is replaced.
            System.IO.File.WriteAllText(saveLocation + "\\" + familyName + ".txt", catalogContent, System.Text.Encoding.Unicode);
        }

        /// <summary>
        /// Columns listed in propertyValueSelector are computed from the element's report data; any
        /// other column takes the stored safe value of that parameter for the element's type.
        /// </summary>
        public static string GetValue(Dictionary<string, Dictionary<string, TypeCatalogParameter>> typeToValueMapping, ElementReportData elementReportData, TypeCatalogParameter typeCatalogParameter)
        {
            if (propertyValueSelector.ContainsKey(typeCatalogParameter.TypeCatalogColumnName))
            {
                string value = propertyValueSelector[typeCatalogParameter.TypeCatalogColumnName](elementReportData);

                // Values with a comma are wrapped in quotes so they stay a single column, e.g. 1,5
                // becomes "1,5"; a value already quoted stays as it is.
                if (value.Contains(",") && !value.StartsWith("\""))
                {
                    return "\"" + value + "\"";
                }

                return value;
            }

            // The element's TypeName must match a key built by
            // GetTypeCatalogParametersPerFamilyType, and the column name must exist under it, or
            // the indexer throws KeyNotFoundException.
            return typeToValueMapping[elementReportData.TypeName][typeCatalogParameter.TypeCatalogColumnName].TypeCatalogParameterSafeValue;
        }

        /// <summary>
        /// Builds a nested map of family name to type name to elements, skipping elements whose
        /// type is not a family type.
        /// </summary>
        public static Dictionary<string, Dictionary<string, List<ElementReportData>>> GroupAndFilterElements(RevitModelData revitModelData, ModelExport modelExport)
        {
            Dictionary<string, Dictionary<string, List<ElementReportData>>> instancesGroupedByFamilyThenByType = new Dictionary<string, Dictionary<string, List<ElementReportData>>>();

            // Reads every ElementType in the project and keeps the ids of those that are not
            // FamilySymbols, such as system types.
            FilteredElementCollector collector = new FilteredElementCollector(revitModelData.RvtDocument);
            collector.OfClass(typeof(ElementType));

            HashSet<int> nonFamilyTypeIds = new HashSet<int>(
                collector
                    .Cast<ElementType>()
                    .Where(e => e as FamilySymbol is null)
                    .Select(x => x.Id.IntegerValue));

            foreach (ElementReportData element in modelExport.Elements)
            {
                // Elements of non-family types are dropped here, since later steps open a family
                // document for each group.
                if (nonFamilyTypeIds.Contains(element.TypeId))
                {
                    continue;
                }

                // Inner dictionaries and lists are created the first time a family or type
                // appears. For example, elements (F,T1), (F,T2), (F,T1) give F mapped to T1 with
                // two elements and T2 with one.
                if (instancesGroupedByFamilyThenByType.ContainsKey(element.FamilyName))
                {
                    if (instancesGroupedByFamilyThenByType[element.FamilyName].ContainsKey(element.TypeName))
                    {
                        instancesGroupedByFamilyThenByType[element.FamilyName][element.TypeName].Add(element);
                    }
                    else
                    {
                        instancesGroupedByFamilyThenByType[element.FamilyName].Add(element.TypeName, new List<ElementReportData>());
                        instancesGroupedByFamilyThenByType[element.FamilyName][element.TypeName].Add(element);
                    }
                }
                else
                {
                    instancesGroupedByFamilyThenByType.Add(element.FamilyName, new Dictionary<string, List<ElementReportData>>());
                    instancesGroupedByFamilyThenByType[element.FamilyName].Add(element.TypeName, new List<ElementReportData>() { element });
                }
            }

            return instancesGroupedByFamilyThenByType;
        }

        /// <summary>
        /// Prefixes each column name with a comma and ends the line with a newline; an empty
        /// dictionary gives just a newline.
        /// </summary>
        public static string GetHeader(Dictionary<string, TypeCatalogParameter> type)
        {
            System.Text.StringBuilder header = new System.Text.StringBuilder();
            foreach (KeyValuePair<string, TypeCatalogParameter> typeParameter in type)
            {
                header.AppendFormat(",{0}", typeParameter.Value.TypeCatalogColumnName);
            }
            return header.Append("\n").ToString();
        }

        /// <summary>
        /// Returns type name mapped to column name mapped to parameter for one opened family
        /// document, with one entry per type and parameter.
        /// </summary>
        public static Dictionary<string, Dictionary<string, TypeCatalogParameter>> GetTypeCatalogParametersPerFamilyType(RevitModelData revitModelData, Document familyDocument, Family family)
        {
            Dictionary<string, Dictionary<string, TypeCatalogParameter>> typesAndTheirParameters = new Dictionary<string, Dictionary<string, TypeCatalogParameter>>();
            FamilyManager familyManager = familyDocument.FamilyManager;
            Units familyUnits = familyDocument.GetUnits();
            
            List<FamilyType> familyTypes = new List<FamilyType>();
            foreach (FamilyType type in familyManager.Types)
            {
                familyTypes.Add(type);
                // A type with a blank name is keyed by the family name instead.
                if (string.IsNullOrWhiteSpace(type.Name) || string.IsNullOrEmpty(type.Name))
                {
                    typesAndTheirParameters.Add(family.Name, new Dictionary<string, TypeCatalogParameter>());
                    continue;
                }

                typesAndTheirParameters.Add(type.Name, new Dictionary<string, TypeCatalogParameter>());
            }

            // Only parameters that have a value in at least one type become columns.
            List<FamilyParameter> selectedFamilyParameter = familyManager
                .GetParameters()
                .Where(x => familyTypes.Any(y => y.HasValue(x)))
                .ToList();

            bool noTypeName = false;

            // noTypeName is set only when the family has exactly one type and that type is
            // unnamed; its parameters then go under the family-name key added above.
            if (familyManager.Types.Size == 1)
            {
                foreach(FamilyType type in familyManager.Types)
                {
                    if (string.IsNullOrWhiteSpace(type.Name) || string.IsNullOrEmpty(type.Name))
                    {
                        noTypeName = true;
                    }
                }
            }

            foreach (FamilyParameter parameter in selectedFamilyParameter)
            {
                foreach (FamilyType type in familyManager.Types)
                {
                    // Entries are keyed by column name, so two parameters with the same column
                    // name in one type would make Add throw ArgumentException.
                    TypeCatalogParameter typeCatalogParameter = new TypeCatalogParameter(familyUnits, type, parameter, familyDocument);
                    if (noTypeName)
                    {
                        typesAndTheirParameters[family.Name].Add(typeCatalogParameter.TypeCatalogColumnName, typeCatalogParameter);
                    }
                    else
                    {
                        typesAndTheirParameters[type.Name].Add(typeCatalogParameter.TypeCatalogColumnName, typeCatalogParameter);
                    }
                }
            }
            return typesAndTheirParameters;
        }

        /// <summary>
        /// Returns the parameters from the given set that have a value in familyType.
        /// </summary>
        public static List<FamilyParameter> GetFamilyParametersThatHasValue(FamilyType familyType, IList<FamilyParameter> familyParameterSet)
        {
            return familyParameterSet.Where(x => familyType.HasValue(x)).ToList();
        }

        public static FamilyManager GetFamilyManager(RevitModelData revitModelData, Family family)
        {
            return revitModelData.RvtDocument.EditFamily(family).FamilyManager;
        }

        public static Document GetFamilyDocument(RevitModelData revitModelData, Family family)
        {
            return revitModelData.RvtDocument.EditFamily(family);
        }

        public static FamilySymbol GetFamilySymbol(RevitModelData revitModelData, int typeId)
        {
            // Gives null when no element has that id or the element is not a FamilySymbol.
            return revitModelData.RvtDocument.GetElement(new ElementId(typeId)) as FamilySymbol;
        }

        public static FamilyType GetDefaultFamilyType(FamilyManager familyManager)
        {
            return familyManager.CurrentType;
        }

        /// <summary>
        /// Maps catalog column names to functions that read the value from ElementReportData. RBIM
        /// function columns become flags, and Category returns ElementFunction as it is. Material
        /// is already wrapped in quotes, so GetValue does not quote it again even when it contains
        /// a comma.
        /// </summary>
        public static Dictionary<string, System.Func<ElementReportData, string>> propertyValueSelector = new Dictionary<string, System.Func<ElementReportData, string>>()
        {
            ["RBIM Volume##OTHER##"] = x => x.Volume.ToString(),
            ["RBIM Vertical Communication##OTHER##"] = x => x.GetElementFunctionAsFlag("RBIM Vertical Communication").ToString(),
            ["RBIM Total Reversible-Reuse Potential##OTHER##"] = x => x.TotalRP.ToString(),
            ["RBIM Installation Services##OTHER##"] = x => x.GetElementFunctionAsFlag("RBIM Installation Services").ToString(),
            ["RBIM Remaining Life Cycle##OTHER##"] = x => x.RemainingLifecycle.ToString(),
            ["RBIM Partitioning##OTHER##"] = x => x.GetElementFunctionAsFlag("RBIM Partitioning").ToString(),
            ["RBIM Number of Connections##OTHER##"] = x => x.NumberOfConnections.ToString(),
            ["RBIM Multifunctional##OTHER##"] = x => x.GetElementFunctionAsFlag("RBIM Multifunctional").ToString(),
            ["RBIM Material##OTHER##"] = x => "\"" + x.MaterialName + "\"",
            ["RBIM Load-bearing (Base)##OTHER##"] = x => x.GetElementFunctionAsFlag("RBIM Load-bearing (Base)").ToString(),
            ["RBIM Intermediary##OTHER##"] = x => x.GetElementFunctionAsFlag("RBIM Intermediary").ToString(),
            ["RBIM ID##OTHER##"] = x => x.ElementId.ToString(),
            ["RBIM Equipment##OTHER##"] = x => x.GetElementFunctionAsFlag("RBIM Equipment").ToString(),
            ["RBIM Enclosing##OTHER##"] = x => x.GetElementFunctionAsFlag("RBIM Enclosing").ToString(),
            ["RBIM Embodied CO2##OTHER##"] = x => x.EmbodiedCarbon.ToString(),
            ["RBIM Category##OTHER##"] = x => x.ElementFunction,
        };
    }
}
