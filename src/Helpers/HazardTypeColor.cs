/*
 * Maps a hazard type to one of three fixed colors, red, orange or yellow, or to no color for None.
 * Several hazard types share each color.
 */
using Autodesk.Revit.DB;
using RbmCommon.Models;
using System;

namespace ReversibleBIMModule.Helpers
{
    class HazardTypeColor
    {
        public static Color Red { get; } = new Color(255, 0, 0);
        public static Color Orange { get; } = new Color(244, 109, 67);
        public static Color Yellow { get; } = new Color(255, 255, 0);

        public Color GetColor(HazardType hazardType)
        {
            switch (hazardType)
            {
                // Callers get null rather than a color for HazardType.None and must handle that
                // case themselves.
                case HazardType.None:
                    return null;
                // Asbestos, radioactivity and vapour hazards share red.
                case HazardType.Asbestos:
                case HazardType.Radioaktivity:
                case HazardType.VapourRecover:
                    return Red;
                case HazardType.Mold:
                case HazardType.OtherDispatch:
                    return Orange;
                case HazardType.OtherChemicals:
                case HazardType.Chemical:
                    return Yellow;
                // Any value not listed, including an integer cast to HazardType outside the named
                // members, throws instead of receiving a color.
                default:
                    throw new NotImplementedException("New Hazard type added! Fix this!");
            }
        }

    }
}
