/*
 * Builds the export reports as tables of rows and writes them to .xlsx files. Each public method
 * pairs one Build method with ExcelSheetWriter.SaveAsNewWorkbook or, with a path from
 * GetTemplateFilePath, with SaveFromTemplate. The Build methods group ElementReportData by
 * function or by level through shared helpers, add group, data, subtotal and total rows of the
 * matching ReportRowKind, and compute carbon and sums along the way, with each row's values in the
 * header order of its table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RbmCommon.Helpers.Description;
using RbmCommon.Models;

using RbmDataExporter.Helpers;

namespace RbmDataExporter.Handlers
{
    /// <summary>
    /// The Excel (.xlsx) reports of the export commands. Each report is built as a
    /// <see cref="ReportTable"/> first (no Excel type involved) and then written with ClosedXML,
    /// either into a new workbook or into a copy of a template from the templates folder.
    /// </summary>
    public static class ExportExcelReport
    {
        /// <summary>
        /// The functions in the order of CommonRevitAPIMethods.GetElementFunction, "Unknown" last.
        /// </summary>
        internal static readonly string[] FunctionOrder =
        {
            "Load-bearing",
            "Enclosing",
            "Partitioning",
            "Installation Services",
            "Intermediary",
            "Multifunctional",
            "Vertical Communication",
            "Equipment",
            "Unknown"
        };

        /// <summary>
        /// ConnectionGraphLayout labels a node without a level with this same text, so changing it
        /// renames both the report groups and the graph labels.
        /// </summary>
        internal const string NoLevel = "No level";

        /// <summary>
        /// These headers are shared by several reports so that a quantity has the same title in
        /// every workbook; the factor columns are per kilogram, and the carbon columns are in
        /// tonnes.
        /// </summary>
        private const string AreaHeader = "Area (m²)";
        private const string VolumeHeader = "Volume (m³)";
        private const string TonnageHeader = "Material tonnage (t)";
        private const string ReusedTonnageHeader = "Reused material tonnage (t)";
        private const string CarbonFactorHeader = "Embodied carbon (kgCO2e/kg)";
        private const string ReusedCarbonFactorHeader = "Reused carbon (kgCO2e/kg)";
        private const string CarbonHeader = "Embodied carbon (tCO2e)";
        private const string ReusedCarbonHeader = "Reused carbon (tCO2e)";
        private const string LifecycleHeader = "Remaining lifecycle (years)";

        #region Public reports

        /// <summary>
        /// "Materials per element": the elements grouped by function, each group with a total row,
        /// and a total of the whole model at the end.
        /// </summary>
        public static void ExportElementsPerFunction(string filePath, ModelExport modelExport)
        {
            ExcelSheetWriter.SaveAsNewWorkbook(filePath, BuildElementsPerFunction(modelExport));
        }

        /// <summary>
        /// "Materials per element unformatted": the same data as one flat table, from the
        /// MaterialsPerElementUnformatted template.
        /// </summary>
        public static void ExportElementsPerFunctionUnformatted(string templatesPath, string filePath, ModelExport modelExport)
        {
            // The template name here must match the file on disk; GetTemplateFilePath adds the
            // .xlsx extension.
            ExcelSheetWriter.SaveFromTemplate(GetTemplateFilePath(templatesPath, "MaterialsPerElementUnformatted"), filePath, BuildElementsPerFunctionUnformatted(modelExport));
        }

        /// <summary>
        /// "Materials per level": the elements grouped by level with level totals, and a second
        /// sheet with the totals per level and material.
        /// </summary>
        public static void ExportMaterialsPerLevel(string filePath, ModelExport modelExport)
        {
            // Both tables go into the same workbook, in this order.
            ExcelSheetWriter.SaveAsNewWorkbook(filePath, BuildMaterialsPerLevel(modelExport), BuildTotalsPerLevelAndMaterial(modelExport));
        }

        /// <summary>
        /// "Connections per element": one row per connection of each element, from the
        /// ConnectionsPerElement template.
        /// </summary>
        public static void ExportConnectionsPerElement(string templatesPath, string filePath, ModelExport modelExport)
        {
            ExcelSheetWriter.SaveFromTemplate(GetTemplateFilePath(templatesPath, "ConnectionsPerElement"), filePath, BuildConnectionsPerElement(modelExport));
        }

        /// <summary>
        /// "Hazardous element list": the elements the caller kept (hazardous material or a
        /// hazardous connection) sorted by function, from the HazardousElementsPerFunction
        /// template.
        /// </summary>
        public static void ExportHazardousElementsPerFunction(string templatesPath, string filePath, ModelExport modelExport)
        {
            ExcelSheetWriter.SaveFromTemplate(GetTemplateFilePath(templatesPath, "HazardousElementsPerFunction"), filePath, BuildHazardousElementsPerFunction(modelExport));
        }

        /// <summary>
        /// "Tonnage and CO2 reuse options": tonnage and carbon, with their reused shares, per
        /// element grouped by function, with totals per function, for the model, and split by
        /// on-site reuse.
        /// </summary>
        public static void ExportCircularityImpact(string filePath, ModelExport modelExport)
        {
            ExcelSheetWriter.SaveAsNewWorkbook(filePath, BuildCircularityImpact(modelExport));
        }

        /// <summary>
        /// "Reuse strategies": fills the template &lt;templatesPath&gt;\&lt;templateName&gt;.xlsx (the
        /// callers name ReuseStrategies) and saves it at filePath.
        /// </summary>
        public static void ExportExcelFile(string templatesPath, string filePath, string templateName, ModelExport modelExport)
        {
            // Unlike the other template reports, this one takes its template name from the caller.
            ExcelSheetWriter.SaveFromTemplate(GetTemplateFilePath(templatesPath, templateName), filePath, BuildReuseStrategies(modelExport));
        }

        /// <summary>
        /// "RP indicator per element": RP1 to RP8 and the total RP score of each element, in the
        /// order given.
        /// </summary>
        public static void ExportReusePotentialIndicators(string filePath, IEnumerable<ReusePotentialElement> reusePotentialElements)
        {
            // This report takes ReusePotentialElement rather than ModelExport, and its rows keep
            // the caller's sequence with no grouping.
            ExcelSheetWriter.SaveAsNewWorkbook(filePath, BuildReusePotentialIndicators(reusePotentialElements));
        }

        #endregion Public reports

        #region Report content

        internal static string GetTemplateFilePath(string templatesPath, string templateName)
        {
            // This is plain concatenation with no check on templatesPath: "Templates" and
            // "ConnectionsPerElement" give Templates\ConnectionsPerElement.xlsx, and a trailing
            // separator is not removed.
            return templatesPath + "\\" + templateName + ".xlsx";
        }

        internal static ReportTable BuildElementsPerFunction(ModelExport modelExport)
        {
            // The table has fourteen columns, and each data row below supplies fourteen values in
            // the same order; the subtotal and total rows stop after the carbon column.
            var table = new ReportTable("Materials per element",
                                        "Element ID", "Family", "Type", "Category", "Level", "Material",
                                        AreaHeader, VolumeHeader, TonnageHeader, CarbonFactorHeader, CarbonHeader,
                                        LifecycleHeader, "Condition", "Total RP");

            var elements = modelExport.Elements;

            foreach (var group in GroupByFunction(elements))
            {
                // A group row carries only the function name, in the first column.
                table.AddRow(ReportRowKind.Group, group.Key);

                foreach (var element in group)
                {
                    table.AddRow(ReportRowKind.Data,
                                 element.ElementId, element.FamilyName, element.TypeName, element.Category, element.LevelName,
                                 element.MaterialName,
                                 element.Area, element.Volume, element.MaterialTonnage, element.EmbodiedCarbon,
                                 GetCarbon(element), element.RemainingLifecycle, GetCondition(element), GetTotalRP(element));
                }

                // ToList() is needed because the totals helpers take a List; the label reads, for
                // example, "Total Load-bearing".
                table.AddRow(ReportRowKind.Subtotal, QuantityTotalsRow("Total " + group.Key, group.ToList()));
            }

            // The model total sums every element whatever its function, so it covers the same
            // elements as all the group subtotals together.
            table.AddRow(ReportRowKind.Total, QuantityTotalsRow("Total", elements));

            return table;
        }

        internal static ReportTable BuildElementsPerFunctionUnformatted(ModelExport modelExport)
        {
            // The table has twenty-three columns; the function is repeated on every row instead of
            // group and subtotal rows, so each row stands on its own when filtered or sorted.
            var table = new ReportTable("Materials per element",
                                        "Function", "Element ID", "Family", "Type", "Category", "Level", "Material",
                                        AreaHeader, VolumeHeader, TonnageHeader, ReusedTonnageHeader,
                                        CarbonFactorHeader, ReusedCarbonFactorHeader, CarbonHeader, ReusedCarbonHeader,
                                        LifecycleHeader, "Condition", "On-site reuse", "Disassembly typology", "Space", "Product",
                                        "Assembly sequence", "Total RP");

            foreach (var group in GroupByFunction(modelExport.Elements))
            {
                // Elements come out in the function order of GroupByFunction, but no group,
                // subtotal or total row is added.
                foreach (var element in group)
                {
                    table.AddRow(ReportRowKind.Data,
                                 group.Key, element.ElementId, element.FamilyName, element.TypeName, element.Category, element.LevelName,
                                 element.MaterialName,
                                 element.Area, element.Volume, element.MaterialTonnage, element.ReusedMaterialTonnage,
                                 element.EmbodiedCarbon, element.ReusedCarbon, GetCarbon(element), GetReusedCarbon(element),
                                 element.RemainingLifecycle, GetCondition(element), element.OnSiteReuse,
                                 GetTypologyText(element.DisassemblyTypology), element.Space, element.Product,
                                 element.AssemblySequenceNumber, GetTotalRP(element));
                }
            }

            return table;
        }

        internal static ReportTable BuildMaterialsPerLevel(ModelExport modelExport)
        {
            var table = new ReportTable("Materials per level",
                                        "Level", "Material", "Element ID", "Family", "Type", "Category", "Function",
                                        VolumeHeader, TonnageHeader, CarbonHeader);

            var elements = modelExport.Elements;

            foreach (var level in GroupByLevel(elements))
            {
                table.AddRow(ReportRowKind.Group, level.Key);

                // Inside a level, rows are sorted by material name ignoring case; OrderBy is
                // stable, so elements of one material keep their export order.
                var levelElements = level.OrderBy(x => x.MaterialName, StringComparer.OrdinalIgnoreCase).ToList();
                foreach (var element in levelElements)
                {
                    // The level column repeats the group key, so an element with a blank level
                    // shows "No level" on its row.
                    table.AddRow(ReportRowKind.Data,
                                 level.Key, element.MaterialName, element.ElementId, element.FamilyName,
                                 element.TypeName, element.Category, element.ElementFunction,
                                 element.Volume, element.MaterialTonnage, GetCarbon(element));
                }

                // levelElements holds the same elements as the level group, only sorted, so it can
                // feed LevelTotalsRow as the List that method needs.
                table.AddRow(ReportRowKind.Subtotal, LevelTotalsRow("Total " + level.Key, levelElements));
            }

            table.AddRow(ReportRowKind.Total, LevelTotalsRow("Total", elements));

            return table;
        }

        internal static ReportTable BuildTotalsPerLevelAndMaterial(ModelExport modelExport)
        {
            var table = new ReportTable("Totals per level and material",
                                        "Level", "Material", "Number of elements", VolumeHeader, TonnageHeader, CarbonHeader);

            var elements = modelExport.Elements;

            foreach (var level in GroupByLevel(elements))
            {
                // Materials are grouped by exact name but ordered ignoring case, so two names that
                // differ only in case give separate rows next to each other.
                var materials = level.GroupBy(x => x.MaterialName)
                                     .OrderBy(x => x.Key, StringComparer.OrdinalIgnoreCase);

                foreach (var material in materials)
                {
                    // material.Sum(GetCarbon) passes the helper as the selector; here the count is
                    // a plain number, not the text from CountText.
                    table.AddRow(ReportRowKind.Data,
                                 level.Key, material.Key, material.Count(),
                                 material.Sum(x => x.Volume), material.Sum(x => x.MaterialTonnage), material.Sum(GetCarbon));
                }

                // The Material column stays empty on subtotal and total rows.
                table.AddRow(ReportRowKind.Subtotal,
                             "Total " + level.Key, null, level.Count(),
                             level.Sum(x => x.Volume), level.Sum(x => x.MaterialTonnage), level.Sum(GetCarbon));
            }

            table.AddRow(ReportRowKind.Total,
                         "Total", null, elements.Count,
                         elements.Sum(x => x.Volume), elements.Sum(x => x.MaterialTonnage), elements.Sum(GetCarbon));

            return table;
        }

        internal static ReportTable BuildCircularityImpact(ModelExport modelExport)
        {
            var table = new ReportTable("Tonnage and CO2 reuse options",
                                        "Element ID", "Family", "Type", "Material", "On-site reuse", "Total RP",
                                        TonnageHeader, ReusedTonnageHeader, CarbonFactorHeader, CarbonHeader, ReusedCarbonHeader);

            var elements = modelExport.Elements;

            foreach (var group in GroupByFunction(elements))
            {
                table.AddRow(ReportRowKind.Group, group.Key);

                foreach (var element in group)
                {
                    table.AddRow(ReportRowKind.Data,
                                 element.ElementId, element.FamilyName, element.TypeName, element.MaterialName,
                                 element.OnSiteReuse, GetTotalRP(element),
                                 element.MaterialTonnage, element.ReusedMaterialTonnage, element.EmbodiedCarbon,
                                 GetCarbon(element), GetReusedCarbon(element));
                }

                table.AddRow(ReportRowKind.Subtotal, CarbonTotalsRow("Total " + group.Key, group.ToList()));
            }

            table.AddRow(ReportRowKind.Total, CarbonTotalsRow("Total", elements));
            // These two rows split the model by OnSiteReuse, and each element falls into exactly
            // one of them, so together they cover the Total row above; a side with no elements
            // still gets a row, with "0 elements" and zero sums.
            table.AddRow(ReportRowKind.Subtotal, CarbonTotalsRow("Total with on-site reuse", elements.Where(x => x.OnSiteReuse).ToList()));
            table.AddRow(ReportRowKind.Subtotal, CarbonTotalsRow("Total without on-site reuse", elements.Where(x => !x.OnSiteReuse).ToList()));

            return table;
        }

        internal static ReportTable BuildConnectionsPerElement(ModelExport modelExport)
        {
            var table = new ReportTable("Connections per element",
                                        "Element ID", "Assembly sequence", "Family", "Type", "Function", "Level",
                                        "Number of connections", "Connected element ID", "Connection type", "Hazardous connection");

            foreach (var element in modelExport.Elements)
            {
                var connections = GetConnections(element);
                string function = element.ElementFunction;

                // An element without connections still gets one row, with 0 as the count and no
                // connection columns.
                if (connections.Count == 0)
                {
                    table.AddRow(ReportRowKind.Data,
                                 element.ElementId, element.AssemblySequenceNumber, element.FamilyName, element.TypeName,
                                 function, element.LevelName, 0);
                    continue;
                }

                foreach (var connection in connections)
                {
                    // Each connection gives its own row, which repeats the element's columns and
                    // its total count; an element with three connections gives three rows, each
                    // showing 3.
                    table.AddRow(ReportRowKind.Data,
                                 element.ElementId, element.AssemblySequenceNumber, element.FamilyName, element.TypeName,
                                 function, element.LevelName, connections.Count,
                                 connection.Key, SystemEnumDescription.GetSystemEnumDescription(connection.Value), IsHazardousConnection(connection.Value));
                }
            }

            return table;
        }

        internal static ReportTable BuildHazardousElementsPerFunction(ModelExport modelExport)
        {
            var table = new ReportTable("Hazardous elements",
                                        "Function", "Element ID", "Family", "Type", "Category", "Level", "Material",
                                        "Hazard", "Hazardous connections");

            foreach (var group in GroupByFunction(modelExport.Elements))
            {
                foreach (var element in group)
                {
                    // Only hazardous connections are listed, each written as "id (description)"
                    // and joined with "; ".
                    var hazardousConnections = GetConnections(element).Where(x => IsHazardousConnection(x.Value)).ToList();

                    var hazards = new List<string>();
                    // The Hazard column joins the material's hazard text and "Connection" with ",
                    // ", and it is empty when the element has neither.
                    if (element.HasHazardousMaterial)
                        hazards.Add(element.Material.GetMaterialHazardTypeString());
                    if (hazardousConnections.Count != 0)
                        hazards.Add("Connection");

                    table.AddRow(ReportRowKind.Data,
                                 group.Key, element.ElementId, element.FamilyName, element.TypeName, element.Category,
                                 element.LevelName, element.MaterialName,
                                 string.Join(", ", hazards),
                                 string.Join("; ", hazardousConnections.Select(x => x.Key + " (" + SystemEnumDescription.GetSystemEnumDescription(x.Value) + ")")));
                }
            }

            return table;
        }

        internal static ReportTable BuildReuseStrategies(ModelExport modelExport)
        {
            var table = new ReportTable("Reuse strategies",
                                        "Element ID", "Assembly sequence", "Function", "Family", "Type", "Category", "Level",
                                        "Material", "Condition", LifecycleHeader, "On-site reuse", "Disassembly typology",
                                        "Total RP", "Reuse strategy");

            foreach (var element in modelExport.Elements)
            {
                // There is one row per element, in the export's order and with no grouping; the
                // last column is the element's RecoveringLCOption.
                table.AddRow(ReportRowKind.Data,
                             element.ElementId, element.AssemblySequenceNumber, element.ElementFunction,
                             element.FamilyName, element.TypeName, element.Category, element.LevelName,
                             element.MaterialName, GetCondition(element), element.RemainingLifecycle,
                             element.OnSiteReuse, GetTypologyText(element.DisassemblyTypology), GetTotalRP(element),
                             element.RecoveringLCOption);
            }

            return table;
        }

        internal static ReportTable BuildReusePotentialIndicators(IEnumerable<ReusePotentialElement> reusePotentialElements)
        {
            var table = new ReportTable("RP indicators",
                                        "Element ID", "Assembly sequence", "Family and type", "Function",
                                        "RP1", "RP2", "RP3", "RP4", "RP5", "RP6", "RP7", "RP8", "Total RP");

            foreach (var element in reusePotentialElements)
            {
                var indicator = element.ReusePotentialIndicator;

                // Each RP indicator passes through GetIndicator, but the total score is written as
                // stored.
                table.AddRow(ReportRowKind.Data,
                             element.ElementId, element.SequenceNumber, element.ElementBasicInfo.FamilyTypeName, element.ElementFunction,
                             GetIndicator(indicator.R1), GetIndicator(indicator.R2), GetIndicator(indicator.R3), GetIndicator(indicator.R4),
                             GetIndicator(indicator.R5), GetIndicator(indicator.R6), GetIndicator(indicator.R7), GetIndicator(indicator.R8),
                             indicator.TotalRPScore);
            }

            return table;
        }

        #endregion Report content

        #region Helpers

        /// <summary>
        /// Groups in FunctionOrder; the elements keep their order inside a group.
        /// </summary>
        internal static IEnumerable<IGrouping<string, ElementReportData>> GroupByFunction(IEnumerable<ElementReportData> elements)
        {
            // Array.IndexOf gives -1 for a function missing from FunctionOrder, so such a group
            // sorts before "Load-bearing"; OrderBy is stable, so groups with the same index keep
            // the order in which their function first appears.
            return elements.GroupBy(x => x.ElementFunction)
                           .OrderBy(x => Array.IndexOf(FunctionOrder, x.Key));
        }

        /// <summary>
        /// Groups by level name (a blank name is "No level"), alphabetically.
        /// </summary>
        private static IEnumerable<IGrouping<string, ElementReportData>> GroupByLevel(IEnumerable<ElementReportData> elements)
        {
            // Grouping compares level names exactly, while the ignore-case ordering sorts the
            // NoLevel group among the real names by its text "No level".
            return elements.GroupBy(x => string.IsNullOrWhiteSpace(x.LevelName) ? NoLevel : x.LevelName)
                           .OrderBy(x => x.Key, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The element's connections, ordered by the connected element's id.
        /// </summary>
        internal static List<KeyValuePair<int, ConnectionSubType>> GetConnections(ElementReportData element)
        {
            // Keys are the connected element ids, and the stored int values are cast to
            // ConnectionSubType; sorting by key gives the report rows and the hazardous list a
            // fixed order, whatever the stored order.
            return element.ElementConnections.OrderBy(x => x.Key)
                          .Select(x => new KeyValuePair<int, ConnectionSubType>(x.Key, (ConnectionSubType)x.Value)).ToList();
        }

        /// <summary>
        /// Hazardous connection subtypes are the values from 250 up.
        /// </summary>
        internal static bool IsHazardousConnection(ConnectionSubType connectionSubType)
        {
            // This relies on the enum's numeric order: every hazardous subtype must have a value
            // at or above Class_0_Hazardous, and every other subtype a value below it.
            return connectionSubType >= ConnectionSubType.Class_0_Hazardous;
        }

        /// <summary>
        /// Embodied carbon of the element in tCO2e: tonnage (t) × EmbodiedCarbon (kgCO2e/kg).
        /// </summary>
        internal static double GetCarbon(ElementReportData element)
        {
            // Tonnes times kilograms per kilogram gives tonnes, so 2.5 t at 0.15 kgCO2e/kg is
            // 0.375 tCO2e; the method also serves as the selector for the carbon sums in the
            // totals rows.
            return element.MaterialTonnage * element.EmbodiedCarbon;
        }

        /// <summary>
        /// Reused embodied carbon of the element in tCO2e: tonnage (t) × ReusedCarbon (kgCO2e/kg).
        /// </summary>
        internal static double GetReusedCarbon(ElementReportData element)
        {
            // The units work as in GetCarbon: 2.5 t at 0.04 kgCO2e/kg is 0.1 tCO2e.
            return element.MaterialTonnage * element.ReusedCarbon;
        }

        /// <summary>
        /// Total RP as a number, or the report text ("Not calculated") while it is not above 0.
        /// </summary>
        private static object GetTotalRP(ElementReportData element)
        {
            // The cast to object lets the conditional return either a number or a string, and a
            // TotalRP of 0 or below shows the report text instead.
            return element.TotalRP > 0 ? (object)element.TotalRP : element.TotalRPReport;
        }

        /// <summary>
        /// An indicator as a number, or "n/a" for the sentinels (NaN for R4 without connections,
        /// 1000 for R2 when no rule matched).
        /// </summary>
        private static object GetIndicator(double value)
        {
            // NaN needs its own test because NaN > 1 is false; any value at or below 1 is written
            // as a number, so 0.75 stays 0.75 while 1000 becomes "n/a".
            return double.IsNaN(value) || value > 1 ? (object)"n/a" : value;
        }

        private static string GetCondition(ElementReportData element)
        {
            // Only null becomes "Unknown"; an empty string is written as it is.
            return element.ElementCondition ?? "Unknown";
        }

        /// <summary>
        /// The display text of the typology, as the typology dialog shows it; "Not defined" for
        /// Invalid.
        /// </summary>
        private static string GetTypologyText(DisassemblyTypology typology)
        {
            // Any typology missing from the mapping, not only Invalid, gets "Not defined".
            return ElementDisassemblyTypologyProvider.DisassemblyTypologyMapping.TryGetValue(typology, out string text) ? text : "Not defined";
        }

        private static object[] QuantityTotalsRow(string label, List<ElementReportData> elements)
        {
            // The row has eleven values under BuildElementsPerFunction's headers: the label under
            // Element ID, the count under Family, four blanks up to Material, then the area,
            // volume and tonnage sums, a blank under the carbon factor, which is not summed, and
            // the carbon sum.
            return new object[]
            {
                label, CountText(elements.Count), null, null, null, null,
                elements.Sum(x => x.Area), elements.Sum(x => x.Volume),
                elements.Sum(x => x.MaterialTonnage), null, elements.Sum(GetCarbon)
            };
        }

        private static object[] LevelTotalsRow(string label, List<ElementReportData> elements)
        {
            // The row has ten values matching BuildMaterialsPerLevel's headers: the label under
            // Level, the count under Material, five blanks, then the volume, tonnage and carbon
            // sums.
            return new object[]
            {
                label, CountText(elements.Count), null, null, null, null, null,
                elements.Sum(x => x.Volume), elements.Sum(x => x.MaterialTonnage), elements.Sum(GetCarbon)
            };
        }

        private static object[] CarbonTotalsRow(string label, List<ElementReportData> elements)
        {
            // The row has eleven values matching BuildCircularityImpact's headers: the label, the
            // count, four blanks up to Total RP, the tonnage and reused tonnage sums, a blank
            // under the carbon factor, then the carbon and reused carbon sums.
            return new object[]
            {
                label, CountText(elements.Count), null, null, null, null,
                elements.Sum(x => x.MaterialTonnage), elements.Sum(x => x.ReusedMaterialTonnage),
                null, elements.Sum(GetCarbon), elements.Sum(GetReusedCarbon)
            };
        }

        private static string CountText(int count)
        {
            // 0 gives "0 elements", 1 gives "1 element" and 5 gives "5 elements".
            return count == 1 ? "1 element" : count + " elements";
        }

        #endregion Helpers
    }
}
