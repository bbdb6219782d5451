using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ReversibleBIMModule.Helpers;

namespace ReversibleBIMModule.Models
{
    /// <summary>
    /// One element taking part in connection detection: its solids widened by one millimetre, so
    /// that touching neighbours intersect, and the elements it is connected to.
    /// </summary>
    public class SolidElementConnection
    {
        /// <summary>
        /// One millimetre in Revit internal units (feet).
        /// </summary>
        private const double Millimeter = 0.0032808398950131233;

        public ElementId ElementId { get; private set; }

        /// <summary>
        /// MEP elements find their neighbours through their connectors, not through solids.
        /// </summary>
        public bool IsMep { get; private set; }

        public IEnumerable<Solid> ComputedSolids { get; private set; } = new List<Solid>();

        /// <summary>
        /// Before the intersection: the candidates whose widened bounding box meets this element's,
        /// or for MEP elements the elements joined through connectors. After it: the connected
        /// elements.
        /// </summary>
        public HashSet<ElementId> ConnectedToElements { get; set; } = new HashSet<ElementId>();

        public static SolidElementConnection CreateSolidElementConnection(Element element)
        {
            var solidElementConnection = new SolidElementConnection { ElementId = element.Id };

            var connectors = DetectConnectionHelper.GetConnectors(element)?.OfType<Connector>().ToList();
            if (connectors != null && connectors.Count > 0)
            {
                solidElementConnection.IsMep = true;
                foreach (Connector connector in connectors)
                {
                    foreach (Connector connected in connector.AllRefs)
                    {
                        if (connected.Owner != null && connected.Owner.Id != element.Id)
                            solidElementConnection.ConnectedToElements.Add(connected.Owner.Id);
                    }
                }
                return solidElementConnection;
            }

            var geometryElement = element.get_Geometry(new Options { DetailLevel = ViewDetailLevel.Fine });
            if (geometryElement == null)
                return solidElementConnection;

            var computedSolids = new List<Solid>();
            foreach (var solid in SolidGeometryHelper.GetElementSolids(geometryElement))
            {
                computedSolids.AddRange(SolidGeometryHelper.CreateTranslatedSolid(solid));

                var candidates = new FilteredElementCollector(element.Document)
                    .WherePasses(new ElementIntersectsSolidFilter(SolidGeometryHelper.CreateSolidFromBoundingBox(solid, Millimeter)))
                    .ToElementIds();
                solidElementConnection.ConnectedToElements.UnionWith(candidates.Where(x => x != element.Id));
            }
            solidElementConnection.ComputedSolids = computedSolids;
            return solidElementConnection;
        }
    }
}
