/*
 * Maps a total reuse potential given in tenths, from 0.1 to 1, to one of ten colors. Three of
 * these colors are copied from the connection subtype color table for classes 1, 2 and 4. Any
 * other value throws an exception that names the value and the element's id.
 */
using Autodesk.Revit.DB;
using RbmCommon.Models;
using System;

namespace ReversibleBIMModule.Helpers
{
    static class TotalReusePotentialColorHelper
    {
        /// <summary>
        /// Color10 is the only public field, and unlike the others it is not hidden from other
        /// classes.
        /// </summary>
        public static Color Color10 = new Color(30, 255, 0);
        private static Color Color09 = new Color(130, 255, 0);
        private static Color Color05 = new Color(255, 255, 0);
        /// <summary>
        /// Indexes 0, 1 and 2 of the Class_4 byte triple are passed as red, green and blue. This
        /// makes the 0.4 level match that connection class's color.
        /// </summary>
        private static Color Color04 = new Color(
            ConnectionSubTypesColors.ConnectionColorAsRGBBytes[ConnectionSubType.Class_4][0],
            ConnectionSubTypesColors.ConnectionColorAsRGBBytes[ConnectionSubType.Class_4][1],
            ConnectionSubTypesColors.ConnectionColorAsRGBBytes[ConnectionSubType.Class_4][2]);

        private static Color Color02 = new Color(
          ConnectionSubTypesColors.ConnectionColorAsRGBBytes[ConnectionSubType.Class_2][0],
          ConnectionSubTypesColors.ConnectionColorAsRGBBytes[ConnectionSubType.Class_2][1],
          ConnectionSubTypesColors.ConnectionColorAsRGBBytes[ConnectionSubType.Class_2][2]);

        private static Color Color01 = new Color(
          ConnectionSubTypesColors.ConnectionColorAsRGBBytes[ConnectionSubType.Class_1][0],
          ConnectionSubTypesColors.ConnectionColorAsRGBBytes[ConnectionSubType.Class_1][1],
          ConnectionSubTypesColors.ConnectionColorAsRGBBytes[ConnectionSubType.Class_1][2]);

        private static Color Color08 = new Color(167, 218, 106);
        private static Color Color07 = new Color(180, 255, 139);
        private static Color Color06 = new Color(255, 255, 105);
        private static Color Color03 = new Color(245, 108, 67);

        internal static Color GetReusePotentialColor(double value, ElementId elementId)
        {
            // Cases match by exact double equality, so the value must equal one of these literals
            // exactly. For example, 0.1 + 0.2 evaluates to 0.30000000000000004, matches no case
            // and throws.
            switch (value)
            {
                case 1d:
                    return Color10;
                case 0.9d:
                    return Color09;
                case 0.8d:
                    return Color08;
                case 0.7d:
                    return Color07;
                case 0.6d:
                    return Color06;
                case 0.5d:
                    return Color05;
                case 0.4d:
                    return Color04;
                case 0.3d:
                    return Color03;
                case 0.2d:
                    return Color02;
                case 0.1d:
                    return Color01;
                default:
                    // The message reads elementId.IntegerValue, so elementId must be non-null for
                    // the exception to be built.
                    throw new Exception(string.Format("Invalid total RP : {0};\nId: {1}", value, elementId.IntegerValue));
            }
        }
    }
}
