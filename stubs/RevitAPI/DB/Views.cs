// Stand-in for Revit's API (RevitAPI.dll): views with their graphic overrides, colours and the
// window rectangle. Views keep copies of the overrides they are given so tests can read them back.

using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        private readonly Dictionary<int, OverrideGraphicSettings> overrides = new Dictionary<int, OverrideGraphicSettings>();

        /// <summary>Stand-in only: creates a view of that type (documents already hold a 3D view).</summary>
        public View(Document document, ViewType viewType, string name)
            : base(document, BuiltInCategory.OST_Views, null, null, null, name)
        {
            ViewType = viewType;
        }

        public ViewType ViewType { get; }

        /// <summary>Keeps a copy of the settings for the element; needs an open transaction.</summary>
        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings)
        {
            if (elementId is null)
            {
                throw new ArgumentNullException(nameof(elementId));
            }
            if (overrideGraphicSettings is null)
            {
                throw new ArgumentNullException(nameof(overrideGraphicSettings));
            }
            int key = elementId.IntegerValue;
            bool had = overrides.TryGetValue(key, out OverrideGraphicSettings previous);
            Document.RecordChange(() =>
            {
                if (had)
                {
                    overrides[key] = previous;
                }
                else
                {
                    overrides.Remove(key);
                }
            });
            overrides[key] = new OverrideGraphicSettings(overrideGraphicSettings);
        }

        /// <summary>A copy of the element's settings; empty settings when it has none.</summary>
        public OverrideGraphicSettings GetElementOverrides(ElementId elementId)
        {
            if (elementId is not null && overrides.TryGetValue(elementId.IntegerValue, out OverrideGraphicSettings settings))
            {
                return new OverrideGraphicSettings(settings);
            }
            return new OverrideGraphicSettings();
        }
    }

    public class View3D : View
    {
        /// <summary>Stand-in only: creates a 3D view.</summary>
        public View3D(Document document, string name)
            : base(document, ViewType.ThreeD, name)
        {
        }

        /// <summary>Needs an open transaction; the stand-in draws no view, so the box is not kept.</summary>
        public void SetSectionBox(BoundingBoxXYZ boundingBoxXYZ)
        {
            if (boundingBoxXYZ is null)
            {
                throw new ArgumentNullException(nameof(boundingBoxXYZ));
            }
            Document.EnsureModifiable();
        }
    }

    public enum ViewType
    {
        ThreeD = 3,
    }

    /// <summary>
    /// Graphic overrides of an element in a view. Unset colours read as null, unset pattern ids as
    /// InvalidElementId. Dispose does nothing.
    /// </summary>
    public class OverrideGraphicSettings : IDisposable
    {
        public OverrideGraphicSettings()
        {
        }

        public OverrideGraphicSettings(OverrideGraphicSettings other)
        {
            if (other is null)
            {
                throw new ArgumentNullException(nameof(other));
            }
            SurfaceForegroundPatternColor = other.SurfaceForegroundPatternColor;
            SurfaceBackgroundPatternColor = other.SurfaceBackgroundPatternColor;
            SurfaceForegroundPatternId = other.SurfaceForegroundPatternId;
            SurfaceBackgroundPatternId = other.SurfaceBackgroundPatternId;
            ProjectionLineColor = other.ProjectionLineColor;
        }

        public Color SurfaceForegroundPatternColor { get; private set; }

        public Color SurfaceBackgroundPatternColor { get; private set; }

        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;

        public ElementId SurfaceBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;

        public Color ProjectionLineColor { get; private set; }

        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color)
        {
            SurfaceForegroundPatternColor = color;
            return this;
        }

        public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color color)
        {
            SurfaceBackgroundPatternColor = color;
            return this;
        }

        /// <summary>Keeps the id as given (the add-in may pass null when there is no solid fill).</summary>
        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId fillPatternId)
        {
            SurfaceForegroundPatternId = fillPatternId;
            return this;
        }

        public OverrideGraphicSettings SetSurfaceBackgroundPatternId(ElementId fillPatternId)
        {
            SurfaceBackgroundPatternId = fillPatternId;
            return this;
        }

        public OverrideGraphicSettings SetProjectionLineColor(Color color)
        {
            ProjectionLineColor = color;
            return this;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>An RGB colour.</summary>
    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }

        public byte Green { get; }

        public byte Blue { get; }

        public override string ToString()
        {
            return "(" + Red + ", " + Green + ", " + Blue + ")";
        }
    }

    /// <summary>A window rectangle in screen pixels.</summary>
    public class Rectangle
    {
        public Rectangle(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public Rectangle(Rectangle other)
            : this(other.Left, other.Top, other.Right, other.Bottom)
        {
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }
    }
}
