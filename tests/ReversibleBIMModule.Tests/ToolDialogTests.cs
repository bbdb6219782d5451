/*
 * Builds three steel-wall boxes a, b and c on one RBIM type with the load-bearing flag set. On
 * these, it checks the value each dialog view model yields and that the matching helper writes
 * that value into the RBIM parameters. Other tests load the dialogs' XAML from the source folder
 * to check combo-box choices and grid settings. The rest score transformation-capacity inputs,
 * build the intermediary connection matrix, and build the connection and sequence reports from
 * stored connection maps and links. The fields are set per instance, so each test starts from a
 * freshly bound model.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using RbmCommon;
using RbmCommon.Models;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Models;
using ReversibleBIMModule.UI.ViewModels;
using ReversibleBIMModule.UI.ViewModels.TransformationCapacity;
using ReversibleBIMModule.UI.ViewModels.ViewModelsUC;
using Xunit;

namespace ReversibleBIMModule.Tests
{
    /// <summary>
    /// The tool, report and transformation-capacity dialogs: the value each view model hands to
    /// the helper its command calls, on steel walls a, b, c.
    /// </summary>
    public class ToolDialogTests
    {
        /// <summary>
        /// Binding runs at field initialisation, before the constructor adds the type and the
        /// boxes; the year built is left at its default of 2000.
        /// </summary>
        private readonly TestModel model = new TestModel().BindRbimParameters();
        private readonly ElementType type;
        private readonly FamilyInstance a, b, c;

        public ToolDialogTests()
        {
            // Material Steel with only the load-bearing flag at 1; every other type flag is 0.
            type = model.AddRbimType("Wall", "Steel", GlobalSettings.RbimLoadBearingParameterGuid);
            // Adjacent one-foot cubes at x 0, 1 and 2 on the same type, with the instance
            // parameters present but unset.
            a = model.AddRbimBox(0, type);
            b = model.AddRbimBox(1, type);
            c = model.AddRbimBox(2, type);
        }

        /// <summary>
        /// Reads one parameter as a string from each element, in the order given.
        /// </summary>
        private static string[] Values(Guid guid, params Element[] elements)
        {
            return elements.Select(x => x.get_Parameter(guid).AsString()).ToArray();
        }

        [Fact]
        public void ConditionProductAndTypologyDialogsWriteTheEntryAtTheChosenIndex()
        {
            var data = model.Data;
            var elements = new List<Element> { a, b };

            // Index 2 of the condition list gives "Poor".
            var condition = new ElementConditionDialogViewModel { SelectedConditionIndex = 2 };
            ElementConditionHelper.UpdateElementCondition(data, condition.SelectedCondition, elements);
            Assert.Equal(new[] { "Poor", "Poor" }, Values(GlobalSettings.RbimElementConditionParameterGuid, a, b));

            // Index 1 of the product type list gives "Prefabricated product".
            var product = new ElementProductTypeDialogViewModel { SelectedProductTypeIndex = 1 };
            ElementProductTypeHelper.UpdateElementProductType(data, product.SelectedProductType, elements);
            Assert.Equal(new[] { "Prefabricated product", "Prefabricated product" }, Values(GlobalSettings.RbimProductParameterGuid, a, b));

            // With "apply to elements with an empty value", a set typology is kept.
            Guid typology = GlobalSettings.RbimDisassemblyTypologyParameterGuid;
            model.InTransaction(() => a.get_Parameter(typology).Set("Standard selective"));
            // Index 1 gives "Component based"; only b, whose typology is still empty, receives it.
            var typologyVm = new ElementDisassemblyTypologyDialogViewModel { SelectedTypologyIndex = 1, ApplyToElementsWithEmptyValue = true };
            Assert.True(ElementDisassemblyTypologyHelper.UpdateDisassemblyTypology(data, typologyVm.SelectedTypology, typologyVm.ApplyToElementsWithEmptyValue, elements));
            Assert.Equal(new[] { "Standard selective", "Component based" }, Values(typology, a, b));

            // An element without the parameter is selected, a warning shown (a WPF window, which
            // Mono cannot load) and nothing written.
            var bare = model.AddBox(5, 0, 0, 6, 1, 1);
            // Both helpers get a list that mixes a with the bare box, and the same failure path is
            // checked for each.
            foreach (Func<bool> update in new Func<bool>[]
            {
                () => ElementConditionHelper.UpdateElementCondition(data, "Good", new List<Element> { a, bare }),
                () => ElementDisassemblyTypologyHelper.UpdateDisassemblyTypology(data, "Component based", false, new List<Element> { a, bare }),
            })
            {
                // The selection is cleared first, so the assertion below shows that the helper
                // itself selected the bare box.
                model.UiDocument.Selection.SetElementIds(new List<ElementId>());
                // Record.Exception captures the failure so the selection and the values can still
                // be checked.
                Exception e = Record.Exception(() => update());
                // Either load failure is accepted; on any other exception, its text becomes the
                // failure message.
                Assert.True(e is TypeLoadException || e is FileNotFoundException, e?.ToString());
                Assert.Equal(new[] { bare.Id }, model.UiDocument.Selection.GetElementIds());
            }
            // a keeps "Poor" and "Standard selective", so neither "Good" nor "Component based"
            // reached it.
            Assert.Equal(new[] { "Poor", "Standard selective" }, new[] { Values(GlobalSettings.RbimElementConditionParameterGuid, a)[0], Values(typology, a)[0] });
        }

        [Fact]
        public void MaterialDialogMarksOnlyNonHazardousMaterialsAndTheNameGoesOnTheTypes()
        {
            // The public constructor builds a WPF collection view; the private one makes the rest.
            var vm = (MaterialDialogViewModel)Activator.CreateInstance(typeof(MaterialDialogViewModel), true);
            // Lead and Glass are picked by name from the materials without additional hazards.
            var materials = MaterialProvider.GetMaterialsWithoutAdditionalHazards();
            // Both flags are set and then Lead is chosen; choosing Lead clears both.
            vm.UseMaterialWithHazardousCoating = vm.MarkMaterialAsHazardous = true;
            vm.SelectedMaterial = materials.Single(x => x.Name == "Lead");
            Assert.False(vm.UseMaterialWithHazardousCoating || vm.MarkMaterialAsHazardous);

            vm.MarkMaterialAsHazardous = true;
            vm.SelectedMaterial = materials.Single(x => x.Name == "Glass");
            // Glass keeps the mark flag set before it was chosen, and GetMaterialName appends the
            // mark, giving "Glass (HM)".
            string name = vm.SelectedMaterial.GetMaterialName(vm.UseMaterialWithHazardousCoating, vm.MarkMaterialAsHazardous);
            var data = model.Data;
            // A type without the material parameter (the plain box's) is passed over.
            MaterialTypeHelper.SetMaterials(data, name, MaterialTypeHelper.GetUniqueTypes(data, new List<Element> { model.AddBox(5, 0, 0, 6, 1, 1), a, b }));
            // The name lands on the type, not on the instances.
            Assert.Equal(new[] { "Glass (HM)" }, Values(GlobalSettings.RbimMaterialParameterGuid, type));
            // The material read back from the type by id reports as hazardous.
            Assert.True(CommonRevitAPIMethods.GetElementMaterial(data, type.Id).IsHazardousMaterial);
        }

        [Fact]
        public void FilterDialogParameterSelectsTheElementsWhereItIsEmpty()
        {
            // Only a gets a condition, so b is the element left empty.
            model.InTransaction(() => a.get_Parameter(GlobalSettings.RbimElementConditionParameterGuid).Set("Good"));
            var vm = new FilterElementsDialogViewModel();
            // The dialog opens on the category parameter.
            Assert.Equal(GlobalSettings.RbimCategoryParameterGuid, vm.SelectedParameter.Item2);

            // Each entry pairs a display name with its GUID, and the choice here is made by name.
            vm.SelectedParameter = vm.Parameters.Single(x => x.Item1 == "RBIM Element Condition");
            // An empty value asks for the elements whose chosen parameter is empty, so only b
            // comes back.
            var ids = FilterElementsByRbimParameterHelper.FilterElements(model.Data, new List<ElementId> { a.Id, b.Id }, vm.SelectedParameter.Item2, string.Empty);
            Assert.Equal(new[] { b.Id }, ids);
        }

        [Fact]
        public void ColorCodingRadioParameterPicksTheStrategyItsLabelNames()
        {
            var vm = new ColorCodingOptionsViewModel();
            // The options open on the connection-count strategy.
            Assert.Equal(ColorCodingStrategy.NumberOfConnections, vm.SelectedStrategy);
            // The radio buttons pass "0" to "4" in this order of labels.
            var expected = new[] { ColorCodingStrategy.NumberOfConnections, ColorCodingStrategy.DisassemblyStep, ColorCodingStrategy.ReusePotential, ColorCodingStrategy.AssemblySequence, ColorCodingStrategy.HazardType };
            // Each radio index is passed as a string, and the strategy is read after each. Select
            // runs lazily, so ToArray makes the calls happen in order before the comparison.
            Assert.Equal(expected, expected.Select((x, i) =>
            {
                vm.SelectedColorCodingCommand.Execute(i.ToString());
                return vm.SelectedStrategy;
            }).ToArray());
        }

        [Fact]
        public void TransformationCapacityResultsFollowTheInputsForOfficeHousingAndEducation()
        {
            // Each ResultsRn array holds three scores, one per building function named in the
            // test.
            var dimension = new DimensionTabViewModel
            {
                TypeOfStructureR1 = "load-bearing-façade structure",
                StructuralSpanMillimetersR1 = 10000,
                BuildingTypologyR2 = "typology 4.1",
                BuildingDepthR2 = 20,
                AtriumDepthR2 = 2,
                DistanceToCommunicationCoreR6 = 20,
                RutesInsSeparateFireComparmentR6 = "no",
                TypeOfFloorStructureR13 = "beam structure",
                FloorToFloorHeightR13 = 3400
            };
            Assert.Equal(new[] { 0.7, 0.9, 0.5 }, dimension.ResultsR1);
            Assert.Equal(new[] { 0.7, 0.9, 0.5 }, dimension.ResultsR2);
            Assert.Equal(new[] { 0.1, 0.1, 0.1 }, dimension.ResultsR6);
            Assert.Equal(new[] { 0.3, 0.9, 0.3 }, dimension.ResultsR13);
            // Changing only the fire-compartment answer lifts every R6 score from 0.1 to 0.9 at
            // the same distance of 20.
            dimension.RutesInsSeparateFireComparmentR6 = "yes";
            Assert.Equal(new[] { 0.9, 0.9, 0.9 }, dimension.ResultsR6);

            var position = new PositionTabViewModel { CommunicationCorePositionR7 = "central", ServiceCorePositionR8 = "central and off-centre (if multiple cores)" };
            Assert.Equal(new[] { 0.4, 0.6, 0.4 }, position.ResultsR7);
            Assert.Equal(new[] { 0.1, 0.3, 0.1 }, position.ResultsR8);
        }

        [Fact]
        public void EveryTransformationCapacityChoiceInTheWindowIsATextTheRulesScore()
        {
            // The path is resolved from the folder this source file was compiled from, so the test
            // needs the source tree and not only the built output.
            var xaml = XDocument.Load(Path.Combine(SourceFolder(), "../../src/UI/Dialogs/TransformationCapacityDialog.xaml"));
            var combos = xaml.Descendants().Where(x => x.Name.LocalName == "ComboBox").ToList();
            // Adding or removing a combo box in the window changes this count.
            Assert.Equal(6, combos.Count);
            foreach (var combo in combos)
            {
                // The word after "Binding" in the SelectedItem attribute names the view-model
                // property that the combo box sets.
                string input = Regex.Match((string)combo.Attribute("SelectedItem"), @"Binding (\w+)").Groups[1].Value;
                // Each child element's text is one choice the combo box offers.
                foreach (string choice in combo.Elements().Select(x => x.Value))
                {
                    // At zero spans, depths, distances and heights every recognised text scores.
                    object vm = input.EndsWith("R7") || input.EndsWith("R8") ? new PositionTabViewModel() : (object)new DimensionTabViewModel();
                    // A new view model per choice keeps earlier choices out of the scores, and the
                    // numeric inputs stay at zero.
                    vm.GetType().GetProperty(input).SetValue(vm, choice);
                    // The results property shares the input's R suffix: an input ending in R13 is
                    // read from ResultsR13.
                    var results = (double[])vm.GetType().GetProperty("Results" + Regex.Match(input, "R[0-9]+$").Value).GetValue(vm);
                    // Only the first three scores are checked; a choice with any score at or below
                    // zero fails, named in the message.
                    Assert.True(results.Take(3).All(x => x > 0), choice);
                }
            }
        }

        [Fact]
        public void GridsWhoseIndexTheViewModelsReadKeepTheirOrderAndOpenWithNoRowSelected()
        {
            // The sequence commands read SelectedIndex as a position in ElementsInSequence; a sorted grid would shift it.
            var sequenceGrid = XDocument.Load(Path.Combine(SourceFolder(), "../../src/UI/Dialogs/AssemblySequenceDialog.xaml"))
                .Descendants().Single(x => (string)x.Attribute(XName.Get("Name", "http://schemas.microsoft.com/winfx/2006/xaml")) == "sequenceElementsDataGrid");
            // The attribute must read exactly "False"; a missing attribute reads as null and also
            // fails.
            Assert.Equal("False", (string)sequenceGrid.Attribute("CanUserSortColumns"));
            // The view model's index starts at 0; only the grid may set it, or the first row opens selected.
            var connectionGrid = XDocument.Load(Path.Combine(SourceFolder(), "../../src/UI/Dialogs/ViewRBModuleDataDialog.xaml"))
                .Descendants().Single(x => x.Name.LocalName == "DataGrid");
            // Contains checks only the binding text. OneWayToSource lets the grid push its index
            // to the view model but never pulls the view model's 0 into the grid.
            Assert.Contains("Mode=OneWayToSource", (string)connectionGrid.Attribute("SelectedIndex"));
        }

        /// <summary>
        /// CallerFilePath is filled in at compile time, so the folder is where this source file sat
        /// when it was built.
        /// </summary>
        private static string SourceFolder([CallerFilePath] string path = "")
        {
            return Path.GetDirectoryName(path);
        }

        [Fact]
        public void IntermediaryMatrixHasARowPerElementWithSubtypeNamesAndAStarOnTheDiagonal()
        {
            var vm = new ReportIntermediaryConnectionsUControlViewModel();
            // Element 9 connects to both 7 and 8, and each pair is stored on both sides with the
            // same type.
            vm.GenerateTable(new Dictionary<int, ReusePotentialElement>
            {
                [7] = new ReusePotentialElement { ElementId = 7, SequenceNumber = 1, ElementConnections = new Dictionary<int, int> { [9] = 203 } },
                [9] = new ReusePotentialElement { ElementId = 9, SequenceNumber = 2, ElementConnections = new Dictionary<int, int> { [7] = 203, [8] = 251 } },
                [8] = new ReusePotentialElement { ElementId = 8, SequenceNumber = 3, ElementConnections = new Dictionary<int, int> { [9] = 251 } }
            });
            DataTable table = vm.IntermediaryConnectionsTable;
            // After the sequence number and ID, the columns follow the order in which the elements
            // were added (7, 9, 8), not a sorted order.
            Assert.Equal(new[] { "Sequence no", "ID", "7", "9", "8" }, table.Columns.Cast<DataColumn>().Select(x => x.ColumnName));
            // A pair's connection type appears as its subtype name, an element's own column holds
            // "*", and a pair with no connection holds DBNull.
            Assert.Equal(new object[] { 1, 7, "*", "Class_3", DBNull.Value }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { 2, 9, "Class_3", "*", "Class_1_Hazardous" }, table.Rows[1].ItemArray);
            Assert.Equal(new object[] { 3, 8, DBNull.Value, "Class_1_Hazardous", "*" }, table.Rows[2].ItemArray);
        }

        [Fact]
        public void ConnectionReportsListEarlierOrLaterNeighboursAndTheSequenceListARowPerElement()
        {
            int ia = a.Id.IntegerValue, ib = b.Id.IntegerValue, ic = c.Id.IntegerValue;
            var connections = new ElementExStorage();
            var sequence = new AssemblyExStorage();
            model.InTransaction(() =>
            {
                foreach (var (element, number) in new[] { (a, "1"), (b, "2"), (c, "3") })
                {
                    // Sequence numbers 1, 2 and 3 are stored as strings on the parameter.
                    element.get_Parameter(GlobalSettings.RbimAssemblySequenceParameterGuid).Set(number);
                }
                // a–b share type 203 and b–c share type 205, each stored on both sides.
                connections.CreateOrOverwriteExtensibleStorage(a, new Dictionary<int, int> { { ib, 203 } });
                connections.CreateOrOverwriteExtensibleStorage(b, new Dictionary<int, int> { { ia, 203 }, { ic, 205 } });
                connections.CreateOrOverwriteExtensibleStorage(c, new Dictionary<int, int> { { ib, 205 } });
                // The links run a → b → c with -1 at both ends and no groups.
                sequence.CreateOrOverwriteExtensibleStorage(a, -1, ib, false, 0);
                sequence.CreateOrOverwriteExtensibleStorage(b, ia, ic, false, 0);
                // The last write's result is returned only because InTransaction needs a value.
                return sequence.CreateOrOverwriteExtensibleStorage(c, ib, -1, false, 0);
            });
            var data = model.Data;

            var to = ReusePotentialAnalyzerHelper.GetPreviousElementsConnections(data);
            // Each element maps to its connections with earlier elements in the sequence: a has
            // none, b has a, and c has b with type 205.
            Assert.Equal(new[] { 0, 1, 1 }, new[] { ia, ib, ic }.Select(x => to[x].ElementConnections.Count));
            Assert.Equal(new Dictionary<int, int> { { ib, 205 } }, to[ic].ElementConnections);
            var from = ReusePotentialAnalyzerHelper.GetFollowingElementsConnections(data);
            // The following connections mirror this: a has b, b has c, and c has none.
            Assert.Equal(new[] { 1, 1, 0 }, new[] { ia, ib, ic }.Select(x => from[x].ElementConnections.Count));
            Assert.Equal(new Dictionary<int, int> { { ib, 203 } }, from[ia].ElementConnections);

            // As AssemblyElementsReportCommand builds the rows of the sequence list.
            var rows = sequence.GetElementsWithSchema(data).Select(x => CommonRevitAPIMethods.GetElementReportData(data, connections, x));
            // Rows come in the order the schema query gives, so they are sorted by number before
            // comparing. b counts both of its connections, and all three read the type's material,
            // Steel.
            Assert.Equal(new[] { (ia, "1", 1, "Steel"), (ib, "2", 2, "Steel"), (ic, "3", 1, "Steel") }, rows.Select(x => (x.ElementId, x.AssemblySequenceNumber, x.NumberOfConnections, x.MaterialName)).OrderBy(x => x.Item2));
        }
    }
}
