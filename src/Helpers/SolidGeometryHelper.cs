/*
 * Extracts usable solids from Revit element geometry, builds shifted or enlarged copies of them,
 * and finds which model elements touch or overlap. IntersectSolids reads each
 * SolidElementConnection's ComputedSolids and candidate ConnectedToElements, queries the document
 * with Revit's solid-intersection filter and writes back only the ids that were hit, reporting
 * progress through ProgressFormData. On cancellation or an exception it replaces the caller's
 * whole map with an empty one, so partial results are not kept. SolidTouchSolid uses boolean
 * operations to decide whether two solids meet without overlapping.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RbmCommon.UI.ViewModels;
using ReversibleBIMModule.Models;

namespace ReversibleBIMModule.Helpers
{
    internal class SolidGeometryHelper
    {
        /// <summary>
        /// One millimetre in Revit's internal unit, feet (1 / 304.8); each of the six transforms
        /// below shifts a solid by this much along one axis direction.
        /// </summary>
        private const double Millimeter = 0.0032808398950131233;

        private static Transform translatePositiveX = Transform.CreateTranslation(XYZ.BasisX * Millimeter);
        private static Transform translateNegativeX = Transform.CreateTranslation(XYZ.BasisX * -1 * Millimeter);
        private static Transform translatePositiveY = Transform.CreateTranslation(XYZ.BasisY * Millimeter);
        private static Transform translateNegativeY = Transform.CreateTranslation(XYZ.BasisY * -1 * Millimeter);
        private static Transform translatePositiveZ = Transform.CreateTranslation(XYZ.BasisZ * Millimeter);
        private static Transform translateNegativeZ = Transform.CreateTranslation(XYZ.BasisZ * -1 * Millimeter);

        /// <summary>
        /// Keeps only solids with at least one face and one edge, dropping empty solids. Solids
        /// inside a GeometryInstance come from its instance geometry, already placed in model
        /// coordinates; only one level is opened, so nested instances and non-solid objects are
        /// skipped.
        /// </summary>
        internal static List<Solid> GetElementSolids(GeometryElement geometryElement)
        {
            List<Solid> solids = new List<Solid>();
            foreach (GeometryObject obj in geometryElement)
            {
                if (obj is Solid solid)
                {
                    if (solid.Faces.Size > 0 && solid.Edges.Size > 0)
                        solids.Add(solid);
                    continue;
                }
                if (!(obj is GeometryInstance geomInstance)) continue;
                if (geomInstance == null) continue;

                foreach (GeometryObject item in geomInstance.GetInstanceGeometry())
                {
                    if (!(item is Solid itemSolid)) continue;
                    if (itemSolid.Faces.Size > 0 && itemSolid.Edges.Size > 0)
                        solids.Add(itemSolid);
                }
            }
            return solids;
        }
        /// <summary>
        /// Returns six moved copies in the order +X, -X, +Y, -Y, +Z, -Z, each offset by 1 mm; the
        /// input solid itself is not included.
        /// </summary>
        internal static List<Solid> CreateTranslatedSolid(Solid inputSolid)
        {
            List<Solid> translatedSolid = new List<Solid>();
            translatedSolid.Add(SolidUtils.CreateTransformed(inputSolid, translatePositiveX));
            translatedSolid.Add(SolidUtils.CreateTransformed(inputSolid, translateNegativeX));
            translatedSolid.Add(SolidUtils.CreateTransformed(inputSolid, translatePositiveY));
            translatedSolid.Add(SolidUtils.CreateTransformed(inputSolid, translateNegativeY));
            translatedSolid.Add(SolidUtils.CreateTransformed(inputSolid, translatePositiveZ));
            translatedSolid.Add(SolidUtils.CreateTransformed(inputSolid, translateNegativeZ));
            return translatedSolid;
        }
        /// <summary>
        /// Builds a box around the solid's bounding box, grown by delta on each side in X and Y and
        /// by 2 * delta below and above in Z, extruded upward from a rectangle and moved into model
        /// space by the bounding box Transform.
        /// </summary>
        internal static Solid CreateSolidFromBoundingBox(Solid inputSolid, double delta)
        {
            var bBox = inputSolid.GetBoundingBox();

            var point1 = new XYZ(bBox.Min.X - delta, bBox.Min.Y - delta, bBox.Min.Z - delta * 2);
            var point2 = new XYZ(bBox.Max.X + delta, bBox.Min.Y - delta, bBox.Min.Z - delta * 2);
            var point3 = new XYZ(bBox.Max.X + delta, bBox.Max.Y + delta, bBox.Min.Z - delta * 2);
            var point4 = new XYZ(bBox.Min.X - delta, bBox.Max.Y + delta, bBox.Min.Z - delta * 2);
            
            var line1 = Line.CreateBound(point1, point2);
            var line2 = Line.CreateBound(point2, point3);
            var line3 = Line.CreateBound(point3, point4);
            var line4 = Line.CreateBound(point4, point1);
            
            var curveLoop = new List<Curve>();
            curveLoop.Add(line1);
            curveLoop.Add(line2);
            curveLoop.Add(line3);
            curveLoop.Add(line4);

            // Example: Min.Z 0, Max.Z 10 and delta 1 put the base at -2 and give a height of 10 -
            // (-2) + 2 = 14, so the top lands at 12.
            var height = bBox.Max.Z - point1.Z + delta * 2;

            var baseLoop = CurveLoop.Create(curveLoop);
            return SolidUtils.CreateTransformed(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { baseLoop }, XYZ.BasisZ, height), bBox.Transform);
        }

        /// <summary>
        /// MEP elements are skipped and keep their sets untouched. For the others, a non-empty
        /// ConnectedToElements is the candidate list to test, while an empty one means searching
        /// the whole document. Hits from all of an element's solids are merged, so candidates that
        /// no solid reached are dropped.
        /// </summary>
        internal static void IntersectSolids(RevitModelData revitModelData, ref Dictionary<ElementId, SolidElementConnection> modelElements, ref ProgressFormData progressDialogVM)
        {
            progressDialogVM.ProgressText = "Detecting connections";
            progressDialogVM.ProgressStep = 0;
            progressDialogVM.ProgressMax = modelElements.Count;

            try
            {
                foreach (var elementData in modelElements)
                {
                    if (progressDialogVM.CancelRequested)
                    {
                        modelElements = new Dictionary<ElementId, SolidElementConnection>();
                        return;
                    }
                    progressDialogVM.ProgressStep++;
                    if (elementData.Value.IsMep) continue;

                    var connectedElementsToAdd = new HashSet<ElementId>();
                    // Taken before any removal: in the whole-document case ConnectedToElements
                    // starts empty, and without this flag the early exit below would stop after
                    // the first solid.
                    bool hasCandidates = elementData.Value.ConnectedToElements.Count > 0;
                    foreach (var solid in elementData.Value.ComputedSolids)
                    {
                        if (progressDialogVM.CancelRequested)
                        {
                            modelElements = new Dictionary<ElementId, SolidElementConnection>();
                            return;
                        }
                        ICollection<ElementId> elementIds;

                        if (elementData.Value.ConnectedToElements.Count > 0)
                        {
                            elementIds = new FilteredElementCollector(revitModelData.RvtDocument, elementData.Value.ConnectedToElements)
                                .WherePasses(new ElementIntersectsSolidFilter(solid)).ToElementIds();
                        }
                        else
                        {
                            elementIds = new FilteredElementCollector(revitModelData.RvtDocument)
                                .WherePasses(new ElementIntersectsSolidFilter(solid)).ToElementIds();
                            // The element's own solid would match the element itself, so its id is
                            // removed from the whole-document hits.
                            elementIds.Remove(elementData.Key);
                        }

                        foreach (var elementId in elementIds)
                        {
                            // Each candidate found is taken out of the pending set, so once every
                            // candidate is matched the loop over the remaining solids can stop
                            // early. A whole-document search goes through every solid.
                            elementData.Value.ConnectedToElements.Remove(elementId);                           
                            if (!connectedElementsToAdd.Contains(elementId))
                                connectedElementsToAdd.Add(elementId);
                        }

                        if (hasCandidates && elementData.Value.ConnectedToElements.Count == 0) break;
                    }
                    // An element whose solids hit nothing ends with an empty set.
                    elementData.Value.ConnectedToElements = new HashSet<ElementId>(connectedElementsToAdd);
                }
            }
            catch
            {
                // Raises the cancel flag for the progress dialog and empties the map before
                // rethrowing the original exception.
                progressDialogVM.CancelRequested = true;
                modelElements = new Dictionary<ElementId, SolidElementConnection>();
                throw;
            }
        }
        /// <summary>
        /// Returns false when the solids overlap by more than 1e-6 cubic feet. Otherwise it unions
        /// them: if the union keeps the summed surface area, within 1e-5, and the summed edge
        /// count, no faces merged and the solids are treated as apart, so it also returns false.
        /// True means the union lost area or edges where the two met, so they touch.
        /// </summary>
        public static bool SolidTouchSolid(Solid solidA, Solid solidB)
        {
            const double tolerance = 0.000001;

            if (System.Math.Abs(BooleanOperationsUtils.ExecuteBooleanOperation(solidA, solidB,
                             BooleanOperationsType.Intersect)
                    .Volume) > tolerance) return false;
            var unionSolid = BooleanOperationsUtils.ExecuteBooleanOperation(solidA, solidB,
                BooleanOperationsType.Union);
            //Check area of surface
            if (System.Math.Abs((solidA.SurfaceArea + solidB.SurfaceArea) - unionSolid.SurfaceArea) < 0.00001 &&
                (solidA.Edges.Size + solidB.Edges.Size) == unionSolid.Edges.Size) return false;
            return true;
        }
    }
}
