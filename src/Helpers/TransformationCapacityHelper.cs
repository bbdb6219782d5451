/*
 * Reads two measures from the Revit document in a RevitModelData: the longest path-of-travel line
 * in metres, and the smallest clear storey height in millimetres. Both public methods return -1
 * when the model lacks the data, meaning no path lines or fewer than two levels. A clear height is
 * the elevation gap between a level and the one below it, minus the thickness of a floor that
 * depends on the upper level.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReversibleBIMModule.Helpers
{
    internal static class TransformationCapacityHelper
    {
        #region Public Methods

        public static double GetLongestPathOfTravel(RevitModelData revitModelData)
        {
            var pathsOfTravel = new FilteredElementCollector(revitModelData.RvtDocument)
                        .OfCategory(BuiltInCategory.OST_PathOfTravelLines).ToElements();

            if (pathsOfTravel is null || pathsOfTravel.Count == 0)
            {
                return -1;
            }

            // The length parameter is in Revit internal units (feet), so Max is taken before
            // converting; for example, 32.8 ft becomes about 10 m.
            return UnitUtils.ConvertFromInternalUnits(pathsOfTravel.Max(x => x.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble()), UnitTypeId.Meters);
        }

        public static double GetLevelHeight(RevitModelData revitModelData)
        {
            var levels = new FilteredElementCollector(revitModelData.RvtDocument)
                            .OfCategory(BuiltInCategory.OST_Levels)
                            .WhereElementIsNotElementType().Cast<Level>()
                            .ToList();

            if (levels is null || levels.Count <= 1)
            {
                return -1;
            }

            // Min picks the lowest storey clearance across the building.
            return GetLevelsHeightsInMillimetres(levels).Min();
        }

        #endregion Public Methods

        #region Private Methods

        private static List<double> GetLevelsHeightsInMillimetres(List<Level> levels)
        {
            if (levels is null || levels.Count <= 1)
            {
                return new List<double>();
            }

            var levelsRevHeights = new List<double>();

            // Sorting by elevation pairs each level with the one directly below it.
            var sortedLevels = levels.OrderBy(x => x.Elevation).ToArray();

            var prevLevelElevation = sortedLevels[0].Elevation;
            foreach (var level in sortedLevels.Skip(1))
            {
                // Example: levels at 0 and 3.5 m with a 0.25 m floor on the upper level give 3.25
                // m, which is stored as 3250 mm.
                var height = level.Elevation - prevLevelElevation - level.GetFloorThickness();
                levelsRevHeights.Add(UnitUtils.ConvertFromInternalUnits(height, UnitTypeId.Millimeters));

                prevLevelElevation = level.Elevation;
            }

            return levelsRevHeights;
        }

        // returns approximation of level height
        private static double GetLevelHeight(List<Level> levels)
        {
            if (levels is null || levels.Count <= 1)
            {
                return -1;
            }

            var heights = GetLevelsHeightsInMillimetres(levels);

            // The list is in elevation order, not sorted by height, so this takes the middle
            // storey's value; with two levels it takes index 0.
            return heights[heights.Count / 2];
        }

        /// <summary>
        /// Returns the thickness of the first dependent floor whose name contains "Load-bearing",
        /// in internal units, or 0 when none match.
        /// </summary>
        private static double GetFloorThickness(this Level level)
        {
            var dependentIds = level.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_Floors));
            foreach (var id in dependentIds)
            {
                using (var element = level.Document.GetElement(id))
                {
                    if (element is null)
                    {
                        continue;
                    }
                    if (element.Name.Contains("Load-bearing"))
                    {
                        return element.get_Parameter(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM).AsDouble();
                    }
                }
            }

            return 0;
        }

        #endregion Private Methods
    }
}
