/*
 * Fills the base class's red, green, yellow and orange color slots with Revit colors built from
 * the base class's shade tuples.
 */
using Autodesk.Revit.DB;
using RbmCommon.Interfaces;
using RbmCommon.Models;

namespace ReversibleBIMModule.Helpers
{
    class ElementColorHelper : RBMElementColor<Color>
    {
        /// <summary>
        /// Runs once, before an ElementColorHelper is first created. Item1 to Item3 become the red,
        /// green and blue arguments.
        /// </summary>
        static ElementColorHelper()
        {
            RedColor = new Color(RedShade.Item1, RedShade.Item2, RedShade.Item3);
            GreenColor = new Color(GreenShade.Item1, GreenShade.Item2, GreenShade.Item3);
            YellowColor = new Color(YellowShade.Item1, YellowShade.Item2, YellowShade.Item3);
            OrangeColor = new Color(OrangeShade.Item1, OrangeShade.Item2, OrangeShade.Item3);
        }
    }
}
