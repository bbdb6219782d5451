/*
 * Scores how well a design suits three uses (office, housing and education) under several numbered
 * rules. Each rule maps a label string, and for most rules a number (span, depth, distance or
 * height), onto a fixed score from 0.1 to 0.9, or 0 when nothing matches. Each rule has one
 * scoring method per use and a Results_Rule method that calls all three and returns them in an
 * array ordered office, housing, education. The methods are static and keep no shared state, so
 * they can be called in any order. Any input string that matches no label, including null, scores
 * 0.
 */
#region Namespaces
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ReversibleBIMModule;
using RbmDataExporter;
using RbmCommon;
using Autodesk.Revit.UI.Selection;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using ReversibleBIMModule.TC;
#endregion // END OF Namespaces

namespace ReversibleBIMModule.TC
{
    /// <summary>
    /// Holds only static methods and no fields, so every result depends only on the arguments
    /// passed in.
    /// </summary>
    internal static class TransformationCapacityRulesHelper
    {
        // Schematic Design - Design Intent - rule 1
        public static double Housing_Rule1_TypeOfStructure(string structureType, double structuralSpanMillimeters)
        {
            // Scores housing for rule 1 from the span in millimetres. It first matches the
            // structure type by exact, case-sensitive equality, then walks ascending span bands
            // and returns at the first upper bound the span falls below. Example: a cross-wall
            // span of 6000 mm fails the 4200 and 5400 tests, falls below 7200 and scores 0.7. The
            // last test in each ladder catches every span at or past the previous bound, here 8000
            // mm or more.
            if (structureType == "cross-wall structure")
            {
                // building span < 4.2 m
                if (structuralSpanMillimeters < 4200)
                    return 0.3;
                else if (structuralSpanMillimeters < 5400)
                    return 0.3;
                else if (structuralSpanMillimeters < 7200)
                    return 0.7;
                else if (structuralSpanMillimeters < 8000)
                    return 0.9;
                else if (structuralSpanMillimeters > 7999)
                    return 0.9;
            }
            else if (structureType == "post-and-beam structure")
            {
                // Housing post-and-beam scores 0.1 below 2400 mm, 0.3 below 3200, 0.5 below 4200,
                // and 0.9 for every span from 4200 mm up; for example, 3000 mm gives 0.3.
                if (structuralSpanMillimeters < 2400)
                    return 0.1;
                else if (structuralSpanMillimeters < 3200)
                    return 0.3;
                else if (structuralSpanMillimeters < 4200)
                    return 0.5;
                else if (structuralSpanMillimeters < 5400)
                    return 0.9;
                else if (structuralSpanMillimeters < 7200)
                    return 0.9;
                else if (structuralSpanMillimeters > 7199)
                    return 0.9;
            }
            else if (structureType == "load-bearing-façade structure")
            {
                // For housing, only the façade branch falls again after its peak: 9000 to under
                // 11000 mm scores 0.9, 11000 to under 16000 mm scores 0.8, and 16000 mm or more
                // drops to 0.3. The label contains the accented ç, so a "facade" spelling without
                // the accent matches nothing.
                if (structuralSpanMillimeters < 6000)
                    return 0.1;
                else if (structuralSpanMillimeters < 9000)
                    return 0.3;
                else if (structuralSpanMillimeters < 11000)
                    return 0.9;
                else if (structuralSpanMillimeters < 16000)
                    return 0.8;
                else if (structuralSpanMillimeters > 15999)
                    return 0.3;
            }

            // Reached when the type matches none of the three labels. A NaN span also ends here,
            // because it fails every comparison.
            return 0;
        }
        /// <summary>
        /// Office version of rule 1. It uses the same labels and band edges as housing but its own
        /// scores; for example, a cross-wall span of 6000 mm gives 0.5 here, against 0.7 for
        /// housing.
        /// </summary>
        public static double Office_Rule1_TypeOfStructure(string structureType, double structuralSpanMillimeters)
        {
            
            // Office cross-wall scores rise steadily: 0.1 below 4200 mm, 0.3 below 5400, 0.5 below
            // 7200, 0.7 below 8000 and 0.9 from 8000 mm up. The trailing else returns the same 0
            // as the final fall-through.
            if (structureType == "cross-wall structure")
            {
                // building span < 4.2 m
                if (structuralSpanMillimeters < 4200)
                    return 0.1;
                else if (structuralSpanMillimeters < 5400)
                    return 0.3;
                else if (structuralSpanMillimeters < 7200)
                    return 0.5;
                else if (structuralSpanMillimeters < 8000)
                    return 0.7;
                else if (structuralSpanMillimeters > 7999)
                    return 0.9;
                else
                    return 0;
            }
            else if (structureType == "post-and-beam structure")
            {
                // Office post-and-beam scores 0.1 below 3200 mm, 0.3 below 4200, 0.7 from 4200 to
                // under 7200, and 0.9 from 7200 mm up.
                if (structuralSpanMillimeters < 2400)
                    return 0.1;
                else if (structuralSpanMillimeters < 3200)
                    return 0.1;
                else if (structuralSpanMillimeters < 4200)
                    return 0.3;
                else if (structuralSpanMillimeters < 5400)
                    return 0.7;
                else if (structuralSpanMillimeters < 7200)
                    return 0.7;
                else if (structuralSpanMillimeters > 7199)
                    return 0.9;
                else
                    return 0;
            }
            else if (structureType == "load-bearing-façade structure")
            {
                // Office façade scores peak at 0.9 for 11000 to under 16000 mm and fall back to
                // 0.5 at 16000 mm or more.
                if (structuralSpanMillimeters < 6000)
                    return 0.1;
                else if (structuralSpanMillimeters < 9000)
                    return 0.5;
                else if (structuralSpanMillimeters < 11000)
                    return 0.7;
                else if (structuralSpanMillimeters < 16000)
                    return 0.9;
                else if (structuralSpanMillimeters > 15999)
                    return 0.5;
                else
                    return 0;
            }

            // Only an unmatched or null structure type reaches this line.
            return 0;
        }
        /// <summary>
        /// Education version of rule 1, with the same labels and bands. Short spans score lower
        /// here; for example, cross-wall below 5400 mm gives 0.1 where housing gives 0.3.
        /// </summary>
        public static double Education_Rule1_TypeOfStructure(string structureType, double structuralSpanMillimeters)
        {
            // Education cross-wall: 0.1 below 5400 mm, 0.3 below 7200, 0.7 below 8000 and 0.9 from
            // 8000 mm up. For example, 7500 mm gives 0.7.
            if (structureType == "cross-wall structure")
            {
                // building span < 4.2 m
                if (structuralSpanMillimeters < 4200)
                    return 0.1;
                else if (structuralSpanMillimeters < 5400)
                    return 0.1;
                else if (structuralSpanMillimeters < 7200)
                    return 0.3;
                else if (structuralSpanMillimeters < 8000)
                    return 0.7;
                else if (structuralSpanMillimeters > 7999)
                    return 0.9;
                else
                    return 0;
            }
            else if (structureType == "post-and-beam structure")
            {
                // Education post-and-beam stays at 0.1 for every span below 4200 mm, then climbs
                // to 0.5 below 5400, 0.7 below 7200 and 0.9 beyond.
                if (structuralSpanMillimeters < 2400)
                    return 0.1;
                else if (structuralSpanMillimeters < 3200)
                    return 0.1;
                else if (structuralSpanMillimeters < 4200)
                    return 0.1;
                else if (structuralSpanMillimeters < 5400)
                    return 0.5;
                else if (structuralSpanMillimeters < 7200)
                    return 0.7;
                else if (structuralSpanMillimeters > 7199)
                    return 0.9;
                else
                    return 0;
            }
            else if (structureType == "load-bearing-façade structure")
            {
                // Education façade example: 12000 mm passes the 6000, 9000 and 11000 tests and
                // scores 0.9. Spans of 16000 mm or more fall to 0.3.
                if (structuralSpanMillimeters < 6000)
                    return 0.1;
                else if (structuralSpanMillimeters < 9000)
                    return 0.1;
                else if (structuralSpanMillimeters < 11000)
                    return 0.5;
                else if (structuralSpanMillimeters < 16000)
                    return 0.9;
                else if (structuralSpanMillimeters > 15999)
                    return 0.3;
                else
                    return 0;
            }

            return 0;
        }
        /// <summary>
        /// Bundles rule 1 for all three uses: index 0 holds office, 1 housing and 2 education. This
        /// index order differs from the order the methods are declared in, so reordering the lines
        /// moves scores between uses. Example: cross-wall at 6000 mm gives {0.5, 0.7, 0.3}.
        /// </summary>
        public static double[] Results_Rule1(string structureType, double structuralSpanMillimeters)
        {
            double[] values = new double[3];
            values[0] = Office_Rule1_TypeOfStructure(structureType, structuralSpanMillimeters); // office
            values[1] = Housing_Rule1_TypeOfStructure(structureType, structuralSpanMillimeters);
            values[2] = Education_Rule1_TypeOfStructure(structureType, structuralSpanMillimeters);

            return values;
        }

        // Schematic design - Design intent
        // rule 2 - buildings typology
        public static double Housing_Rule2_BuildingsTypology(string buildingsTypology, double buildingDepthMeters, double atriumDepthMeters = 0)
        {
            // Depths here are in metres, unlike the millimetre spans of rule 1. The net depth
            // subtracts the atrium depth, which is 0 when omitted, and only the typology 4.x
            // branches read it. Typologies 1 to 3 compare the raw building depth instead. Example:
            // 20 m with a 3 m atrium scores 0.3 under typology 1 (20 is below 21) but 0.9 under
            // typology 4.1 (17 is below 18.2).
            double buildingDepth = buildingDepthMeters - atriumDepthMeters;

            // Typology labels must match exactly, including case and spacing.
            if (buildingsTypology == "typology 1")
            {
                // Housing typology 1 peaks at 0.9 from 16.8 to under 19.6 m, then drops to 0.3
                // below 21 m. The last test catches every depth of 21 m or more and scores 0.1.
                if (buildingDepthMeters < 9.8)
                    return 0.3;
                else if (buildingDepthMeters < 11.2)
                    return 0.3;
                else if (buildingDepthMeters < 16.8)
                    return 0.5;
                else if (buildingDepthMeters < 18.2)
                    return 0.9;
                else if (buildingDepthMeters < 19.6)
                    return 0.9;
                else if (buildingDepthMeters < 21)
                    return 0.3;
                else if (buildingDepthMeters > 20.9)
                    return 0.1;
            }
            else if (buildingsTypology == "typology 2")
            {
                // Typology 2 uses wider bands. For example, 23 m passes the 13.3, 15.2 and 22.8
                // tests and scores 0.9 in the band from 22.8 to under 24.7 m.
                if (buildingDepthMeters < 13.3)
                    return 0.1;
                else if (buildingDepthMeters < 15.2)
                    return 0.3;
                else if (buildingDepthMeters < 22.8)
                    return 0.7;
                else if (buildingDepthMeters < 24.7)
                    return 0.9;
                else if (buildingDepthMeters < 26.6)
                    return 0.5;
                else if (buildingDepthMeters > 26.5)
                    return 0.1;
            }
            else if (buildingsTypology == "typology 3")
            {
                // Typology 3 bands sit at shallower depths: 0.7 from 7 to under 14.4 m, then 0.5
                // and 0.3 for deeper buildings.
                if (buildingDepthMeters < 6)
                    return 0.1;
                else if (buildingDepthMeters < 7)
                    return 0.3;
                else if (buildingDepthMeters < 10.8)
                    return 0.7;
                else if (buildingDepthMeters < 13.2)
                    return 0.7;
                else if (buildingDepthMeters < 14.4)
                    return 0.7;
                else if (buildingDepthMeters < 15.6)
                    return 0.5;
                else if (buildingDepthMeters > 15.5)
                    return 0.3;
            }
            else if (buildingsTypology == "typology 4.1")
            {
                // Same band edges and scores as typology 1, applied to the net depth after the
                // atrium.
                if (buildingDepth < 9.8)
                    return 0.3;
                else if (buildingDepth < 11.2)
                    return 0.3;
                else if (buildingDepth < 16.8)
                    return 0.5;
                else if (buildingDepth < 18.2)
                    return 0.9;
                else if (buildingDepth < 19.6)
                    return 0.9;
                else if (buildingDepth < 21)
                    return 0.3;
                else if (buildingDepth > 20.9)
                    return 0.1;
            }
            else if (buildingsTypology == "typology 4.2")
            {
                // Same table as typology 2, applied to the net depth.
                if (buildingDepth < 13.3)
                    return 0.1;
                else if (buildingDepth < 15.2)
                    return 0.3;
                else if (buildingDepth < 22.8)
                    return 0.7;
                else if (buildingDepth < 24.7)
                    return 0.9;
                else if (buildingDepth < 26.6)
                    return 0.5;
                 else if (buildingDepth > 26.5)
                    return 0.1;
            }
            else if (buildingsTypology == "typology 4.3")
            {
                // Same table as typology 3, applied to the net depth.
                if (buildingDepth < 6)
                    return 0.1;
                else if (buildingDepth < 7)
                    return 0.3;
                else if (buildingDepth < 10.8)
                    return 0.7;
                else if (buildingDepth < 13.2)
                    return 0.7;
                else if (buildingDepth < 14.4)
                    return 0.7;
                else if (buildingDepth < 15.6)
                    return 0.5;
                else if (buildingDepth > 15.5)
                    return 0.3;
            }

            // An unknown typology label, a null label, or a NaN depth ends here with 0.
            return 0;
        }
        /// <summary>
        /// Office version of rule 2. It subtracts the atrium the same way, and again only for the
        /// 4.x typologies.
        /// </summary>
        public static double Office_Rule2_BuildingsTypology(string buildingsTypology, double buildingDepthMeters, double atriumDepthMeters = 0)
        {
            double buildingDepth = buildingDepthMeters - atriumDepthMeters;

            if (buildingsTypology == "typology 1")
            {
                // Office typology 1 gives 0.5 for any depth below 16.8 m, 0.7 below 18.2, and
                // peaks at 0.9 from 18.2 to under 19.6 m.
                if (buildingDepthMeters < 9.8)
                    return 0.5;
                else if (buildingDepthMeters < 11.2)
                    return 0.5;
                else if (buildingDepthMeters < 16.8)
                    return 0.5;
                else if (buildingDepthMeters < 18.2)
                    return 0.7;
                else if (buildingDepthMeters < 19.6)
                    return 0.9;
                else if (buildingDepthMeters < 21)
                    return 0.5;
                else if (buildingDepthMeters > 20.9)
                    return 0.3;
            }
            else if (buildingsTypology == "typology 2")
            {
                // Office typology 2 peaks earlier than housing: 0.9 from 15.2 to under 22.8 m,
                // then 0.5 up to 26.6 m, and 0.3 beyond.
                if (buildingDepthMeters < 13.3)
                    return 0.3;
                else if (buildingDepthMeters < 15.2)
                    return 0.5;
                else if (buildingDepthMeters < 22.8)
                    return 0.9;
                else if (buildingDepthMeters < 24.7)
                    return 0.5;
                else if (buildingDepthMeters < 26.6)
                    return 0.5;
                else if (buildingDepthMeters > 26.5)
                    return 0.3;
            }
            else if (buildingsTypology == "typology 3")
            {
                // Office typology 3 gives 0.9 across the whole range from 7 to under 14.4 m.
                if (buildingDepthMeters < 6)
                    return 0.1;
                else if (buildingDepthMeters < 7)
                    return 0.3;
                else if (buildingDepthMeters < 10.8)
                    return 0.9;
                else if (buildingDepthMeters < 13.2)
                    return 0.9;
                else if (buildingDepthMeters < 14.4)
                    return 0.9;
                else if (buildingDepthMeters < 15.6)
                    return 0.5;
                else if (buildingDepthMeters > 15.5)
                    return 0.3;
            }
            else if (buildingsTypology == "typology 4.1")
            {
                // Net-depth copy of office typology 1. For example, 21 m minus a 2 m atrium gives
                // 19 m, which falls below 19.6 and scores 0.9.
                if (buildingDepth < 9.8)
                    return 0.5;
                else if (buildingDepth < 11.2)
                    return 0.5;
                else if (buildingDepth < 16.8)
                    return 0.5;
                else if (buildingDepth < 18.2)
                    return 0.7;
                else if (buildingDepth < 19.6)
                    return 0.9;
                else if (buildingDepth < 21)
                    return 0.5;
                else if (buildingDepth > 20.9)
                    return 0.3;
            }
            else if (buildingsTypology == "typology 4.2")
            {
                // Net-depth copy of office typology 2.
                if (buildingDepth < 13.3)
                    return 0.3;
                else if (buildingDepth < 15.2)
                    return 0.5;
                else if (buildingDepth < 22.8)
                    return 0.9;
                else if (buildingDepth < 24.7)
                    return 0.5;
                else if (buildingDepth < 26.6)
                    return 0.5;
                else if (buildingDepth > 26.5)
                    return 0.3;
            }
            else if (buildingsTypology == "typology 4.3")
            {
                // Net-depth copy of office typology 3.
                if (buildingDepth < 6)
                    return 0.1;
                else if (buildingDepth < 7)
                    return 0.3;
                else if (buildingDepth < 10.8)
                    return 0.9;
                else if (buildingDepth < 13.2)
                    return 0.9;
                else if (buildingDepth < 14.4)
                    return 0.9;
                else if (buildingDepth < 15.6)
                    return 0.5;
                else if (buildingDepth > 15.5)
                    return 0.3;
            }

            return 0;
        }
        /// <summary>
        /// Education version of rule 2, with the same atrium handling and band edges but its own
        /// scores.
        /// </summary>
        public static double Education_Rule2_BuildingsTypology(string buildingsTypology, double buildingDepthMeters, double atriumDepthMeters = 0)
        {
            double buildingDepth = buildingDepthMeters - atriumDepthMeters;

            if (buildingsTypology == "typology 1")
            {
                // Education typology 1 tops out at 0.7 from 18.2 to under 19.6 m and gives 0.3 for
                // every depth of 19.6 m and beyond.
                if (buildingDepthMeters < 9.8)
                    return 0.1;
                else if (buildingDepthMeters < 11.2)
                    return 0.3;
                else if (buildingDepthMeters < 16.8)
                    return 0.5;
                else if (buildingDepthMeters < 18.2)
                    return 0.5;
                else if (buildingDepthMeters < 19.6)
                    return 0.7;
                else if (buildingDepthMeters < 21)
                    return 0.3;
                else if (buildingDepthMeters > 20.9)
                    return 0.3;
            }
            else if (buildingsTypology == "typology 2")
            {
                // Education typology 2 scores 0.1 below 15.2 m and 0.7 from 15.2 to under 24.7 m,
                // then 0.3 below 26.6 m and 0.1 beyond.
                if (buildingDepthMeters < 13.3)
                    return 0.1;
                else if (buildingDepthMeters < 15.2)
                    return 0.1;
                else if (buildingDepthMeters < 22.8)
                    return 0.7;
                else if (buildingDepthMeters < 24.7)
                    return 0.7;
                else if (buildingDepthMeters < 26.6)
                    return 0.3;
                else if (buildingDepthMeters > 26.5)
                    return 0.1;
            }
            else if (buildingsTypology == "typology 3")
            {
                // Education typology 3 reaches 0.9 only from 10.8 to under 14.4 m; office already
                // gives 0.9 from 7 m.
                if (buildingDepthMeters < 6)
                    return 0.1;
                else if (buildingDepthMeters < 7)
                    return 0.1;
                else if (buildingDepthMeters < 10.8)
                    return 0.3;
                else if (buildingDepthMeters < 13.2)
                    return 0.9;
                else if (buildingDepthMeters < 14.4)
                    return 0.9;
                else if (buildingDepthMeters < 15.6)
                    return 0.5;
                else if (buildingDepthMeters > 15.5)
                    return 0.3;
            }
            else if (buildingsTypology == "typology 4.1")
            {
                // Net-depth copy of education typology 1.
                if (buildingDepth < 9.8)
                    return 0.1;
                else if (buildingDepth < 11.2)
                    return 0.3;
                else if (buildingDepth < 16.8)
                    return 0.5;
                else if (buildingDepth < 18.2)
                    return 0.5;
                else if (buildingDepth < 19.6)
                    return 0.7;
                else if (buildingDepth < 21)
                    return 0.3;
                else if (buildingDepth > 20.9)
                    return 0.3;
            }
            else if (buildingsTypology == "typology 4.2")
            {
                // Net-depth copy of education typology 2.
                if (buildingDepth < 13.3)
                    return 0.1;
                else if (buildingDepth < 15.2)
                    return 0.1;
                else if (buildingDepth < 22.8)
                    return 0.7;
                else if (buildingDepth < 24.7)
                    return 0.7;
                else if (buildingDepth < 26.6)
                    return 0.3;
                else if (buildingDepth > 26.5)
                    return 0.1;
            }
            else if (buildingsTypology == "typology 4.3")
            {
                // Net-depth copy of education typology 3.
                if (buildingDepth < 6)
                    return 0.1;
                else if (buildingDepth < 7)
                    return 0.1;
                else if (buildingDepth < 10.8)
                    return 0.3;
                else if (buildingDepth < 13.2)
                    return 0.9;
                else if (buildingDepth < 14.4)
                    return 0.9;
                else if (buildingDepth < 15.6)
                    return 0.5;
                else if (buildingDepth > 15.5)
                    return 0.3;
            }

            return 0;
        }
        /// <summary>
        /// Passes the same three arguments to every use, so an omitted atrium counts as 0 for all
        /// of them. The order is again office, housing, education. Example: typology 4.1 at 20 m
        /// with a 3 m atrium works on a net 17 m and gives {0.7, 0.9, 0.5}.
        /// </summary>
        public static double[] Results_Rule2(string buildingsTypology, double buildingDepthMeters, double atriumDepthMeters = 0)
        {
            double[] values = new double[3];
            values[0] = Office_Rule2_BuildingsTypology(buildingsTypology, buildingDepthMeters, atriumDepthMeters); // office
            values[1] = Housing_Rule2_BuildingsTypology(buildingsTypology, buildingDepthMeters, atriumDepthMeters);
            values[2] = Education_Rule2_BuildingsTypology(buildingsTypology, buildingDepthMeters, atriumDepthMeters);

            return values;
        }

        // rule 6 - distance to communication core
        public static double Housing_Rule6_DistanceToCommunicationCore(bool routesPlacedInSeparateFireCompartment, double maximumDistanceToCommunicationCoreMeters)
        {
            // Routes placed in a separate fire compartment score 0.9 whatever the distance.
            // Otherwise the maximum distance to the core must be strictly below 15 m to score 0.9,
            // so exactly 15 m scores 0.1.
            if (routesPlacedInSeparateFireCompartment)
                return 0.9;
            else if (maximumDistanceToCommunicationCoreMeters < 15)
                return 0.9;
            else
                return 0.1;
        }
        /// <summary>
        /// Identical logic and scores to the housing version of rule 6.
        /// </summary>
        public static double Office_Rule6_DistanceToCommunicationCore(bool routesPlacedInSeparateFireCompartment, double maximumDistanceToCommunicationCoreMeters)
        {
            if (routesPlacedInSeparateFireCompartment)
                return 0.9;
            else if (maximumDistanceToCommunicationCoreMeters < 15)
                return 0.9;
            else
                return 0.1;
        }
        /// <summary>
        /// Identical logic and scores to the housing and office versions of rule 6.
        /// </summary>
        public static double Education_Rule6_DistanceToCommunicationCore(bool routesPlacedInSeparateFireCompartment, double maximumDistanceToCommunicationCoreMeters)
        {
            if (routesPlacedInSeparateFireCompartment)
                return 0.9;
            else if (maximumDistanceToCommunicationCoreMeters < 15)
                return 0.9;
            else
                return 0.1;
        }
        /// <summary>
        /// All three entries are always equal, because the three rule 6 methods share one table.
        /// For example, no separate compartment and 20 m gives {0.1, 0.1, 0.1}.
        /// </summary>
        public static double[] Results_Rule6(bool routesPlacedInSeparateFireCompartment, double maximumDistanceToCommunicationCoreMeters)
        {
            double[] values = new double[3];
            values[0] = Office_Rule6_DistanceToCommunicationCore(routesPlacedInSeparateFireCompartment, maximumDistanceToCommunicationCoreMeters); // office
            values[1] = Housing_Rule6_DistanceToCommunicationCore(routesPlacedInSeparateFireCompartment, maximumDistanceToCommunicationCoreMeters);
            values[2] = Education_Rule6_DistanceToCommunicationCore(routesPlacedInSeparateFireCompartment, maximumDistanceToCommunicationCoreMeters);

            return values;
        }

        // rule 7 - communication core position
        public static double Housing_Rule7_CommunicationCorePosition(string location)
        {
            // The string switch matches the label exactly; null or any other text hits default and
            // scores 0. Housing rates a central communication core 0.6, higher than the 0.4 the
            // other two uses give.
            switch (location)
            {
                case "central":
                    return 0.6;
                case "peripheral":
                    return 0.9;
                case "off-centre":
                    return 0.7;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Office ranks a peripheral core (0.9) above off-centre (0.7) and central (0.4).
        /// </summary>
        public static double Office_Rule7_CommunicationCorePosition(string location)
        {
            switch (location)
            {
                case "central":
                    return 0.4;
                case "peripheral":
                    return 0.9;
                case "off-centre":
                    return 0.7;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Same scores as the office version of rule 7.
        /// </summary>
        public static double Education_Rule7_CommunicationCorePosition(string location)
        {
            switch (location)
            {
                case "central":
                    return 0.4;
                case "peripheral":
                    return 0.9;
                case "off-centre":
                    return 0.7;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Example: "central" gives {0.4, 0.6, 0.4} in office, housing, education order.
        /// </summary>
        public static double[] Results_Rule7(string location)
        {
            double[] values = new double[3];
            values[0] = Office_Rule7_CommunicationCorePosition(location); // office
            values[1] = Housing_Rule7_CommunicationCorePosition(location);
            values[2] = Education_Rule7_CommunicationCorePosition(location);

            return values;
        }

        // rule 8 - service core position
        public static double Housing_Rule8_ServiceCorePosition(string location)
        {
            // The service core labels add a fourth, compound value for buildings with several
            // cores. It must match the full text, including the parenthesised part, and it scores
            // lowest of the matched labels: 0.3 for housing, against 0.5 for a central core.
            switch (location)
            {
                case "central":
                    return 0.5;
                case "peripheral":
                    return 0.9;
                case "off-centre":
                    return 0.7;
                case "central and off-centre (if multiple cores)":// whether central or off-centre isn't clear because there are multiple service cores
                    return 0.3;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Office scores a central service core 0.3 and the multi-core compound case 0.1.
        /// </summary>
        public static double Office_Rule8_ServiceCorePosition(string location)
        {
            switch (location)
            {
                case "central":
                    return 0.3;
                case "peripheral":
                    return 0.9;
                case "off-centre":
                    return 0.7;
                case "central and off-centre (if multiple cores)":// whether central or off-centre isn't clear because there are multiple service cores
                    return 0.1;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Same scores as the office version of rule 8.
        /// </summary>
        public static double Education_Rule8_ServiceCorePosition(string location)
        {
            switch (location)
            {
                case "central":
                    return 0.3;
                case "peripheral":
                    return 0.9;
                case "off-centre":
                    return 0.7;
                case "central and off-centre (if multiple cores)":// whether central or off-centre isn't clear because there are multiple service cores
                    return 0.1;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Example: "central" gives {0.3, 0.5, 0.3} in office, housing, education order.
        /// </summary>
        public static double[] Results_Rule8(string location)
        {
            double[] values = new double[3];
            values[0] = Office_Rule8_ServiceCorePosition(location); // office
            values[1] = Housing_Rule8_ServiceCorePosition(location);
            values[2] = Education_Rule8_ServiceCorePosition(location);

            return values;
        }

        // rule 13 - type of floor structure
        public static double Housing_Rule13_TypeOfFloorStructure(string floorStructure, double floorToFloorHeightMillimeters)
        {
            // Heights are floor-to-floor in millimetres. For both structural floor types the score
            // climbs through 0.1, 0.3, 0.5, 0.7 and 0.9 as height rises. Example: a solid floor at
            // 3450 mm passes the 3200 and 3400 tests, falls below 3500 and scores 0.5.
            if (floorStructure == "solid-floor structure")
            {
                if (floorToFloorHeightMillimeters < 3200)
                    return 0.1;
                else if (floorToFloorHeightMillimeters < 3400)
                    return 0.3;
                else if (floorToFloorHeightMillimeters < 3500)
                    return 0.5;
                else if (floorToFloorHeightMillimeters < 3600)
                    return 0.7;
                else if (floorToFloorHeightMillimeters > 3599)
                    return 0.9;
            }
            else if (floorStructure == "beam structure")
            {
                // A beam floor reaches each score 200 mm sooner than a solid floor; every height
                // from 3400 mm up gives 0.9.
                if (floorToFloorHeightMillimeters < 3000)
                    return 0.1;
                else if (floorToFloorHeightMillimeters < 3200)
                    return 0.3;
                else if (floorToFloorHeightMillimeters < 3300)
                    return 0.5;
                else if (floorToFloorHeightMillimeters < 3400)
                    return 0.7;
                else if (floorToFloorHeightMillimeters > 3399)
                    return 0.9;
            }
            else if (floorStructure == "provision of independent ventilation duct/area")
            {
                // This option tests only an upper limit: a height below 3600 mm scores 0.9.
                if (floorToFloorHeightMillimeters < 3600)
                    return 0.9;
            }

            return 0;
        }
        /// <summary>
        /// Office thresholds sit 300 mm above the housing ones for both floor types. For example, a
        /// solid floor at 3450 mm scores 0.1 here, against 0.5 for housing.
        /// </summary>
        public static double Office_Rule13_TypeOfFloorStructure(string floorStructure, double floorToFloorHeightMillimeters)
        {
            
            if (floorStructure == "solid-floor structure")
            {
                
                // An office solid floor reaches 0.9 at 3900 mm or more.
                if (floorToFloorHeightMillimeters < 3500)
                    return 0.1;
                else if (floorToFloorHeightMillimeters < 3700)
                    return 0.3;
                else if (floorToFloorHeightMillimeters < 3800)
                    return 0.5;
                else if (floorToFloorHeightMillimeters < 3900)
                    return 0.7;
                else if (floorToFloorHeightMillimeters > 3899)
                    return 0.9;
            }
            else if (floorStructure == "beam structure")
            {
              
                // An office beam floor reaches 0.9 at 3700 mm or more.
                if (floorToFloorHeightMillimeters < 3300)
                    return 0.1;
                else if (floorToFloorHeightMillimeters < 3500)
                    return 0.3;
                else if (floorToFloorHeightMillimeters < 3600)
                    return 0.5;
                else if (floorToFloorHeightMillimeters < 3700)
                    return 0.7;
                else if (floorToFloorHeightMillimeters > 3699)
                    return 0.9;
            }
            else if (floorStructure == "provision of independent ventilation duct/area")
            {
                
                // Same 3600 mm limit and 0.9 score as the housing version.
                if (floorToFloorHeightMillimeters < 3600)
                    return 0.9;
            }

            return 0;
        }
        /// <summary>
        /// Education thresholds sit another 100 mm above office. Solid floor bands end at 3600,
        /// 3800, 3900 and 4000 mm, and beam floor bands at 3400, 3600, 3700 and 3800 mm.
        /// </summary>
        public static double Education_Rule13_TypeOfFloorStructure(string floorStructure, double floorToFloorHeightMillimeters)
        {
            if (floorStructure == "solid-floor structure")
            {
                if (floorToFloorHeightMillimeters < 3600)
                    return 0.1;
                else if (floorToFloorHeightMillimeters < 3800)
                    return 0.3;
                else if (floorToFloorHeightMillimeters < 3900)
                    return 0.5;
                else if (floorToFloorHeightMillimeters < 4000)
                    return 0.7;
                else if (floorToFloorHeightMillimeters > 3999)
                    return 0.9;
            }
            else if (floorStructure == "beam structure")
            {
                if (floorToFloorHeightMillimeters < 3400)
                    return 0.1;
                else if (floorToFloorHeightMillimeters < 3600)
                    return 0.3;
                else if (floorToFloorHeightMillimeters < 3700)
                    return 0.5;
                else if (floorToFloorHeightMillimeters < 3800)
                    return 0.7;
                else if (floorToFloorHeightMillimeters > 3799)
                    return 0.9;
            }
            else if (floorStructure == "provision of independent ventilation duct/area")
            {
                // Same 3600 mm limit and 0.9 score as the housing and office versions.
                if (floorToFloorHeightMillimeters < 3600)
                    return 0.9;
            }

            return 0;
        }
        /// <summary>
        /// Example: a solid floor at 3450 mm gives {0.1, 0.5, 0.1} in office, housing, education
        /// order.
        /// </summary>
        public static double[] Results_Rule13(string floorStructure, double floorToFloorHeightMillimeters)
        {
            double[] values = new double[3];
            values[0] = Office_Rule13_TypeOfFloorStructure(floorStructure, floorToFloorHeightMillimeters); // office
            values[1] = Housing_Rule13_TypeOfFloorStructure(floorStructure, floorToFloorHeightMillimeters);
            values[2] = Education_Rule13_TypeOfFloorStructure(floorStructure, floorToFloorHeightMillimeters);

            return values;
        }
    }
}
