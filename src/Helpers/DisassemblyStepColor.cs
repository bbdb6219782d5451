/*
 * Maps a count of disassembly steps to one of nine fixed Revit colors, running from green for few
 * steps through yellow to red for many. The colors are shared static properties, and GetColor is
 * an instance method that picks among them with a single switch.
 */
using Autodesk.Revit.DB;

namespace ReversibleBIMModule.Helpers
{
    // Class get color base on disassembly step value
    class DisassemblyStepColor
    {
        public static Color Color09 { get; } = new Color(101, 189, 99);
        public static Color Color08 { get; } = new Color(167, 218, 106);
        public static Color Color07 { get; } = new Color(217, 239, 139);
        public static Color Color06 { get; } = new Color(255, 255, 105);
        public static Color Color05 { get; } = new Color(254, 224, 139);
        public static Color Color04 { get; } = new Color(254, 174, 97);
        public static Color Color03 { get; } = new Color(245, 108, 67);
        public static Color Color02 { get; } = new Color(219, 75, 39);
        public static Color Color01 { get; } = new Color(219, 48, 39);

        /// <summary>
        /// Counts 0 to 2 give Color09, and higher counts step down to Color01. The default also
        /// catches anything above 15 and any negative count, so 11 gives Color03 while 16 and -1
        /// both give Color01.
        /// </summary>
        public Color GetColor(int numberOfSteps)
        {
            switch (numberOfSteps)
            {
                case 1:
                case 2:
                case 0:
                    return Color09;
                case 3:
                    return Color08;
                case 4:
                case 5:
                    return Color07;
                case 6:
                    return Color06;
                case 7:
                    return Color05;
                case 8:
                case 9:
                    return Color04;
                case 10:
                case 11:
                case 12:
                    return Color03;
                case 13:
                case 14:
                case 15:
                    return Color02;
                default:
                    return Color01;
            }
        }

    }
}
