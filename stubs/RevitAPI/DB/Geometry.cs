// Stand-in for Revit's API (RevitAPI.dll): points, transforms (translations), bounding boxes and
// solids made of axis-aligned boxes, with the creation and boolean utilities the add-in calls.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A point or vector in feet.</summary>
    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        internal static XYZ Zero => new XYZ(0, 0, 0);

        public static XYZ BasisX => new XYZ(1, 0, 0);

        public static XYZ BasisY => new XYZ(0, 1, 0);

        public static XYZ BasisZ => new XYZ(0, 0, 1);

        internal XYZ Normalize()
        {
            double length = Math.Sqrt(X * X + Y * Y + Z * Z);
            return length == 0 ? new XYZ(0, 0, 0) : new XYZ(X / length, Y / length, Z / length);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.000000000}, {1:0.000000000}, {2:0.000000000})", X, Y, Z);
        }

        public static XYZ operator *(XYZ left, double value)
        {
            return new XYZ(left.X * value, left.Y * value, left.Z * value);
        }
    }

    /// <summary>A transform; the stand-in supports translations (and the identity) only.</summary>
    public class Transform
    {
        private Transform(XYZ origin)
        {
            Origin = origin;
        }

        internal static Transform Identity => new Transform(XYZ.Zero);

        public static Transform CreateTranslation(XYZ vector)
        {
            return new Transform(vector ?? throw new ArgumentNullException(nameof(vector)));
        }

        internal XYZ Origin { get; }
    }

    /// <summary>An axis-aligned box (its Transform is the identity).</summary>
    public class BoundingBoxXYZ
    {
        public BoundingBoxXYZ()
        {
            Min = XYZ.Zero;
            Max = XYZ.Zero;
        }

        public XYZ Min { get; set; }

        public XYZ Max { get; set; }

        public Transform Transform { get; set; } = Transform.Identity;
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint ?? throw new ArgumentNullException(nameof(minimumPoint));
            MaximumPoint = maximumPoint ?? throw new ArgumentNullException(nameof(maximumPoint));
        }

        internal XYZ MinimumPoint { get; }

        internal XYZ MaximumPoint { get; }
    }

    /// <summary>Options for Element.get_Geometry (ignored by the stand-in).</summary>
    public class Options
    {
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Undefined;
    }

    public enum ViewDetailLevel
    {
        Undefined = 0,
        Fine = 3,
    }

    public abstract class GeometryObject
    {
        internal GeometryObject()
        {
        }
    }

    /// <summary>The geometry of an element: a list of geometry objects.</summary>
    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;

        internal GeometryElement(List<GeometryObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator<GeometryObject> GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>An instance of symbol geometry (not produced by the stand-in's elements).</summary>
    public class GeometryInstance : GeometryObject
    {
        private GeometryInstance()
        {
        }

        public GeometryElement GetInstanceGeometry()
        {
            // Revit's GetInstanceGeometry returns the symbol's geometry placed by the instance's
            // transform. This stub always gives null, and its private constructor means no
            // instance can be built anyway.
            return null;
        }
    }

    /// <summary>
    /// A solid made of axis-aligned boxes. Volume, surface area, faces (6 per box) and edges (12 per
    /// box) are summed over the boxes; an empty solid has none.
    /// </summary>
    public class Solid : GeometryObject
    {
        internal Solid(IEnumerable<Box> boxes)
        {
            Boxes = boxes.Where(x => x.Volume > 0).ToList();
        }

        internal List<Box> Boxes { get; }

        public FaceArray Faces => new FaceArray(Boxes.Count * 6);

        public EdgeArray Edges => new EdgeArray(Boxes.Count * 12);

        public double Volume => Boxes.Sum(x => x.Volume);

        public double SurfaceArea => Boxes.Sum(x => x.SurfaceArea);

        /// <summary>The box around the solid (identity transform); a zero box for an empty solid.</summary>
        public BoundingBoxXYZ GetBoundingBox()
        {
            if (Boxes.Count == 0)
            {
                return new BoundingBoxXYZ();
            }
            Box bounds = Box.Bounds(Boxes);
            return new BoundingBoxXYZ { Min = bounds.Min, Max = bounds.Max };
        }

        internal static Solid FromBox(XYZ min, XYZ max)
        {
            return new Solid(new[] { Box.FromPoints(min, max) });
        }
    }

    public class FaceArray
    {
        internal FaceArray(int size)
        {
            Size = size;
        }

        public int Size { get; }
    }

    public class EdgeArray
    {
        internal EdgeArray(int size)
        {
            Size = size;
        }

        public int Size { get; }
    }

    public abstract class Curve : GeometryObject
    {
        internal Curve()
        {
        }

        internal abstract XYZ GetEndPoint(int index);
    }

    public class Line : Curve
    {
        private readonly XYZ start;
        private readonly XYZ end;

        private Line(XYZ start, XYZ end)
        {
            this.start = start;
            this.end = end;
        }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            // Revit throws when the two end points are closer than its short-curve tolerance. This
            // stub accepts any pair, even two equal points.
            return new Line(endpoint1 ?? throw new ArgumentNullException(nameof(endpoint1)), endpoint2 ?? throw new ArgumentNullException(nameof(endpoint2)));
        }

        internal override XYZ GetEndPoint(int index)
        {
            return index == 0 ? start : index == 1 ? end : throw new ArgumentOutOfRangeException(nameof(index));
        }
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> curves;

        private CurveLoop(List<Curve> curves)
        {
            this.curves = curves;
        }

        public static CurveLoop Create(IList<Curve> curves)
        {
            return new CurveLoop(curves?.ToList() ?? throw new ArgumentNullException(nameof(curves)));
        }

        public IEnumerator<Curve> GetEnumerator()
        {
            return curves.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class SolidUtils
    {
        /// <summary>A copy of the solid moved by the transform (translations only).</summary>
        public static Solid CreateTransformed(Solid solid, Transform transform)
        {
            if (solid is null)
            {
                throw new ArgumentNullException(nameof(solid));
            }
            if (transform is null)
            {
                throw new ArgumentNullException(nameof(transform));
            }
            return new Solid(solid.Boxes.Select(x => x.Translate(transform.Origin)));
        }
    }

    public static class GeometryCreationUtilities
    {
        /// <summary>
        /// Extrudes the profile: the result is the box around the loops' end points and those points
        /// moved by direction × distance (exact for a rectangular, axis-aligned profile and direction).
        /// </summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            if (profileLoops is null || profileLoops.Count == 0)
            {
                throw new ArgumentException("No profile loop.", nameof(profileLoops));
            }
            if (extrusionDir is null)
            {
                throw new ArgumentNullException(nameof(extrusionDir));
            }
            XYZ offset = extrusionDir.Normalize() * extrusionDist;
            // Revit requires closed, planar, non-intersecting loops and throws for any other
            // profile. Nothing here checks the loops. A profile that is not an axis-aligned
            // rectangle gives its bounding box here, not the true prism Revit would build.
            var points = new List<XYZ>();
            foreach (CurveLoop loop in profileLoops)
            {
                foreach (Curve curve in loop)
                {
                    points.Add(curve.GetEndPoint(0));
                    points.Add(curve.GetEndPoint(1));
                }
            }
            points.AddRange(points.Select(x => new XYZ(x.X + offset.X, x.Y + offset.Y, x.Z + offset.Z)).ToList());
            return new Solid(new[] { Box.Bounds(points.Select(x => Box.FromPoints(x, x))) });
        }
    }

    public static class BooleanOperationsUtils
    {
        /// <summary>
        /// Intersect is exact on the boxes. Union of solids that stay apart keeps both sets of boxes;
        /// of solids that touch or overlap it is approximated by the box around both.
        /// </summary>
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType)
        {
            if (solid0 is null)
            {
                throw new ArgumentNullException(nameof(solid0));
            }
            if (solid1 is null)
            {
                throw new ArgumentNullException(nameof(solid1));
            }
            switch (booleanType)
            {
                case BooleanOperationsType.Intersect:
                    return new Solid(solid0.Boxes.SelectMany(a => solid1.Boxes.Select(b => Box.Intersect(a, b))).Where(x => x is not null));
                case BooleanOperationsType.Union:
                    bool apart = solid0.Boxes.All(a => solid1.Boxes.All(b => !Box.Touches(a, b)));
                    if (apart || solid0.Boxes.Count == 0 || solid1.Boxes.Count == 0)
                    {
                        return new Solid(solid0.Boxes.Concat(solid1.Boxes));
                    }
                    // Revit returns the exact union, and this box can hold more. Unit cubes at
                    // (0,0,0)-(1,1,1) and (0.5,0.5,0.5)-(1.5,1.5,1.5) give a 1.5 ft box of 3.375
                    // ft³ here, while their true union holds 1.875 ft³.
                    return new Solid(new[] { Box.Bounds(solid0.Boxes.Concat(solid1.Boxes)) });
                default:
                    throw new ArgumentOutOfRangeException(nameof(booleanType));
            }
        }
    }

    public enum BooleanOperationsType
    {
        Union = 0,
        Intersect = 2,
    }

    /// <summary>An axis-aligned box used by the stand-in's geometry (not part of Revit's API).</summary>
    internal sealed class Box
    {
        private Box(double[] min, double[] max)
        {
            MinValues = min;
            MaxValues = max;
        }

        internal double[] MinValues { get; }

        internal double[] MaxValues { get; }

        internal XYZ Min => new XYZ(MinValues[0], MinValues[1], MinValues[2]);

        internal XYZ Max => new XYZ(MaxValues[0], MaxValues[1], MaxValues[2]);

        internal double Volume => Size(0) * Size(1) * Size(2);

        internal double SurfaceArea => 2 * (Size(0) * Size(1) + Size(1) * Size(2) + Size(2) * Size(0));

        private double Size(int axis)
        {
            return Math.Max(0, MaxValues[axis] - MinValues[axis]);
        }

        /// <summary>The box spanned by two corners, in any order.</summary>
        internal static Box FromPoints(XYZ a, XYZ b)
        {
            return new Box(
                new[] { Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z) },
                new[] { Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z) });
        }

        internal static Box Bounds(IEnumerable<Box> boxes)
        {
            var list = boxes.ToList();
            return new Box(
                Enumerable.Range(0, 3).Select(i => list.Min(x => x.MinValues[i])).ToArray(),
                Enumerable.Range(0, 3).Select(i => list.Max(x => x.MaxValues[i])).ToArray());
        }

        internal Box Grow(double delta)
        {
            return new Box(MinValues.Select(x => x - delta).ToArray(), MaxValues.Select(x => x + delta).ToArray());
        }

        internal Box Translate(XYZ vector)
        {
            var offset = new[] { vector.X, vector.Y, vector.Z };
            return new Box(MinValues.Select((x, i) => x + offset[i]).ToArray(), MaxValues.Select((x, i) => x + offset[i]).ToArray());
        }

        /// <summary>Closed boxes meet (touching counts), within 1e-9 ft.</summary>
        internal static bool Touches(Box a, Box b)
        {
            const double epsilon = 1e-9;
            for (int i = 0; i < 3; i++)
            {
                if (a.MinValues[i] > b.MaxValues[i] + epsilon || b.MinValues[i] > a.MaxValues[i] + epsilon)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The boxes share a positive volume (more than 1e-9 ft on every axis).</summary>
        internal static bool Overlaps(Box a, Box b)
        {
            const double epsilon = 1e-9;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Min(a.MaxValues[i], b.MaxValues[i]) - Math.Max(a.MinValues[i], b.MinValues[i]) <= epsilon)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The common box, or null when the boxes share no volume.</summary>
        internal static Box Intersect(Box a, Box b)
        {
            if (!Overlaps(a, b))
            {
                return null;
            }
            return new Box(
                Enumerable.Range(0, 3).Select(i => Math.Max(a.MinValues[i], b.MinValues[i])).ToArray(),
                Enumerable.Range(0, 3).Select(i => Math.Min(a.MaxValues[i], b.MaxValues[i])).ToArray());
        }
    }
}
