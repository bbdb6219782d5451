/*
 * Colours elements in the active Revit view with solid-fill graphic overrides. The colour comes
 * from data stored on each element: connection count, total reuse potential, assembly order,
 * disassembly steps or hazard type. Each public ColorBy method collects its elements and finds the
 * solid fill pattern once. It then opens one "RBM-ColorView" transaction and calls a matching
 * ColorElementBy method per element. Those methods give the colour to surface foreground, surface
 * background and projection lines, then set it as the element's override in the active view.
 * Because setting overrides changes the document, ColorElementBy methods must run inside an
 * already started transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RbmCommon.Models;
using RbmCommon;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Helpers
{
    internal class ColorViewHelper
    {
        #region Precise color decision helpers
        /// <summary>
        /// Shared colour-mapping helpers, one static instance each, used by the per-element methods
        /// so that every call maps the same value to the same colour.
        /// </summary>
        internal static ElementColorHelper ElementColorHelper = new ElementColorHelper();
        internal static DisassemblyStepColor DisassemblyStepColor = new DisassemblyStepColor();
        internal static HazardTypeColor HazardTypeColor = new HazardTypeColor();
        #endregion Precise color decision helpers

        /// <summary>
        /// Scans every FillPatternElement in the document and returns the Id of the first one whose
        /// pattern is a solid fill, in collector order; returns null when the document has no solid
        /// fill pattern.
        /// </summary>
        internal static ElementId GetSolidFillPatternId(RevitModelData revitModelData)
        {
            // The typed range variable casts each collected Element to FillPatternElement; the
            // class filter guarantees the cast holds.
            var fillPatternElementsList = (from FillPatternElement fillPatternElement in new FilteredElementCollector(revitModelData.RvtDocument).
                                                                            WherePasses(new ElementClassFilter(typeof(FillPatternElement))).ToElements()
                                           select fillPatternElement).ToList();
            ElementId solidFillPatternId = null;
            foreach (var fillPatternElement in fillPatternElementsList)
            {
                if (fillPatternElement.GetFillPattern().IsSolidFill)
                {
                    solidFillPatternId = fillPatternElement.Id;
                    break;
                }
            }
            return solidFillPatternId;
        }

        /// <summary>
        /// Maps the count to a colour and writes that one colour to all five override settings, so
        /// the element reads as a single flat colour. Setting the override replaces any earlier
        /// override on this element in the active view.
        /// </summary>
        internal static void ColorElementByConnectionCount(RevitModelData revitModelData, ElementId elementId, ElementId solidFillPatternId, int numberOfConnections)
        {
            using (OverrideGraphicSettings overPattern = new OverrideGraphicSettings())
            {
                var color = ElementColorHelper.GetColorByConnectionCount(numberOfConnections);
                overPattern.SetSurfaceForegroundPatternColor(color);
                overPattern.SetSurfaceBackgroundPatternColor(color);
                overPattern.SetSurfaceForegroundPatternId(solidFillPatternId);
                overPattern.SetSurfaceBackgroundPatternId(solidFillPatternId);
                overPattern.SetProjectionLineColor(color);

                // Overrides go to whichever view is active when the command runs, not to a view
                // passed in.
                revitModelData.RvtDocument.ActiveView.SetElementOverrides(elementId, overPattern);
            }
        }

        /// <summary>
        /// Same override pattern as the connection-count method, but the colour comes from the
        /// total reuse potential; the element Id is also handed to the colour helper.
        /// </summary>
        internal static void ColorElementByTotalRP(RevitModelData revitModelData, ElementId elementId, ElementId solidFillPatternId, double totalRP)
        {
            using (OverrideGraphicSettings overPattern = new OverrideGraphicSettings())
            {
                var color = TotalReusePotentialColorHelper.GetReusePotentialColor(totalRP, elementId);
                overPattern.SetSurfaceForegroundPatternColor(color);
                overPattern.SetSurfaceBackgroundPatternColor(color);
                overPattern.SetSurfaceForegroundPatternId(solidFillPatternId);
                overPattern.SetSurfaceBackgroundPatternId(solidFillPatternId);
                overPattern.SetProjectionLineColor(color);

                revitModelData.RvtDocument.ActiveView.SetElementOverrides(elementId, overPattern);
            }
        }

        /// <summary>
        /// Colours every physical element by its stored total reuse potential. It first checks that
        /// the connected-element count matches the assembled-element count. If they differ it
        /// warns, selects the offending elements and returns before any transaction opens.
        /// </summary>
        internal static void ColorByTotalRP(RevitModelData revitModelData)
        {
            if (!CommonRevitAPIMethods.IsEqualNumberOfConnectedAndElementsInAssembly(revitModelData))
            {
                MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Some smart message that will tell user that he needs to define all connections and to create assembly sequence for all elements");
                CommonRevitAPIMethods.SelectElementsInvalidForTotalRPCalculation(revitModelData);
                return;
            }


            var solidFillPatternId = GetSolidFillPatternId(revitModelData);

            var allPhysicalElements = CommonRevitAPIMethods.GetAllPhysicalElements(revitModelData.RvtDocument);

            using (Transaction t = new Transaction(revitModelData.RvtDocument, "RBM-ColorView"))
            {
                t.Start();
                foreach (var element in allPhysicalElements)
                {
                    // Elements without the total reuse potential parameter are skipped and keep
                    // their current look.
                    using (var param = element.get_Parameter(GlobalSettings.RbimTotalRpParameterGuid))
                    {
                        if (param == null)
                        {
                            continue;
                        }
                        // Rounds to one decimal with midpoint away from zero before choosing the
                        // colour, e.g. 0.25 becomes 0.3 (default banker's rounding would give
                        // 0.2).
                        ColorElementByTotalRP(revitModelData, element.Id, solidFillPatternId, Math.Round(param.AsDouble(), 1, MidpointRounding.AwayFromZero));
                    }

                }
                t.Commit();
            }
        }

        /// <summary>
        /// Colours one element from its assembly sequence number, using the same five-setting
        /// override as the other per-element methods.
        /// </summary>
        internal static void ColorElementByAssemblyNumber(RevitModelData revitModelData, ElementId elementId, ElementId solidFillPatternId, int assemblyNumber)
        {
            using (OverrideGraphicSettings overPattern = new OverrideGraphicSettings())
            {
                var color = ElementColorHelper.GetColorByAssemblySequence(assemblyNumber);
                overPattern.SetSurfaceForegroundPatternColor(color);
                overPattern.SetSurfaceBackgroundPatternColor(color);
                overPattern.SetSurfaceForegroundPatternId(solidFillPatternId);
                overPattern.SetSurfaceBackgroundPatternId(solidFillPatternId);
                overPattern.SetProjectionLineColor(color);

                revitModelData.RvtDocument.ActiveView.SetElementOverrides(elementId, overPattern);
            }
        }

        /// <summary>
        /// Colours one element from its disassembly step count via the shared DisassemblyStepColor
        /// helper.
        /// </summary>
        internal static void ColorElementByDisassemblyNumber(RevitModelData revitModelData, ElementId elementId, ElementId solidFillPatternId, int disassemblySteps)
        {
            using (OverrideGraphicSettings overPattern = new OverrideGraphicSettings())
            {
                var color = DisassemblyStepColor.GetColor(disassemblySteps);
                overPattern.SetSurfaceForegroundPatternColor(color);
                overPattern.SetSurfaceBackgroundPatternColor(color);
                overPattern.SetSurfaceForegroundPatternId(solidFillPatternId);
                overPattern.SetSurfaceBackgroundPatternId(solidFillPatternId);
                overPattern.SetProjectionLineColor(color);

                revitModelData.RvtDocument.ActiveView.SetElementOverrides(elementId, overPattern);
            }
        }

        /// <summary>
        /// Looks up the colour before building any override; a hazard type with no mapped colour
        /// leaves the element's existing override untouched.
        /// </summary>
        internal static void ColorElementByHazardType(RevitModelData revitModelData, ElementId elementId, ElementId solidFillPatternId, HazardType hazardType)
        {
            var color = HazardTypeColor.GetColor(hazardType);
            if (color == null)
            {
                return;
            }
            using (OverrideGraphicSettings overPattern = new OverrideGraphicSettings())
            {
                overPattern.SetSurfaceForegroundPatternColor(color);
                overPattern.SetSurfaceBackgroundPatternColor(color);
                overPattern.SetSurfaceForegroundPatternId(solidFillPatternId);
                overPattern.SetSurfaceBackgroundPatternId(solidFillPatternId);
                overPattern.SetProjectionLineColor(color);

                revitModelData.RvtDocument.ActiveView.SetElementOverrides(elementId, overPattern);
            }
        }

        /// <summary>
        /// Colours each element that has connection data by how many distinct non-floor,
        /// non-intermediary elements it connects to. Two sets built during the run record whether a
        /// connected Id was already classified. A neighbour shared by many elements is fetched and
        /// type-checked only once.
        /// </summary>
        public static void ColorByNumberOfConnections(RevitModelData revitModelData)
        {
            var solidFillPatternId = GetSolidFillPatternId(revitModelData);
            IReversibileModuleStorage<ReversibileModuleExStorage> exStorageHandler = new ElementExStorage();
            var listOfAllSchemaElements = exStorageHandler.GetElementsWithSchema(revitModelData);

            if (listOfAllSchemaElements.Count == 0)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "No elements found!\nPlease run command to detect connections first!");
                return;
            }
            // Intermediary types are keyed by the integer value of the type Id, matching the
            // lookup on connEl.GetTypeId() below.
            var intermediaryTypes = CommonRevitAPIMethods.GetIntermediaryTypes(revitModelData);
            var intermediaryConnectedIds = new HashSet<int>();
            var countedConnectedIds = new HashSet<int>();

            var connectionCount = 0;
            using (Transaction t = new Transaction(revitModelData.RvtDocument, "RBM-ColorView"))
            {
                t.Start();
                foreach (var elementId in listOfAllSchemaElements)
                {
                    using (var el = revitModelData.RvtDocument.GetElement(elementId))
                    {
                        var allConnections = exStorageHandler.GetAllConnectionsOnElement(el);
                        // Reset per element; the two Id sets are not reset, so classifications
                        // carry across elements.
                        connectionCount = 0;
                        foreach (var conn in allConnections)
                        {
                            // Connections stored with the FLOOR state are never counted.
                            if (conn.Value == (int)ConnectionState.FLOOR)
                            {
                                continue;
                            }
                            // Known intermediary neighbours are skipped without fetching the
                            // element again.
                            if (intermediaryConnectedIds.Contains(conn.Key))
                            {
                                continue;
                            }
                            // A neighbour already counted for an earlier element still counts for
                            // this one, only without a second lookup. Example: A links to wall B
                            // (counted, 1), to C whose type is intermediary (skipped) and to D
                            // with FLOOR state (skipped), so A gets count 1. A later element
                            // linked to B also counts B.
                            if (countedConnectedIds.Contains(conn.Key))
                            {
                                connectionCount++;
                                continue;
                            }
                            using (var connEl = revitModelData.RvtDocument.GetElement(new ElementId(conn.Key)))
                            {
                                if (connEl == null)
                                {
                                    // A stored Id that no longer resolves throws out of the loop
                                    // before Commit, so none of this run's overrides are
                                    // committed.
                                    throw new KeyNotFoundException();
                                }
                                if (intermediaryTypes.ContainsKey(connEl.GetTypeId().IntegerValue))
                                {
                                    intermediaryConnectedIds.Add(conn.Key);
                                }
                                else
                                {
                                    connectionCount++;
                                    countedConnectedIds.Add(conn.Key);
                                }
                            }
                        }
                        ColorViewHelper.ColorElementByConnectionCount(revitModelData, elementId, solidFillPatternId, connectionCount);
                    }
                }
                t.Commit();
            }
            // The collections are emptied after the commit; the method returns nothing, so they
            // are not used afterwards.
            listOfAllSchemaElements.Clear();
            intermediaryTypes.Clear();
            intermediaryConnectedIds.Clear();
            countedConnectedIds.Clear();

        }

        /// <summary>
        /// Colours every element that carries assembly data by its sequence number. It shows a
        /// message and does nothing when no element has that data.
        /// </summary>
        public static void ColorByAssemblySequence(RevitModelData revitModelData)
        {
            var solidFillPatternId = GetSolidFillPatternId(revitModelData);
            var assemblyElementsMatch = new AssemblyExStorage().GetElementsWithSchema(revitModelData);
            if (assemblyElementsMatch.Count == 0)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "No elements found!\nPlease define assembly sequence first!");
                return;
            }
            using (var tran = new Transaction(revitModelData.RvtDocument, "RBM-ColorView"))
            {
                tran.Start();
                foreach (var assemblyId in assemblyElementsMatch)
                {
                    using (var element = revitModelData.RvtDocument.GetElement(assemblyId))
                    {
                        // The sequence number is read from the element itself, so the element is
                        // fetched for each stored Id.
                        var order = AssemblySequenceHelper.GetAssemblySequenceNumber(element);
                        ColorViewHelper.ColorElementByAssemblyNumber(revitModelData, assemblyId, solidFillPatternId, order);
                    }
                }
                tran.Commit();
            }
        }

        /// <summary>
        /// Colours elements that carry assembly data by their disassembly step count. The whole run
        /// is all-or-nothing: one element with a missing value cancels every override made before
        /// it.
        /// </summary>
        public static void ColorByDisassemblySequence(RevitModelData revitModelData)
        {
            var solidFillPatternId = GetSolidFillPatternId(revitModelData);
            var assemblyElementsMatch = new AssemblyExStorage().GetElementsWithSchema(revitModelData);
            if (assemblyElementsMatch.Count == 0)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "No elements found!\nPlease define assembly sequence first!");
                return;
            }
            using (var tran = new Transaction(revitModelData.RvtDocument, "RBM-ColorView"))
            {
                tran.Start();

                foreach (var elementId in assemblyElementsMatch)
                {
                    using (var element = revitModelData.RvtDocument.GetElement(elementId))
                    {
                        var disassemblySteps = CommonRevitAPIMethods.GetDisassemblyStepNumber(element);
                        // -1 is the helper's marker for a missing or invalid step value.
                        if (disassemblySteps == -1)
                        {
                            MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Missing or invalid value!\nMissing or invalid value for \"RBIM Disassembly Steps\" parameter.\nPlease calculate disassembly steps first.\n");
                            // Rolling back undoes overrides already applied to earlier elements in
                            // this loop, then the method exits without committing.
                            tran.RollBack();
                            return;
                        }
                        ColorViewHelper.ColorElementByDisassemblyNumber(revitModelData, elementId, solidFillPatternId, disassemblySteps);
                    }
                }
                tran.Commit();
            }
        }

        /// <summary>
        /// Colours elements by hazard. It applies the same connected-versus-assembled guard as the
        /// reuse-potential view, then needs at least one element with connection data. Hazardous
        /// materials decide the colour first. Other elements are coloured only when a connection is
        /// at or above the intermediary state.
        /// </summary>
        public static void ColorByHazardType(RevitModelData revitModelData)
        {
            if (!CommonRevitAPIMethods.IsEqualNumberOfConnectedAndElementsInAssembly(revitModelData))
            {
                MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Some smart message that will tell user that he needs to define all connections and to create assembly sequence for all elements");
                CommonRevitAPIMethods.SelectElementsInvalidForTotalRPCalculation(revitModelData);
                return;
            }


            var solidFillPatternId = GetSolidFillPatternId(revitModelData);
            IReversibileModuleStorage<ReversibileModuleExStorage> exStorageHandler = new ElementExStorage();
            var listOfAllSchemaElements = exStorageHandler.GetElementsWithSchema(revitModelData);

            if (listOfAllSchemaElements.Count == 0)
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "No elements found!\nPlease run command to detect connections first!");
                return;
            }
            var materialsPerType = CommonRevitAPIMethods.GetMaterialsPerType(revitModelData);
            using (var tran = new Transaction(revitModelData.RvtDocument, "RBM-ColorView"))
            {
                tran.Start();
                foreach (var elementId in listOfAllSchemaElements)
                {
                    using (var element = revitModelData.RvtDocument.GetElement(elementId))
                    {
                        // Elements whose type is not in the material map are skipped entirely,
                        // including the connection check.
                        if (!materialsPerType.ContainsKey(element.GetTypeId().IntegerValue))
                        {
                            continue;
                        }
                        // A type without an RBIM material has a null entry and is coloured by its connections.
                        var material = materialsPerType[element.GetTypeId().IntegerValue];
                        // Comparing the nullable result with true treats a null material the same
                        // as a non-hazardous one.
                        if (material?.IsHazardousMaterial == true)
                        {
                            switch (material.GetMaterialHazardType())
                            {
                                // Both vapour hazard kinds are drawn with the VapourRecover
                                // colour, so they look the same in the view.
                                case HazardType.VapourRecover:
                                case HazardType.VapourDispense:
                                    ColorViewHelper.ColorElementByHazardType(revitModelData, elementId, solidFillPatternId, HazardType.VapourRecover);
                                    break;
                                case HazardType.Chemical:
                                    ColorViewHelper.ColorElementByHazardType(revitModelData, elementId, solidFillPatternId, HazardType.Chemical);
                                    break;
                            }
                            // Any hazardous element skips the connection check, even when its
                            // hazard type matches no case above and it stays uncoloured.
                            continue;
                        }
                        var existingConnections = exStorageHandler.GetExistingConnectionsOnElement(element);
                        // Relies on the numeric order of ConnectionState: every state whose value
                        // is at or above INTERMEDIARY triggers the OtherDispatch colour.
                        if (existingConnections.Values.Any(x => x >= (int)ConnectionState.INTERMEDIARY))
                        {
                            ColorViewHelper.ColorElementByHazardType(revitModelData, elementId, solidFillPatternId, HazardType.OtherDispatch);
                        }
                    }
                }
                tran.Commit();
            }
        }
    }
}
