/*
 * Runs the RBIM commands and helpers on a three-box model whose build year is fixed relative to
 * the current year, so age-based indicators give the same result in any year. Sequence() writes
 * the connections, sequence numbers, typology and previous/next chain in one transaction, and
 * commands read them back through model.Data; tests that skip it work on unsequenced elements.
 * Commands go through Run, which tolerates the failure to open their closing message once the
 * model work is done. Colour reads the overrides a colouring leaves on a new active view, and V1
 * builds old-schema entities for the upgrade test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using RbmCommon;
using RbmCommon.Models;
using RbmCommon.UI.ViewModels;
using ReversibleBIMModule.Commands;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.Exceptions;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.UI.ViewModels.TransformationCapacity;
using Xunit;

namespace ReversibleBIMModule.Tests
{
    /// <summary>
    /// The RBIM tools on two load-bearing steel boxes a, b and a partitioning gypsum board c, built
    /// 20 years ago; Sequence() puts them in sequence a, b, c with connections a-b 203 and b-c 205.
    /// </summary>
    public class RbimToolsTests
    {
        /// <summary>
        /// Built 20 years before now, so the age the indicators see is the same in any year.
        /// </summary>
        private readonly TestModel model = new TestModel().BindRbimParameters(DateTime.Now.Year - 20);
        private readonly FamilyInstance a, b, c;

        public RbimToolsTests()
        {
            var steel = model.AddRbimType("Steel", "Steel", GlobalSettings.RbimLoadBearingParameterGuid);
            a = model.AddRbimBox(0, steel);
            b = model.AddRbimBox(1, steel);
            // c's type differs from the single steel type that a and b share.
            c = model.AddRbimBox(2, model.AddRbimType("Board", "Gypsum board", GlobalSettings.RbimPartitioningParameterGuid));
        }

        private static int Id(Element element) => element.Id.IntegerValue;

        /// <summary>
        /// bc sets the b-c code on both ends, so tests can try hazardous, unspecified or existing
        /// links; typology is written to all three elements.
        /// </summary>
        private void Sequence(int bc = 205, string typology = "Component based")
        {
            var connections = new ElementExStorage();
            var sequence = new AssemblyExStorage();
            var order = new[] { a, b, c };
            model.InTransaction(() =>
            {
                connections.CreateOrOverwriteExtensibleStorage(a, new Dictionary<int, int> { { Id(b), 203 } });
                connections.CreateOrOverwriteExtensibleStorage(b, new Dictionary<int, int> { { Id(a), 203 }, { Id(c), bc } });
                connections.CreateOrOverwriteExtensibleStorage(c, new Dictionary<int, int> { { Id(b), bc } });
                for (int i = 0; i < 3; i++)
                {
                    // Sequence numbers 1, 2, 3 follow the array order.
                    order[i].get_Parameter(GlobalSettings.RbimAssemblySequenceParameterGuid).Set((i + 1).ToString());
                    order[i].get_Parameter(GlobalSettings.RbimDisassemblyTypologyParameterGuid).Set(typology);
                    // Each element links to its neighbours, with -1 before a and after c.
                    sequence.CreateOrOverwriteExtensibleStorage(order[i], i == 0 ? -1 : Id(order[i - 1]), i == 2 ? -1 : Id(order[i + 1]), false, 0);
                }
                return 0;
            });
        }

        /// <summary>
        /// Runs a command's HandleCommand. Its closing message is a WPF window, which Mono cannot
        /// load; the model is committed before it.
        /// </summary>
        private void Run(ExternalCommandBase command)
        {
            Exception e = Record.Exception(() => command.HandleCommand(model.Data, null));
            // Any other exception fails the test and shows its text.
            Assert.True(e == null || e is TypeLoadException || e is FileNotFoundException, e?.ToString());
        }

        /// <summary>
        /// Reads one parameter from a, b and c, in that order.
        /// </summary>
        private object[] Values(Guid guid, Func<Parameter, object> read) => new[] { a, b, c }.Select(x => read(x.get_Parameter(guid))).ToArray();

        [Fact]
        public void TotalRpCommandWritesTheRoundedMeanOfTheIndicatorsToEachElement()
        {
            Sequence();
            // c's total: (0.9 + 0.9 + 0.1 + 0.6 + 0.6 + 0.4 + 0.9 + 0.9) / 8 = 5.3 / 8 ≈ 0.66,
            // rounded to 0.7.
            Run(new CalculateTotalReusePotentialCommand());
            // c: R1 0.9, R2 0.9 (rule 2), R3 0.1, R4 0.6, R5 0.6, R6 0.4 (10 years left), R7 0.9, R8 0.9.
            Assert.Equal(new object[] { 0.8, 0.7, 0.7 }, Values(GlobalSettings.RbimTotalRpParameterGuid, x => x.AsDouble()));
        }

        [Fact]
        public void TotalRpStopsAtAMissingTypologyOrAnUnscoredConnectionAndScoresAnUndefinedOneAsNeutral()
        {
            Sequence(typology: "");
            // An empty typology stops the command with InvalidParameterValueException before any
            // total is stored.
            Assert.IsType<InvalidParameterValueException>(Record.Exception(() => new CalculateTotalReusePotentialCommand().HandleCommand(model.Data, null)));
            // The offending element, a, first in the sequence, is left selected.
            Assert.Equal(new[] { a.Id }, model.UiDocument.Selection.GetElementIds());
            // All totals stay at 0.0.
            Assert.Equal(new object[] { 0.0, 0.0, 0.0 }, Values(GlobalSettings.RbimTotalRpParameterGuid, x => x.AsDouble()));

            Sequence((int)ConnectionSubType.Unspecified);
            // An Unspecified connection has no score, so the command stops with a message.
            Assert.Contains("Missing calculation", Record.Exception(() => new CalculateTotalReusePotentialCommand().HandleCommand(model.Data, null)).Message);

            Sequence((int)ConnectionSubType.Existing);
            // An Existing connection is scored and the command completes; b goes from 0.7 with
            // code 205 to 0.8.
            Run(new CalculateTotalReusePotentialCommand());
            Assert.Equal(new object[] { 0.8, 0.8, 0.7 }, Values(GlobalSettings.RbimTotalRpParameterGuid, x => x.AsDouble()));
        }

        [Fact]
        public void RpIndicatorsScoreAHazardousConnectionAsItsEquivalentAndFlagOnlySpecialConnections()
        {
            Sequence(251);
            var data = model.Data;
            // CalculateTotalReusePotentialCommand's steps before it stores the totals.
            var elements = ReusePotentialAnalyzerHelper.GetAllReusePotentialElements(data);
            // Built from the load-bearing types and both neighbour-connection maps, the same
            // inputs the command uses.
            var helper = new ReusePotentialIndicatorHelper(data, CommonRevitAPIMethods.GetLoadbearingTypes(data, ref elements), ReusePotentialAnalyzerHelper.GetFollowingElementsConnections(data), ReusePotentialAnalyzerHelper.GetPreviousElementsConnections(data));
            // ToList iterates a snapshot, since each call gets the dictionary by ref.
            foreach (var element in elements.Values.ToList())
            {
                // A foreach variable cannot be passed by ref, so it is copied to a local first.
                var current = element;
                helper.CalculateReuseIndicators(ref elements, ref current, data.ProjectBuiltDate);
            }

            // b (203, 251) and c (251) score R5 by load-bearing and horizontal high risk: 0.9.
            var indicators = new[] { a, b, c }.Select(x => elements[Id(x)].ReusePotentialIndicator).ToList();
            Assert.Equal(new[] { 0.9, 0.9, 0.9 }, indicators.Select(x => x.R5));
            // Neither 203 nor 251 raises the flag.
            Assert.All(indicators, x => Assert.False(x.HasD3D4Connection));
        }

        [Fact]
        public void TotalRpLeavesOutIndicatorsWithoutAScore()
        {
            // 1000 and NaN mark indicators without a score, which are left out of the mean rather
            // than counted.
            Assert.Equal(0.1, new ReusePotentialIndicator { R2 = 1000, R4 = double.NaN }.TotalRPScore);
            Assert.Equal(0.8, new ReusePotentialIndicator { R1 = 0.9, R2 = 1000, R4 = double.NaN, R5 = 0.6 }.TotalRPScore);
        }

        [Fact]
        public void DisassemblyStepsCommandCountsTheLaterSequencesAroundEachElement()
        {
            Sequence();
            Run(new CalculateDisassemblyStepsCommand());
            // a gets 2 and b and c 1 each; the parameter holds text.
            Assert.Equal(new object[] { "2", "1", "1" }, Values(GlobalSettings.RbimDisassemblyStepsParameterGuid, x => x.AsString()));
        }

        [Fact]
        public void HighlightInvalidRpElementsSelectsAConnectedElementOutsideTheSequence()
        {
            Sequence();
            // d has its own type and is not put in the sequence.
            var d = model.AddRbimBox(3, model.AddRbimType("Pipe", "Copper", GlobalSettings.RbimInstallationServicesParameterGuid));
            // The connection to c is stored only on d's side, with code -1.
            model.InTransaction(() => new ElementExStorage().CreateOrOverwriteExtensibleStorage(d, new Dictionary<int, int> { { Id(c), -1 } }));
            Run(new SelectElementsInvalidForTotalRpCalculationCommand());
            Assert.Equal(new[] { d.Id }, model.UiDocument.Selection.GetElementIds());
        }

        [Fact]
        public void MaterialVariantsReadBackWithTheirHazardAndTheHelperSetsThemOnEachType()
        {
            // Each material's plain name and two flagged variants must parse back to a material
            // with a hazard.
            foreach (RbimMaterial material in MaterialProvider.GetMaterialsWithoutAdditionalHazards())
            {
                HazardType own = material.GetMaterialHazardType();
                // A hazardous material keeps its own hazard in every variant; the others read as
                // none, chemical and vapour-recover.
                var expected = material.IsHazardousMaterial ? new[] { own, own, own } : new[] { HazardType.None, HazardType.Chemical, HazardType.VapourRecover };
                var names = new[] { material.GetMaterialName(false, false), material.GetMaterialName(true, true), material.GetMaterialName(false, true) };
                Assert.Equal(expected, names.Select(x => MaterialProvider.GetRbimMaterial(x).GetMaterialHazardType()).ToArray());
            }
            // An unknown suffix gives no material.
            Assert.Null(MaterialProvider.GetRbimMaterial("Steel (XYZ)"));

            var data = model.Data;
            // GetUniqueTypes collapses a and b to their shared type, so setting its material
            // covers both; a and c are checked.
            MaterialTypeHelper.SetMaterials(data, "Timber (HSC)", MaterialTypeHelper.GetUniqueTypes(data, new List<Element> { a, b, c }));
            Assert.Equal(new[] { "Timber (HSC)", "Timber (HSC)" }, new[] { a, c }.Select(x => CommonRevitAPIMethods.GetElementMaterial(data, x.GetTypeId()).Name));
        }

        [Fact]
        public void TypologyHelperOverwritesAndEachTypologyReadsBackAsTheOneR8Scores()
        {
            var data = model.Data;
            foreach (var typology in ElementDisassemblyTypologyProvider.DisassemblyTypologyMapping)
            {
                // The update must report success for each typology value.
                Assert.True(ElementDisassemblyTypologyHelper.UpdateDisassemblyTypology(data, typology.Value, false, new List<Element> { a, b }));
                // Each element must read back the mapping's key as its typology.
                Assert.Equal(new[] { typology.Key, typology.Key }, new[] { a, b }.Select(x => CommonRevitAPIMethods.GetElementInfo(data, x).DisassemblyTypology).ToArray());
            }
        }

        [Fact]
        public void SelectElementsWithoutASelectionFiltersTheAnalysedElementsWhereTheParameterIsEmpty()
        {
            Sequence();
            // a now has a category, so only b and c still have it empty.
            model.InTransaction(() => a.get_Parameter(GlobalSettings.RbimCategoryParameterGuid).Set("Load-bearing-Wall"));
            var data = model.Data;
            // An empty value selects the elements whose parameter is empty.
            var ids = FilterElementsByRbimParameterHelper.FilterElements(data, ReusePotentialAnalyzerHelper.GetAllReusePotentialElementIds(data), GlobalSettings.RbimCategoryParameterGuid, "");
            Assert.Equal(new[] { b.Id, c.Id }, ids.OrderBy(x => x.IntegerValue));
        }

        /// <summary>Runs a colouring on a fresh active view and gives each element's surface colour.</summary>
        private string Colour(Action<RevitModelData> colour)
        {
            // A new, uniquely named view per call keeps one colouring's overrides from showing in
            // the next.
            View view = model.Document.ActiveView = new View3D(model.Document, "View " + Guid.NewGuid());
            colour(model.Data);
            // '-' marks an element with no surface colour.
            return string.Join(" ", new[] { a, b, c }.Select(x => view.GetElementOverrides(x.Id).SurfaceForegroundPatternColor?.ToString() ?? "-"));
        }

        [Fact]
        public void EachColourCodingLeavesItsColoursOnTheActiveView()
        {
            // Code 255 on b-c; the two commands fill in the steps and totals that the sequence and
            // RP colourings read.
            Sequence(255);
            Run(new CalculateDisassemblyStepsCommand());
            Run(new CalculateTotalReusePotentialCommand());
            Assert.Equal("(0, 200, 0) (0, 200, 0) (0, 200, 0)", Colour(ColorViewHelper.ColorByNumberOfConnections));
            Assert.Equal("(0, 200, 0) (255, 255, 0) (255, 128, 0)", Colour(ColorViewHelper.ColorByAssemblySequence));
            Assert.Equal("(101, 189, 99) (101, 189, 99) (101, 189, 99)", Colour(ColorViewHelper.ColorByDisassemblySequence));
            Assert.Equal("(167, 218, 106) (180, 255, 139) (255, 255, 105)", Colour(ColorViewHelper.ColorByTotalRP));

            // Hazardous steel (HM) is red; the board without a material has a hazardous connection: orange.
            var data = model.Data;
            var types = MaterialTypeHelper.GetUniqueTypes(data, new List<Element> { a, c });
            // Take(1) is the steel type shared by a and b, and Skip(1) is c's board type.
            MaterialTypeHelper.SetMaterials(data, "Steel (HM)", types.Take(1).ToList());
            // Only the board's type changes here; the steel type keeps Steel (HM).
            MaterialTypeHelper.SetMaterials(data, "", types.Skip(1).ToList());
            Assert.Equal("(255, 0, 0) (255, 0, 0) (244, 109, 67)", Colour(ColorViewHelper.ColorByHazardType));
            // With a hazardous-material name the board turns yellow instead of the connection's
            // orange.
            MaterialTypeHelper.SetMaterials(data, "Gypsum board (HSC)", types.Skip(1).ToList());
            Assert.Equal("(255, 0, 0) (255, 0, 0) (255, 255, 0)", Colour(ColorViewHelper.ColorByHazardType));
        }

        [Fact]
        public void TcFloorToFloorHeightIsTheLowestClearHeightBetweenLevelsAndFeedsRule13()
        {
            var data = model.Data;
            // Before more levels exist, both report -1.
            Assert.Equal(-1, TransformationCapacityHelper.GetLevelHeight(data));
            Assert.Equal(-1, TransformationCapacityHelper.GetLongestPathOfTravel(data));

            // Levels at 12 and 25 ft give gaps of 12 and 13 ft, so the lowest storey is the one
            // below Level 1.
            var level1 = new Level(model.Document, "Level 1", 12);
            new Level(model.Document, "Level 2", 25);
            var slab = new FamilyInstance(model.Document, BuiltInCategory.OST_Floors, new ElementType(model.Document, BuiltInCategory.OST_Floors, "Floor", "Load-bearing 300"), level1, null);
            // A 1 ft slab on Level 1 gives a clear height of 12 − 1 = 11 ft, 11 × 304.8 = 3352.8
            // mm.
            slab.AddParameter(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM, StorageType.Double, 1.0);
            // As TransformationCapacityCommand fills the dimension tab: 12 ft less a 1 ft slab.
            var dimension = new DimensionTabViewModel { TypeOfFloorStructureR13 = "beam structure", FloorToFloorHeightR13 = TransformationCapacityHelper.GetLevelHeight(data) };
            Assert.Equal(3352.8, dimension.FloorToFloorHeightR13, 6);
            // Rule 13 scores for a beam structure at that height.
            Assert.Equal(new[] { 0.3, 0.7, 0.1 }, dimension.ResultsR13);
        }

        /// <summary>An entity of a V1 schema: the fields the V1 code reads, with these values.</summary>
        private static Entity V1(string guid, params (string Name, object Value)[] fields)
        {
            // A schema GUID can be registered only once per session, so an existing schema is
            // reused.
            Schema schema = Schema.Lookup(new Guid(guid));
            if (schema == null)
            {
                var builder = new SchemaBuilder(new Guid(guid));
                foreach (var (name, value) in fields)
                {
                    // Dictionary values become int-to-int map fields; the others take the value's
                    // runtime type, which extensible storage must accept.
                    _ = value is IDictionary<int, int> ? builder.AddMapField(name, typeof(int), typeof(int)) : builder.AddSimpleField(name, value.GetType());
                }
                schema = builder.Finish();
            }
            var entity = new Entity(schema);
            foreach (var (name, value) in fields)
            {
                entity.Set(schema.GetField(name), value);
            }
            return entity;
        }

        [Fact]
        public void UpgradeModelMovesV1EntitiesIntoTheCurrentSchemas()
        {
            var info = model.Document.ProjectInformation;
            model.InTransaction(() =>
            {
                // Connection and sequence entities go on the element, and settings and sequence
                // bounds on project information.
                a.SetEntity(V1("08153136-0E30-4361-A242-414911FCCF7F", ("ElementId", Id(a)), ("ElementConnectionTypeMap", new Dictionary<int, int> { { Id(b), 203 } })));
                a.SetEntity(V1("8A4BD0AF-8C91-4CF7-B5DC-F54652FBA85C", ("ElementId", Id(a)), ("Previous", -1), ("Next", Id(b)), ("InGroup", true), ("GroupId", 4)));
                info.SetEntity(V1("12CF001B-07C1-4D4A-B196-505CA1C37E4C", ("ProjectSettings", "settings")));
                info.SetEntity(V1("9932DF26-F8EB-421E-8B86-57C8689D81CD", ("FirstElementInSequence", Id(a)), ("LastElementInSequence", Id(b)), ("SequenceCount", 2)));
                return 0;
            });
            var data = model.Data;
            // Old-schema entities make the model eligible for the upgrade.
            Assert.True(ExtensibleStorageUpgradeHelper.IsValidForUpgrade(data));

            // An empty or null result means no errors were reported.
            Assert.True(string.IsNullOrEmpty(ExtensibleStorageUpgradeHelper.UpgradeAll(data, new ProgressFormData())));
            // After the upgrade nothing is left to upgrade.
            Assert.False(ExtensibleStorageUpgradeHelper.IsValidForUpgrade(data));
            Assert.Equal(new Dictionary<int, int> { { Id(b), 203 } }, new ElementExStorage().GetAllConnectionsOnElement(a));
            var sequence = new AssemblySequenceExStorage(a, true);
            Assert.Equal((-1, Id(b), true, 4), (sequence.Previous, sequence.Next, sequence.InGroup, sequence.GroupId));
            var project = new ProjectExStorage(info, true);
            Assert.Equal((Id(a), Id(b), 2), (project.FirstElementInSequence, project.LastElementInSequence, project.SequenceCount));
            Assert.Equal("settings", new ProjectSettingsExStorage(info, true).ProjectSettings);

            // A schema that is not loaded has nothing to erase.
            ExtensibleStorageUpgradeHelper.EraseSchemaAndEntities(model.Document, Guid.NewGuid());
        }

        [Fact]
        public void SharedParameterCheckAcceptsTheShippedFileWithEveryGuidOfGlobalSettings()
        {
            // The shipped shared-parameter file must hold the RBIM parameters.
            Assert.True(SharedParameterHelper.ValidateAllRbimParameters(model.Data));
            // Every public field of GlobalSettings is cast to Guid, so a field of another type
            // would throw here.
            var guids = typeof(GlobalSettings).GetFields().Select(x => (Guid)x.GetValue(null)).OrderBy(x => x);
            // Both are compared as sorted sequences, so order does not matter but a duplicate
            // does.
            Assert.Equal(guids, TestModel.RbimParameters.Select(x => x.Guid).OrderBy(x => x));
        }
    }
}
