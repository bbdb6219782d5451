/*
 * Exercises the connection helpers against a TestModel: detecting touching neighbours through
 * solids or MEP connectors, storing each link on both elements in extensible storage, typing and
 * deleting links, listing undefined ones, building element-data rows and pruning links to deleted
 * elements. xUnit makes a new instance for each test, so each test gets its own model, boxes and
 * ElementExStorage from the constructor. Results are read back as maps from the other element's id
 * to a type. In these assertions -1 marks a link found by detection and not yet typed, and -2 a
 * deleted one.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RbmCommon.Models;
using RbmCommon.UI.ViewModels;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using Xunit;

namespace ReversibleBIMModule.Tests
{
    /// <summary>
    /// The connection commands on three boxes in a row (a, b, c) and one apart (d).
    /// </summary>
    public class ConnectionTests
    {
        private readonly TestModel model = new TestModel();
        private readonly IReversibileModuleStorage<ReversibileModuleExStorage> storage = new ElementExStorage();
        /// <summary>
        /// a, b and c abut at x = 1 and x = 2; d starts at x = 5, two units past c, so it touches
        /// nothing.
        /// </summary>
        private readonly FamilyInstance a, b, c, d;
        private readonly int ia, ib, ic, id;

        public ConnectionTests()
        {
            a = model.AddBox(0, 0, 0, 1, 1, 1);
            b = model.AddBox(1, 0, 0, 2, 1, 1);
            c = model.AddBox(2, 0, 0, 3, 1, 1);
            d = model.AddBox(5, 0, 0, 6, 1, 1);
            (ia, ib, ic, id) = (a.Id.IntegerValue, b.Id.IntegerValue, c.Id.IntegerValue, d.Id.IntegerValue);
        }

        private Dictionary<int, int> Map(Element element) => storage.GetAllConnectionsOnElement(element);

        /// <summary>
        /// Runs a full detection and saves it. With overwrite true the stored maps are replaced;
        /// with false, as the first test shows, a link still found keeps its type, a link no longer
        /// found is dropped and a new link is added. The progress object is passed by ref, as the
        /// helper requires, and is never checked.
        /// </summary>
        private void Detect(bool overwrite)
        {
            var progress = new ProgressFormData();
            var data = model.Data;
            DetectConnectionHelper.SaveModelIntersections(data, DetectConnectionHelper.ComputeModelElementsConnections(data, ref progress), overwrite);
        }

        [Fact]
        public void DetectConnectionsStoresTouchingNeighboursAndUpdateKeepsTypes()
        {
            // Furniture on b is not a physical element: it is hit by b's solids but is no connection.
            model.AddBox(1, 0, 1, 2, 1, 2, category: BuiltInCategory.OST_Furniture);
            Detect(overwrite: true);
            Assert.Equal(new Dictionary<int, int> { { ia, -1 }, { ic, -1 } }, Map(b));
            Assert.Equal(new Dictionary<int, int> { { ib, -1 } }, Map(a));
            Assert.Equal(new Dictionary<int, int> { { ib, -1 } }, Map(c));
            // d has no neighbours, yet it still gets a valid storage entity, which holds an empty
            // map.
            Assert.Empty(Map(d));
            Assert.True(d.GetEntity(ReversibileModuleExStorage.ExDataSchema).IsValid());

            var progress = new ProgressFormData();
            // The helper returns b's neighbours without saving them; sorting makes the check
            // independent of the order it returns them in.
            Assert.Equal(new[] { ia, ic }, DetectConnectionHelper.GetElementsConnectedToElement(model.Data, b, ref progress).Select(x => x.IntegerValue).OrderBy(x => x));

            // As left by an earlier run when d touched b and c did not; a-b has since been typed.
            model.InTransaction(() => storage.CreateOrOverwriteExtensibleStorage(b, new Dictionary<int, int> { { ia, 203 }, { id, -1 } }));
            model.InTransaction(() => storage.CreateOrOverwriteExtensibleStorage(d, new Dictionary<int, int> { { ib, -1 } }));
            // Update run: the typed a-b link keeps 203, the stale b-d link and d's link back to b
            // are dropped, and b-c comes in as -1.
            Detect(overwrite: false);
            Assert.Equal(new Dictionary<int, int> { { ia, 203 }, { ic, -1 } }, Map(b));
            Assert.Empty(Map(d));

            // Overwriting resets the typed a-b link to -1.
            Detect(overwrite: true);
            Assert.Equal(new Dictionary<int, int> { { ia, -1 }, { ic, -1 } }, Map(b));
        }

        [Fact]
        public void MepElementsAreConnectedThroughConnectorsOnly()
        {
            var pipeType = new ElementType(model.Document, BuiltInCategory.OST_PipeCurves, "Pipe Types", "Standard");
            // The two pipes' boxes are three units apart and do not touch, so only the connectors
            // below join them; the wall box touches pipe1's box at y = 6.
            var pipe1 = new MEPCurve(model.Document, BuiltInCategory.OST_PipeCurves, pipeType, model.Level, new BoundingBoxXYZ { Min = new XYZ(0, 5, 0), Max = new XYZ(1, 6, 1) });
            var pipe2 = new MEPCurve(model.Document, BuiltInCategory.OST_PipeCurves, pipeType, model.Level, new BoundingBoxXYZ { Min = new XYZ(3, 5, 0), Max = new XYZ(4, 6, 1) });
            pipe1.AddConnector().ConnectTo(pipe2.AddConnector());
            var wall = model.AddBox(0, 6, 0, 1, 7, 1);

            Detect(overwrite: true);
            Assert.Equal(new Dictionary<int, int> { { pipe2.Id.IntegerValue, -1 } }, Map(pipe1));
            Assert.Equal(new Dictionary<int, int> { { pipe1.Id.IntegerValue, -1 } }, Map(pipe2));
            // The wall touches pipe1's box but gets no link, so for MEP elements box contact alone
            // does not make a connection.
            Assert.Empty(Map(wall));
        }

        [Fact]
        public void ConnectionTypeIsSetAndRemovedOnBothElements()
        {
            Detect(overwrite: true);
            // Typing writes the subtype's integer value on both sides.
            ConnectionTypeHelper.UpdateConnectionBetweenElements(a, b, false, ConnectionSubType.Class_3);
            Assert.Equal((int)ConnectionSubType.Class_3, Map(a)[ib]);
            Assert.Equal((int)ConnectionSubType.Class_3, Map(b)[ia]);

            // The elements are passed the other way round, with delete true and Unchecked; both
            // sides still get -2.
            ConnectionTypeHelper.UpdateConnectionBetweenElements(b, a, true, ConnectionSubType.Unchecked);
            Assert.Equal(-2, Map(a)[ib]);
            Assert.Equal(-2, Map(b)[ia]);
        }

        [Fact]
        public void UndefinedConnectionsAreBothEndsOfAnUntypedLinkAndElementsWithoutLinks()
        {
            Detect(overwrite: true);
            ConnectionTypeHelper.UpdateConnectionBetweenElements(a, b, false, ConnectionSubType.Class_0);
            // a's only link is typed, so a is left out. b and c still share the untyped b-c link,
            // and d has no links at all.
            Assert.Equal(new[] { ib, ic, id }, DetectConnectionHelper.GetElementWithUndefinedConnections(model.Data).Select(x => x.IntegerValue).OrderBy(x => x));
        }

        [Fact]
        public void SimilarElementsTakeCopiedTypesAndElementDataEditDeletesRows()
        {
            Detect(overwrite: true);
            var data = model.Data;
            // As the similar-elements handler writes each target's connections: a sub-transaction per target.
            Assert.Equal(ConnectionSubType.Class_5, model.InTransaction(() =>
            {
                using (var subTransaction = new SubTransaction(model.Document))
                {
                    subTransaction.Start();
                    // UpdateConnection takes ids rather than elements; for 205 it returns Class_5,
                    // and 205 is stored on both c and b, as the next lines assert.
                    var result = ConnectionTypeHelper.UpdateConnection(data, ic, ib, false, (ConnectionSubType)205);
                    subTransaction.Commit();
                    return result;
                }
            }));
            Assert.Equal(205, Map(c)[ib]);
            Assert.Equal(new Dictionary<int, int> { { ia, -1 }, { ic, 205 } }, Map(b));

            // The element-data viewer's edit deletes the chosen rows when it gets DeleteConection back.
            Assert.Equal(ConnectionSubType.DeleteConection, ConnectionTypeHelper.UpdateConnectionOnMultipleElements(data, ib, new List<int> { ia, ic }, true, ConnectionSubType.Unchecked));
            Assert.Equal(new Dictionary<int, int> { { ia, -2 }, { ic, -2 } }, Map(b));
        }

        [Fact]
        public void ElementDataListsEachConnectedElementWithItsType()
        {
            Detect(overwrite: true);
            foreach (var element in new Element[] { a, c })
                foreach (var parameter in TestModel.RbimParameters.Where(x => !x.IsType))
                    element.AddParameter(parameter.Guid, parameter.Name, parameter.StorageType);
            ConnectionTypeHelper.UpdateConnectionBetweenElements(b, c, false, ConnectionSubType.Class_1);

            // One row for each link on b, sorted by element id: a's row stays -1, and c's row
            // carries Class_1, asserted as 201, with its colour.
            var rows = CommonRevitAPIMethods.GetConnectionsAsSingleConnections(model.Data, storage.GetAllConnectionsOnElement(b)).OrderBy(x => x.ElementBasicInfo.ElementId).ToList();
            Assert.Equal(new[] { ia, ic }, rows.Select(x => x.ElementBasicInfo.ElementId));
            Assert.Equal(new[] { -1, 201 }, rows.Select(x => x.ConnectionType));
            Assert.Equal("#C00000", rows[1].ConnectionColor);
        }

        [Fact]
        public void RefreshModelDropsLinksToDeletedElementsAndReconcilesPairs()
        {
            Detect(overwrite: true);
            model.Document.Delete(c.Id);
            // c is deleted and a's side of a-b is marked -2, so b still holds -1 for the same pair
            // and a link to the deleted c.
            model.InTransaction(() => storage.InsertOrUpdateConnectionType(a, ib, -2));
            // A link to an element that exists but has no connection storage is one-sided too.
            model.InTransaction(() => storage.InsertOrUpdateConnectionType(a, model.AddBox(8, 0, 0, 9, 1, 1).Id.IntegerValue, -1));
            model.InTransaction(() =>
            {
                // Pruning writes storage, so it runs in a transaction; InTransaction needs a
                // return value, hence the true.
                DetectConnectionHelper.PruneModelFromDeletedConnections(model.Data, storage);
                return true;
            });
            // b loses its link to the deleted c and takes a's -2 for the a-b pair; a loses its
            // one-sided link to the new box.
            Assert.Equal(new Dictionary<int, int> { { ia, -2 } }, Map(b));
            Assert.Equal(new Dictionary<int, int> { { ib, -2 } }, Map(a));

            // An element whose storage holds no connections has nothing to clean.
            DetectConnectionHelper.CleanElementFromDeletedElements(model.Data, d);
            Assert.True(d.GetEntity(ReversibileModuleExStorage.ExDataSchema).IsValid());
        }
    }
}
