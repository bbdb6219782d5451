/*
 * Builds a three-element model in the constructor, collects it through GetModelReportElements, and
 * checks each Excel, CSV, text and graph export against values worked out from that model. Each
 * test gets its own model and temp folder, and Dispose removes the folder with everything written
 * into it. Connections are stored on both ends of each pair and the assembly sequence as
 * previous/next ids, so the collectors see each link from either side. Collect must run after the
 * constructor's transaction. Tests that feed the connection report first convert the stored
 * integer codes to ConnectionSubType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using ClosedXML.Excel;
using RbmCommon;
using RbmCommon.Models;
using RbmCommon.UI.ViewModels;
using RbmDataExporter.Handlers;
using ReversibleBIMModule.Commands;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using Xunit;

namespace ReversibleBIMModule.Tests
{
    /// <summary>
    /// The export commands on a model of two load-bearing columns (family "Column": C1 concrete 2 m³ on
    /// Level 0, C2 steel 0.4 m³ on Level 1) and an enclosing asbestos wall (1 m³, Level 1), in
    /// sequence a, b, c, with a-b load-bearing (203) and b-c hazardous (251) connections.
    /// </summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// Fresh for each test, since xUnit constructs the class once per test.
        /// </summary>
        private readonly TestModel model = new TestModel();
        /// <summary>
        /// A unique folder name keeps parallel or repeated runs from reading each other's
        /// workbooks.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rbm-export-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so the objects-library test can reach the family document of C1 and C2.
        /// </summary>
        private readonly Family column;
        /// <summary>
        /// Kept so the cancellation test can change the wall type's material.
        /// </summary>
        private readonly ElementType wallType;
        private readonly FamilyInstance a, b, c;

        public ExportTests()
        {
            Directory.CreateDirectory(folder);
            // Elevation 10 puts this level above model.Level, which the reports show as Level 0; b
            // and c sit here and a on model.Level, so the level report has two groups.
            var level1 = new Level(model.Document, "Level 1", 10);
            column = new Family(model.Document, "Column");
            // C1 and C2 are two types of one family, so the type catalogue test gets one file per
            // type.
            a = Add(Type(new FamilySymbol(model.Document, column, BuiltInCategory.OST_StructuralColumns, "C1"), "Concrete", GlobalSettings.RbimLoadBearingParameterGuid), model.Level, "1", 2, 0.8);
            b = Add(Type(new FamilySymbol(model.Document, column, BuiltInCategory.OST_StructuralColumns, "C2"), "Steel", GlobalSettings.RbimLoadBearingParameterGuid), level1, "2", 0.4, 0.4);
            wallType = Type(new ElementType(model.Document, BuiltInCategory.OST_Walls, "Basic Wall", "Panel"), "Asbestos cement", GlobalSettings.RbimEnclosingParameterGuid);
            c = Add(wallType, level1, "3", 1, 0.6);
            var connections = new ElementExStorage();
            var sequence = new AssemblyExStorage();
            // Stored connections and sequence links are keyed by integer id.
            int ia = a.Id.IntegerValue, ib = b.Id.IntegerValue, ic = c.Id.IntegerValue;
            model.InTransaction(() =>
            {
                // Each connection is written on both of its elements with the same code: a-b as
                // 203 and b-c as 251.
                connections.CreateOrOverwriteExtensibleStorage(a, new Dictionary<int, int> { { ib, 203 } });
                connections.CreateOrOverwriteExtensibleStorage(b, new Dictionary<int, int> { { ia, 203 }, { ic, 251 } });
                connections.CreateOrOverwriteExtensibleStorage(c, new Dictionary<int, int> { { ib, 251 } });
                // Previous and next ids chain a, b, c, with -1 marking each end of the chain.
                sequence.CreateOrOverwriteExtensibleStorage(a, -1, ib, false, 0);
                sequence.CreateOrOverwriteExtensibleStorage(b, ia, ic, false, 0);
                return sequence.CreateOrOverwriteExtensibleStorage(c, ib, -1, false, 0);
            });
        }

        /// <summary>
        /// Deletes recursively, so the reports a test wrote go with the folder.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Material and function live on the type, so its instances share them; which function
        /// applies is chosen by the parameter's GUID, set to 1.
        /// </summary>
        private static ElementType Type(ElementType type, string material, Guid function)
        {
            type.AddParameter(GlobalSettings.RbimMaterialParameterGuid, "RBIM Material", StorageType.String, material);
            type.AddParameter(function, "RBIM Function", StorageType.Integer, 1);
            return type;
        }

        /// <summary>
        /// Creates an instance in the type's category and gives it the instance parameters the
        /// collectors read, so they find each one present.
        /// </summary>
        private FamilyInstance Add(ElementType type, Level level, string sequenceNumber, double cubicMetres, double totalRp)
        {
            var element = new FamilyInstance(model.Document, (BuiltInCategory)type.Category.Id.IntegerValue, type, level, null);
            // Revit stores volume in cubic feet: 2 m³ / 0.028316846592 ≈ 70.63 ft³, which the
            // reports turn back into 2.00.
            element.AddParameter(BuiltInParameter.HOST_VOLUME_COMPUTED, StorageType.Double, cubicMetres / 0.028316846592);
            element.AddParameter(GlobalSettings.RbimTotalRpParameterGuid, "RBIM Total RP", StorageType.Double, totalRp);
            element.AddParameter(GlobalSettings.RbimOnSiteReuseParameterGuid, "RBIM On-site Reuse", StorageType.Integer, 0);
            element.AddParameter(GlobalSettings.RbimDisassemblyTypologyParameterGuid, "RBIM Typology", StorageType.String, "Component based");
            // The sequence number becomes the first column of the CSV matrix.
            element.AddParameter(GlobalSettings.RbimAssemblySequenceParameterGuid, "RBIM Assembly Sequence", StorageType.String, sequenceNumber);
            // These five text parameters start empty, as on an element nobody has filled in yet.
            foreach (Guid guid in new[] { GlobalSettings.RbimCategoryParameterGuid, GlobalSettings.RbimElementConditionParameterGuid, GlobalSettings.RbimDisassemblyStepsParameterGuid, GlobalSettings.RbimSpacesParameterGuid, GlobalSettings.RbimProductParameterGuid })
            {
                element.AddParameter(guid, guid.ToString(), StorageType.String, "");
            }
            return element;
        }

        /// <summary>
        /// Collects every element ReusePotentialAnalyzerHelper reports, with a fresh progress
        /// object whose cancel is never requested.
        /// </summary>
        private ModelExport Collect()
        {
            var progress = new ProgressFormData();
            var data = model.Data;
            return CommonRevitAPIMethods.GetModelReportElements(data, new ElementExStorage(), new AssemblyExStorage(), ReusePotentialAnalyzerHelper.GetAllReusePotentialElementIds(data), ref progress);
        }

        /// <summary>The cells of the used range, as shown (numbers with two decimals).</summary>
        private List<string[]> Read(string fileName, int sheet = 1)
        {
            using (var workbook = new XLWorkbook(Path.Combine(folder, fileName)))
            {
                // Each row is read to its own cell count, so rows may differ in length, and
                // indices count from the first used column rather than column A.
                return workbook.Worksheet(sheet).RangeUsed().Rows().Select(r => Enumerable.Range(1, r.CellCount()).Select(i => r.Cell(i).GetFormattedString()).ToArray()).ToList();
            }
        }

        /// <summary>
        /// Throws if any row is shorter than index + 1.
        /// </summary>
        private static string[] Column(List<string[]> rows, int index)
        {
            return rows.Select(r => r[index]).ToArray();
        }

        /// <summary>ExportAllCommand's calls after its folder picker, in its order.</summary>
        private void ExportAll(ModelExport export)
        {
            // The templates folder comes from ApplicationCommand; the unformatted, connection,
            // reuse and hazardous reports are built on it.
            string templates = new ApplicationCommand().TemplatesPath;
            ExportExcelReport.ExportCircularityImpact(Path.Combine(folder, "Tonnage and CO2 reuse options.xlsx"), export);
            // Must come before the connections report, which reads ElementConnectionsAsEnum; the
            // integer codes are cast straight to ConnectionSubType.
            export.Elements.ForEach(x => x.ElementConnectionsAsEnum = x.ElementConnections.ToDictionary(k => k.Key, v => (ConnectionSubType)v.Value));
            ExportExcelReport.ExportConnectionsPerElement(templates, Path.Combine(folder, "Connections per element.xlsx"), export);
            ExportExcelReport.ExportElementsPerFunction(Path.Combine(folder, "Materials per element.xlsx"), export);
            ExportExcelReport.ExportElementsPerFunctionUnformatted(templates, Path.Combine(folder, "Materials per element unformatted.xlsx"), export);
            ExportExcelReport.ExportMaterialsPerLevel(Path.Combine(folder, "Materials per level.xlsx"), export);
            ExportExcelReport.ExportExcelFile(templates, Path.Combine(folder, "Reuse strategies.xlsx"), "ReuseStrategies", export);
            // Runs last because it removes elements from the shared export in place: only elements
            // with hazardous material or a connection code of 250 or more stay, so a (concrete,
            // code 203) drops out while b and c remain.
            export.Elements.RemoveAll(x => !x.HasHazardousMaterial && !x.ElementConnections.Values.Any(y => y >= 250));
            // An export with no hazardous elements left writes no hazardous list.
            if (export.Elements.Count != 0)
            {
                ExportExcelReport.ExportHazardousElementsPerFunction(templates, Path.Combine(folder, "Hazardous element list.xlsx"), export);
            }
        }

        [Fact]
        public void ExportAllWritesEachReportIntoTheChosenFolder()
        {
            ExportAll(Collect());

            // The ordinal sort gives a fixed order to compare; seven files means the hazardous
            // list was written too.
            Assert.Equal(new[] { "Connections per element.xlsx", "Hazardous element list.xlsx", "Materials per element unformatted.xlsx", "Materials per element.xlsx", "Materials per level.xlsx", "Reuse strategies.xlsx", "Tonnage and CO2 reuse options.xlsx" },
                         Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(x => x, StringComparer.Ordinal));
        }

        [Fact]
        public void MaterialsPerElementGroupsByFunctionWithTotals()
        {
            ExportExcelReport.ExportElementsPerFunction(Path.Combine(folder, "m.xlsx"), Collect());

            var rows = Read("m.xlsx");
            // Elements sit under their function heading, with a total row after each group and a
            // grand total at the end.
            Assert.Equal(new[] { "Element ID", "Load-bearing", $"{a.Id}", $"{b.Id}", "Total Load-bearing", "Enclosing", $"{c.Id}", "Total Enclosing", "Total" }, Column(rows, 0));
            // Row 2 is a: 2.00 m³ of concrete and 4.80 t, a density of 2.4 t/m³, with its Total RP
            // 0.80 last.
            Assert.Equal(new[] { "Column", "Level 0", "Concrete", "2.00", "4.80", "0.62", "0.80" }, new[] { 1, 4, 5, 7, 8, 10, 13 }.Select(i => rows[2][i]));
            // Load-bearing total: 2.00 + 0.40 = 2.40 m³ and 4.80 + 3.14 = 7.94 t, the 3.14 t being
            // b's 0.4 m³ of steel.
            Assert.Equal(new[] { "2 elements", "2.40", "7.94", "5.49" }, new[] { 1, 7, 8, 10 }.Select(i => rows[4][i]));
            // The grand total adds c's 1 m³ and 1.80 t: 3.40 m³ and 9.74 t, and 7.29 in the column
            // that read 5.49 for load-bearing.
            Assert.Equal(new[] { "3 elements", "3.40", "9.74", "7.29" }, new[] { 1, 7, 8, 10 }.Select(i => rows[8][i]));
        }

        [Fact]
        public void UnformattedReportIsOneRowPerElementUnderTheTemplateHeader()
        {
            ExportExcelReport.ExportElementsPerFunctionUnformatted(new ApplicationCommand().TemplatesPath, Path.Combine(folder, "u.xlsx"), Collect());

            var rows = Read("u.xlsx");
            // No group or total rows here: one line per element under a single header row.
            Assert.Equal(new[] { "Function", "Load-bearing", "Load-bearing", "Enclosing" }, Column(rows, 0));
            Assert.Equal(new[] { "Element ID", $"{a.Id}", $"{b.Id}", $"{c.Id}" }, Column(rows, 1));
            // Reused tonnage is tonnage times Total RP: 4.80 × 0.8 = 3.84 and 3.14 × 0.4 ≈ 1.26,
            // while the asbestos wall gets 0.00 although its RP is 0.6.
            Assert.Equal(new[] { "Reused material tonnage (t)", "3.84", "1.26", "0.00" }, Column(rows, 10));
        }

        [Fact]
        public void MaterialsPerLevelGroupsByLevelAndTotalsEachMaterial()
        {
            ExportExcelReport.ExportMaterialsPerLevel(Path.Combine(folder, "l.xlsx"), Collect());

            // Sheet 1 lists elements under their level, with a total row per level and a grand
            // total.
            Assert.Equal(new[] { "Level", "Level 0", "Level 0", "Total Level 0", "Level 1", "Level 1", "Level 1", "Total Level 1", "Total" }, Column(Read("l.xlsx"), 0));
            var totals = Read("l.xlsx", 2);
            // Sheet 2 totals each material per level; the blank material cells are the level and
            // grand total rows.
            Assert.Equal(new[] { "Material", "Concrete", "", "Asbestos cement", "Steel", "", "" }, Column(totals, 1));
            // Level 0 holds only a's 4.80 t, Level 1 adds 1.80 (asbestos) and 3.14 (steel) to
            // 4.94, and the grand total is 4.80 + 4.94 = 9.74.
            Assert.Equal(new[] { "Material tonnage (t)", "4.80", "4.80", "1.80", "3.14", "4.94", "9.74" }, Column(totals, 4));
        }

        [Fact]
        public void ConnectionsPerElementListsEachConnectionWithItsType()
        {
            var export = Collect();
            // Same conversion ExportAll makes before this report.
            export.Elements.ForEach(x => x.ElementConnectionsAsEnum = x.ElementConnections.ToDictionary(k => k.Key, v => (ConnectionSubType)v.Value));
            ExportExcelReport.ExportConnectionsPerElement(new ApplicationCommand().TemplatesPath, Path.Combine(folder, "c.xlsx"), export);

            // Skip(1) drops the header; there is one row per element and connection, so b, with
            // two links, has two rows.
            var rows = Read("c.xlsx").Skip(1).ToList();
            Assert.Equal(new[] { $"{a.Id}", $"{b.Id}", $"{b.Id}", $"{c.Id}" }, Column(rows, 0));
            Assert.Equal(new[] { $"{b.Id}", $"{a.Id}", $"{c.Id}", $"{b.Id}" }, Column(rows, 7));
            // Code 203 reads as load-bearing high risk and 251 as horizontal hazardous high risk.
            Assert.Equal(new[] { "Load-bearing, high risk", "Load-bearing, high risk", "Horizontal, high risk (hazardous)", "Horizontal, high risk (hazardous)" }, Column(rows, 8));
            // Only the 251 connections are marked hazardous.
            Assert.Equal(new[] { "No", "No", "Yes", "Yes" }, Column(rows, 9));
        }

        [Fact]
        public void HazardousListKeepsElementsWithHazardousMaterialOrConnection()
        {
            var export = Collect();
            // Same filter as ExportAll: a, concrete with only code 203, is removed.
            export.Elements.RemoveAll(x => !x.HasHazardousMaterial && !x.ElementConnections.Values.Any(v => v >= 250));
            ExportExcelReport.ExportHazardousElementsPerFunction(new ApplicationCommand().TemplatesPath, Path.Combine(folder, "h.xlsx"), export);

            var rows = Read("h.xlsx");
            Assert.Equal(new[] { "Element ID", $"{b.Id}", $"{c.Id}" }, Column(rows, 1));
            // b is listed only for its connection, and c for both its asbestos material and its
            // connection.
            Assert.Equal(new[] { "Hazard", "Connection", "Asbestos, Connection" }, Column(rows, 7));
            // The connection cell names the partner element followed by its connection type.
            Assert.Equal($"{c.Id} (Horizontal, high risk (hazardous))", rows[1][8]);
        }

        [Fact]
        public void ReuseStrategiesFollowHazardAndTotalRp()
        {
            ExportExcelReport.ExportExcelFile(new ApplicationCommand().TemplatesPath, Path.Combine(folder, "r.xlsx"), "ReuseStrategies", Collect());

            var rows = Read("r.xlsx");
            Assert.Equal(new[] { "Function", "Load-bearing", "Load-bearing", "Enclosing" }, Column(rows, 2));
            // a (RP 0.8) is for reuse and b (RP 0.4) for recycling, while the asbestos wall goes
            // to hazardous waste treatment though its RP is 0.6.
            Assert.Equal(new[] { "Reuse strategy", "Reuse", "Recycle", "Hazardous waste treatment" }, Column(rows, 13));
        }

        [Fact]
        public void CircularityImpactTotalsTonnageAndCarbonWithReusedShares()
        {
            ExportExcelReport.ExportCircularityImpact(Path.Combine(folder, "i.xlsx"), Collect());

            // Single fails unless exactly one row is headed Total.
            var total = Read("i.xlsx").Single(r => r[0] == "Total");
            // Tonnage 9.74 with 5.10 reused (3.84 + 1.26 from a and b), and 7.29 carbon with 2.45
            // reused.
            Assert.Equal(new[] { "3 elements", "9.74", "5.10", "7.29", "2.45" }, new[] { 1, 6, 7, 9, 10 }.Select(i => total[i]));
        }

        [Fact]
        public void RpIndicatorsAreWrittenPerElementInSequence()
        {
            // Set by hand, with the placeholders R2 = 1000 and R4 = NaN that the report shows as n/a.
            var elements = ReusePotentialAnalyzerHelper.GetAllReusePotentialElements(model.Data);
            // Every element gets the same values; the indicator calculation itself is not run.
            foreach (var indicator in elements.Values.Select(x => x.ReusePotentialIndicator))
            {
                (indicator.R1, indicator.R2, indicator.R4, indicator.R8) = (0.5, 1000, double.NaN, 0.9);
            }
            // Takes the element values directly, not a collected export.
            ExportExcelReport.ExportReusePotentialIndicators(Path.Combine(folder, "p.xlsx"), elements.Values);

            var rows = Read("p.xlsx");
            Assert.Equal(new[] { "Element ID", $"{a.Id}", $"{b.Id}", $"{c.Id}" }, Column(rows, 0));
            // 0.50 and 0.90 appear as set and both placeholders as n/a; family and type combine as
            // "Column: C1".
            Assert.Equal(new[] { "Column: C1", "Load-bearing", "0.50", "n/a", "n/a", "0.90", "0.70" }, new[] { 2, 3, 4, 5, 7, 11, 12 }.Select(i => rows[1][i]));
        }

        [Fact]
        public void IntermediaryMatrixCsvHasARowAndAColumnPerElement()
        {
            string file = Path.Combine(folder, "m.csv");
            // Built from the reuse-potential elements, not the report collection.
            SpecialCSVSerializerHelper.SerializeToIntermediaryMatrix(file, ReusePotentialAnalyzerHelper.GetAllReusePotentialElements(model.Data));

            // One row and one column per element in sequence order, with '*' on the diagonal, 203
            // as Class_3, 251 as Class_1_Hazardous and an empty cell for the unconnected a-c pair.
            Assert.Equal(new[] { $"Sequence no.,ID,{a.Id},{b.Id},{c.Id}", $"1,{a.Id},*,Class_3,", $"2,{b.Id},Class_3,*,Class_1_Hazardous", $"3,{c.Id},,Class_1_Hazardous,*" }, File.ReadAllLines(file));
        }

        [Fact]
        public void ObjectsLibraryWritesATypeCatalogueForEachTypeOfTheFamily()
        {
            // The catalogue reads the family document's types and parameters, so they are created
            // here on the family of a and b.
            var manager = column.FamilyDocument.FamilyManager;
            var length = new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
            // Showing lengths in millimetres makes the catalogue header carry the millimetre unit
            // for Width.
            column.FamilyDocument.GetUnits().SetFormatOptions(length, new FormatOptions(UnitTypeId.Millimeters));
            var volume = manager.AddParameter("RBIM Volume", StorageType.Double, new ForgeTypeId("autodesk.spec:number-2.0.0"));
            var width = manager.AddParameter("Width", StorageType.Double, length, UnitTypeId.Millimeters);
            // A text parameter has no unit, and C2 has no text.
            var note = manager.AddParameter("Note", StorageType.String, new ForgeTypeId("autodesk.spec:spec.string-2.0.0"));
            // NewType makes the new type current, so the Set calls that follow apply to it.
            foreach (string name in new[] { "C1", "C2" })
            {
                manager.NewType(name);
                // The type value 0.0 is not what the catalogue shows; its rows carry each
                // element's volume in m³, 2 and 0.4.
                manager.Set(volume, 0.0);
                // Widths are in internal feet: 1.0 and 2.0 ft become 304.8 and 609.6 mm in the
                // catalogue.
                manager.Set(width, name == "C1" ? 1.0 : 2.0);
                if (name == "C1")
                    manager.Set(note, "Cast");
            }

            // RbimObjectsLibraryCommand's steps after its folder picker, for the selected family.
            var data = model.Data;
            // Groups the collected elements by family name and then by type.
            var grouped = TypeCatalogHelper.GroupAndFilterElements(data, Collect());
            Family family = TypeCatalogHelper.GetFamilySymbol(data, grouped["Column"].First().Value.First().TypeId).Family;
            var parameters = TypeCatalogHelper.GetTypeCatalogParametersPerFamilyType(data, TypeCatalogHelper.GetFamilyDocument(data, family), family);
            // One header, from the first type's parameters, serves both files, so both types must
            // share their parameter names.
            string header = TypeCatalogHelper.GetHeader(parameters.First().Value);
            foreach (var type in grouped["Column"])
            {
                var content = new StringBuilder(header);
                foreach (var element in type.Value)
                {
                    // Each row is the element id, then one comma-prefixed value per parameter,
                    // ending in a newline.
                    content.Append(element.ElementId).Append(string.Concat(parameters[type.Key].Values.Select(p => "," + TypeCatalogHelper.GetValue(parameters, element, p)))).Append("\n");
                }
                // Files are named after family and type, as read back below.
                TypeCatalogHelper.CreateTypeCatalogForFamily(content.ToString(), family.Name + " " + type.Key, folder);
            }

            Assert.Equal(new[] { "Column" }, grouped.Keys);
            // Read as UTF-16; the header starts with a comma for the id column and pairs each name
            // with its type and unit, and C2's missing note leaves a trailing comma.
            Assert.Equal($",RBIM Volume##OTHER##,Width##LENGTH##MILLIMETERS,Note##OTHER##\n{a.Id},2,304.8,Cast\n", File.ReadAllText(Path.Combine(folder, "Column C1.txt"), Encoding.Unicode));
            Assert.Equal($",RBIM Volume##OTHER##,Width##LENGTH##MILLIMETERS,Note##OTHER##\n{b.Id},0.4,609.6,\n", File.ReadAllText(Path.Combine(folder, "Column C2.txt"), Encoding.Unicode));
        }

        [Fact]
        public void RelationalGraphDrawsEachConnectionOnceColouredByType()
        {
            var data = model.Data;
            int ia = a.Id.IntegerValue, ib = b.Id.IntegerValue, ic = c.Id.IntegerValue;
            // false draws the connections of the whole model.
            var graph = ConnectionGraphLayout.Compute(CommonRevitAPIMethods.GetConnectionsForExport(data), false);
            Assert.Equal(new[] { ia, ib, ic }, graph.Nodes.Select(x => x.ElementId));
            // The two stored halves of each pair give one edge, and only the 251 edge is flagged
            // hazardous and gets its own colour.
            Assert.Equal(new[] { (ia, ib, "#990033", false), (ib, ic, "#C00000", true) }, graph.Edges.Select(x => (x.FromElementId, x.ToElementId, x.Color, x.IsHazardous)));

            // A selection shows its elements' connections one level deep, with the levels.
            var deep = CommonRevitAPIMethods.GetOneLevelDeepConnectionsForExport(data, new List<ElementId> { c.Id });
            // c, the selection, draws its connections; b is pulled in one level deep but does not
            // draw its own, so a stays out.
            Assert.Equal(new[] { (ic, true), (ib, false) }, deep.Select(x => (x.BasicInfo.ElementId, x.DrawElementConnections)));
            var selected = ConnectionGraphLayout.Compute(deep, true);
            Assert.Equal((ic, ib), (selected.Edges.Single().FromElementId, selected.Edges.Single().ToElementId));
            // The label stacks the id, "family: type" and the level on separate lines.
            Assert.Equal($"{ic}\nBasic Wall: Panel\nLevel 1", selected.Nodes[0].Label);
        }

        [Fact]
        public void CancelledCollectionHasNoElementsAndAnUnknownMaterialLeavesItsTypeWithout()
        {
            // A cancel requested before collection starts makes it return an export whose Elements
            // is null.
            var progress = new ProgressFormData { CancelRequested = true };
            var data = model.Data;
            Assert.Null(CommonRevitAPIMethods.GetModelReportElements(data, new ElementExStorage(), new AssemblyExStorage(), ReusePotentialAnalyzerHelper.GetAllReusePotentialElementIds(data), ref progress).Elements);

            // The exports stop (warning, selection, cancel) on a type whose material is null here.
            model.InTransaction(() => wallType.get_Parameter(GlobalSettings.RbimMaterialParameterGuid).Set("Unobtainium"));
            // The lookup is keyed by type id, and the function is still found when the material is
            // not.
            Assert.Null(CommonRevitAPIMethods.GetFunctionAndMaterialLookup(data, out var functions)[wallType.Id.IntegerValue]);
            Assert.Equal("Enclosing", functions[wallType.Id.IntegerValue]);
        }

        [Fact]
        public void CollectionWithoutAProgressWindowTakesEveryElement()
        {
            var data = model.Data;
            var ids = ReusePotentialAnalyzerHelper.GetAllReusePotentialElementIds(data);
            // Passing null by ref runs the collection with no progress object, and all three
            // elements are kept.
            ProgressFormData none = null;
            Assert.Equal(3, CommonRevitAPIMethods.GetModelReportElements(data, new ElementExStorage(), new AssemblyExStorage(), ids, ref none).Elements.Count);
            // Reset because the previous call takes it by ref and may have replaced it.
            none = null;
            Assert.Equal(3, CommonRevitAPIMethods.GetExportElements(data, new ElementExStorage(), new AssemblyExStorage(), ids, ref none).ExportElements.Count);
        }
    }
}
