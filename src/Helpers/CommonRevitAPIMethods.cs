/*
 * Static Revit helpers that read RBIM shared parameters from model elements and their types, and
 * turn them into the RbmCommon models used by reports, exports and reuse-potential analysis. The
 * usual path loads an element from RevitModelData.RvtDocument and fills an ElementInfo through
 * GetElementInfo. It then adds type-level data from dictionaries keyed by type id, which
 * GetFunctionAndMaterialLookup and GetIntermediaryTypes build once per run. Connection data comes
 * from an IReversibileModuleStorage over extensible storage, and schema-based collectors count or
 * compare which elements carry connection and assembly-sequence entities. When an element lacks
 * required data, several methods make it the current UI selection before throwing or returning
 * null, so the user is shown the element in question. Other members classify elements as physical,
 * resolve level names, and drive the selection and section box of the active view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using RbmCommon;
using RbmCommon.UI.ViewModels;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ReversibleBIMModule.Helpers
{
    internal static class CommonRevitAPIMethods
    {

        /// <summary>
        /// Revit stores lengths in decimal feet, so one millimetre is 1/304.8 ft. Multiply a
        /// millimetre count by this to get internal units; for example, 10 mm becomes about 0.0328
        /// ft.
        /// </summary>
        internal const double ONE_MM = 0.0032808398950131233;
        /// <summary>
        /// GetLevelName tries these built-in parameters in this order when an element has no
        /// LevelId. The first one holding a valid ElementId supplies the level, so moving an entry
        /// changes which level wins for elements that carry several of them.
        /// </summary>
        private static BuiltInParameter[] levelParameters = new BuiltInParameter[]
        {
                BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM,
                BuiltInParameter.SCHEDULE_LEVEL_PARAM,
                BuiltInParameter.SCHEDULE_BASE_LEVEL_PARAM,
                BuiltInParameter.WALL_BASE_CONSTRAINT,
                BuiltInParameter.ROOF_LOWEST_LEVEL_PARAM,
                BuiltInParameter.NOT_OBSOLETE_ROOF_SCHEDULE_BASE_LEVEL_PARAM,
                BuiltInParameter.ROOF_BASE_LEVEL_PARAM,
                BuiltInParameter.WALL_HEIGHT_TYPE,
                BuiltInParameter.LEVEL_PARAM
        };

        #region Selection

        /// <summary>
        /// Resolves every id of the current UI selection into its Element, keeping the order given
        /// by GetSelectedElementIds, with one entry per selected id.
        /// </summary>
        internal static List<Element> GetSelectedElements(RevitModelData revitModelData)
        {
            List<ElementId> selectedElementIds = GetSelectedElementIds(revitModelData);
            List<Element> selectedElements = new List<Element>();
            foreach (ElementId selectedElementId in selectedElementIds)
            {
                selectedElements.Add(revitModelData.RvtDocument.GetElement(selectedElementId));
            }

            return selectedElements;
        }

        /// <summary>
        /// Same as GetSelectedElements, but drops elements that IsPhysicalElement rejects, so
        /// elements with no category or in an excluded category never reach callers.
        /// </summary>
        internal static List<Element> GetSelectedPhysicalElements(RevitModelData revitModelData)
        {
            List<ElementId> selectedElementIds = GetSelectedElementIds(revitModelData);
            List<Element> selectedElements = new List<Element>();
            foreach (ElementId selectedElementId in selectedElementIds)
            {
                Element e = revitModelData.RvtDocument.GetElement(selectedElementId);
                if (IsPhysicalElement(e))
                    selectedElements.Add(e);
            }

            return selectedElements;
        }

        /// <summary>
        /// ToList copies the selection ids into a new list, so later selection changes do not alter
        /// what the caller holds.
        /// </summary>
        internal static List<ElementId> GetSelectedElementIds(RevitModelData revitModelData)
        {
            return revitModelData.UiDocument.Selection.GetElementIds().ToList();
        }

        #endregion

        #region Elements Handling

        /// <summary>
        /// Builds the common ElementInfo that every other GetElementInfo overload starts from. Area
        /// and volume come from the computed host parameters, converted from internal feet units to
        /// m² and m³. The element must carry the RBIM shared parameters read directly below, and a
        /// missing Total RP parameter selects the element and throws.
        /// </summary>
        internal static RbmCommon.Models.ElementInfo GetElementInfo(RevitModelData revitModelData, Element element)
        {
            Parameter areaParam = element.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
            Parameter volumeParam = element.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);

            double area = 0;
            double volume = 0;

            ElementId materialId = null;

            if (areaParam is not null)
            {
                // AsDouble returns internal square feet; for example, 10.7639 ft² converts to
                // about 1 m².
                area = UnitUtils.ConvertFromInternalUnits(areaParam.AsDouble(), UnitTypeId.SquareMeters);

                areaParam.Dispose();

                // When the host area is 0, GetMaterialIds(false) supplies the non-paint materials
                // and only the first one is used. For a layered element, that one material's area
                // replaces the zero value, and with no material the area stays 0.
                if (area == 0)
                {
                    materialId = element.GetMaterialIds(false).FirstOrDefault();
                    area = GetMaterialArea(element, area, materialId);
                }
            }
            else
            {
                materialId = element.GetMaterialIds(false).FirstOrDefault();
                area = GetMaterialArea(element, area, materialId);
            }

            // Volume follows the same rule as area: the computed host volume in m³ when present
            // and non-zero, otherwise the volume of the first non-paint material, otherwise 0.
            if (volumeParam is not null)
            {
                volume = UnitUtils.ConvertFromInternalUnits(volumeParam.AsDouble(), UnitTypeId.CubicMeters);
                volumeParam.Dispose();

                if (volume == 0)
                {
                    materialId = element.GetMaterialIds(false).FirstOrDefault();
                    volume = GetMaterialVolume(element, volume, materialId);
                }
            }
            else
            {
                materialId = element.GetMaterialIds(false).FirstOrDefault();
                volume = GetMaterialVolume(element, volume, materialId);
            }

            // The on-site reuse flag is stored as an integer; only the value 1 yields true, and
            // any other stored value gives false.
            bool onSiteReuse = false;
            if (element.get_Parameter(GlobalSettings.RbimOnSiteReuseParameterGuid).AsInteger() == 1)
                onSiteReuse = true;

            // FamilyName and TypeName use ?. and become null when the element lacks those built-in
            // parameters. The RBIM guid parameters and ELEM_FAMILY_AND_TYPE_PARAM are dereferenced
            // directly, so an element without one of them throws NullReferenceException here.
            // IsIntermediary starts false, and the overloads that know the intermediary types
            // overwrite it.
            RbmCommon.Models.ElementInfo elementInfo = new RbmCommon.Models.ElementInfo()
            {
                ElementId = element.Id.IntegerValue,
                Area = area,
                Volume = volume,
                FamilyTypeName = element.get_Parameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM).AsValueString(),
                FamilyName = element.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM)?.AsValueString(),
                AssemblySequenceNumber = element.get_Parameter(GlobalSettings.RbimAssemblySequenceParameterGuid).AsString(),
                Category = element.get_Parameter(GlobalSettings.RbimCategoryParameterGuid).AsString(),

                IsIntermediary = false,
                TypeName = element.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM)?.AsValueString(),
                LevelName = GetLevelName(element),

                ElementCondition = element.get_Parameter(GlobalSettings.RbimElementConditionParameterGuid).AsString(),
                DisassemblySteps = element.get_Parameter(GlobalSettings.RbimDisassemblyStepsParameterGuid).AsString(),
                OnSiteReuse = onSiteReuse,
                DisassemblyTypology = RbmCommon.Models.ElementDisassemblyTypologyProvider.GetTypology(element.get_Parameter(GlobalSettings.RbimDisassemblyTypologyParameterGuid).AsString()),
                Space = element.get_Parameter(GlobalSettings.RbimSpacesParameterGuid).AsString(),
                Product = element.get_Parameter(GlobalSettings.RbimProductParameterGuid).AsString()
            };

            // Total RP must exist on the element. Without it, the element becomes the only UI
            // selection so the user can find it, and the exception message names the parameter.
            using (Parameter rbimTotalRpParameter = element.get_Parameter(GlobalSettings.RbimTotalRpParameterGuid))
            {
                if (rbimTotalRpParameter is not null)
                    elementInfo.TotalRP = rbimTotalRpParameter.AsDouble();
                else
                {
                    SelectElements(revitModelData, new List<ElementId>() { element.Id });
                    throw new Exception("Missing RBIM parameter: RBIM Total Reversible-Reuse Potential");
                }
            }

            return elementInfo;
        }

        /// <summary>
        /// Lightweight ElementInfo for assembly-sequence work: only id, family/type name, sequence
        /// number, RBIM category and level are filled. Area, volume, material and Total RP keep
        /// their defaults, so an element without the Total RP parameter does not throw here.
        /// </summary>
        internal static RbmCommon.Models.ElementInfo GetElementBasicInfoForAssemblySequence(RevitModelData revitModelData, Element element)
        {
            RbmCommon.Models.ElementInfo elementInfo = new RbmCommon.Models.ElementInfo()
            {
                ElementId = element.Id.IntegerValue,
                FamilyTypeName = element.get_Parameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM)?.AsValueString(),
                AssemblySequenceNumber = element.get_Parameter(GlobalSettings.RbimAssemblySequenceParameterGuid).AsString(),
                Category = element.get_Parameter(GlobalSettings.RbimCategoryParameterGuid).AsString(),

                IsIntermediary = false,
                LevelName = GetLevelName(element)
            };

            return elementInfo;
        }

        /// <summary>
        /// Returns the incoming volume unchanged when materialId is null or InvalidElementId, which
        /// is how callers keep their 0 default. Otherwise the material's volume in internal cubic
        /// feet is converted to m³ (1 ft³ is about 0.0283 m³).
        /// </summary>
        private static double GetMaterialVolume(Element element, double volume, ElementId materialId)
        {
            if (materialId != null && materialId != ElementId.InvalidElementId)
            {
                volume = element.GetMaterialVolume(materialId);
                volume = UnitUtils.ConvertFromInternalUnits(volume, UnitTypeId.CubicMeters);
            }

            return volume;
        }

        /// <summary>
        /// Same pattern as GetMaterialVolume; the false argument asks for the material's non-paint
        /// area, converted from square feet to m².
        /// </summary>
        private static double GetMaterialArea(Element element, double area, ElementId materialId)
        {
            if (materialId != null && materialId != ElementId.InvalidElementId)
            {
                area = element.GetMaterialArea(materialId, false);
                area = UnitUtils.ConvertFromInternalUnits(area, UnitTypeId.SquareMeters);
            }

            return area;
        }

        internal static string GetFamilyTypeName(Element element)
        {
            return element.get_Parameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM).AsValueString();
        }

        /// <summary>
        /// Resolves a level name in stages. First it uses the element's own LevelId, then for a
        /// hosted family instance the host's level by recursion. Next comes the first valid
        /// ElementId among levelParameters, and finally the text of a parameter named RBIM Level.
        /// Returns null when none of these yields a value.
        /// </summary>
        internal static string GetLevelName(Element element)
        {
            if (element.LevelId == ElementId.InvalidElementId)
            {
                if (element is FamilyInstance familyInstance)
                {
                    // A window placed in a wall without its own level reports the wall's level.
                    // The host's result is returned as is, even when null, without trying the
                    // parameters below.
                    Element host = familyInstance.Host;
                    if (host is not null)
                        return GetLevelName(host);
                }

                foreach (BuiltInParameter builtInParameter in levelParameters)
                {
                    Parameter parameter = element.get_Parameter(builtInParameter);

                    if (parameter is not null)
                    {
                        // Only ElementId-typed parameters are used: a level parameter stored as
                        // text or a number is skipped, and an empty or invalid id moves on to the
                        // next entry.
                        if (parameter.HasValue && parameter.StorageType == StorageType.ElementId)
                        {
                            ElementId elementId = parameter.AsElementId();
                            if (elementId is not null && elementId != ElementId.InvalidElementId)
                                return element.Document.GetElement(parameter.AsElementId()).Name;
                        }
                    }
                }

                // Looked up by name rather than by guid, so any parameter called RBIM Level is
                // used; a missing parameter gives null.
                return element.LookupParameter("RBIM Level")?.AsString();
            }
            else
            {
                return element.Document.GetElement(element.LevelId).Name;
            }
        }

        /// <summary>
        /// Full ElementInfo plus data that needs the type: the RBIM material read from the element
        /// type, the last renovation year, and IsIntermediary. IsIntermediary is set when the type
        /// id is a key of intermediaryTypeLookup, as built by GetIntermediaryTypes.
        /// </summary>
        internal static RbmCommon.Models.ElementInfo GetElementInfo(RevitModelData revitModelData, Element element, Dictionary<int,string> intermediaryTypeLookup)
        {
            RbmCommon.Models.ElementInfo elementInfo = GetElementInfo(revitModelData, element);

            elementInfo.Material = GetElementMaterial(revitModelData, element.GetTypeId());
            elementInfo.RenovationYear = GetElementRenovationDate(element);
            elementInfo.IsIntermediary = intermediaryTypeLookup.ContainsKey(element.GetTypeId().IntegerValue);
            return elementInfo;
        }

        /// <summary>
        /// Variant for batch runs: the caller passes the material already resolved from its
        /// per-type lookup, so the element type is not reloaded for each element.
        /// </summary>
        internal static RbmCommon.Models.ElementInfo GetElementInfo(RevitModelData revitModelData, Element element, RbmCommon.Models.RbimMaterial rbimMaterial, Dictionary<int, string> intermediaryTypeLookup)
        {
            RbmCommon.Models.ElementInfo elementInfo = GetElementInfo(revitModelData, element);
            elementInfo.Material = rbimMaterial;
            elementInfo.RenovationYear = GetElementRenovationDate(element);
            elementInfo.IsIntermediary = intermediaryTypeLookup.ContainsKey(element.GetTypeId().IntegerValue);
            return elementInfo;
        }

        /// <summary>
        /// Loads the element by id and disposes it when done. Besides the base info it fills
        /// material and renovation year, but not IsIntermediary, which stays false. The Total RP
        /// read here follows the same select-and-throw rule.
        /// </summary>
        internal static RbmCommon.Models.ElementInfo GetElementInfo(RevitModelData revitModelData, ElementId elementId)
        {
            RbmCommon.Models.ElementInfo elementInfo;

            using (Element element = revitModelData.RvtDocument.GetElement(elementId))
            {
                elementInfo = GetElementInfo(revitModelData, element);
                elementInfo.Material = GetElementMaterial(revitModelData, element.GetTypeId());
                elementInfo.RenovationYear = GetElementRenovationDate(element);

                using (Parameter rbimTotalRpParameter = element.get_Parameter(GlobalSettings.RbimTotalRpParameterGuid))
                {
                    if (rbimTotalRpParameter is not null)
                        elementInfo.TotalRP = rbimTotalRpParameter.AsDouble();
                    else
                    {
                        SelectElements(revitModelData, new List<ElementId>() { element.Id });
                        throw new Exception("Missing RBIM parameter: RBIM Total Reversible-Reuse Potential");
                    }
                }
            }

            return elementInfo;
        }

        /// <summary>
        /// Produces the name/value pairs shown for one element; the element and its type are
        /// disposed when the method returns. SetRemainingLifecycle must run before
        /// RemainingLifecycle is read because it works from the project's built date. Numbers use
        /// F2 with the invariant culture, so 3.14159 becomes 3.14 with a dot in every locale. With
        /// no material, the three material rows hold null, and a null condition shows as Unknown.
        /// </summary>
        internal static List<RbimParameter> GetRbimParameters(RevitModelData revitModelData, ElementId elementId)
        {
            List<RbimParameter> rbimParameters = new List<RbimParameter>();

            using Element element = revitModelData.RvtDocument.GetElement(elementId);
            using Element elementType = revitModelData.RvtDocument.GetElement(element.GetTypeId());
            var elementInfo = GetElementInfo(revitModelData, elementId);
            RbmCommon.Models.ElementReportData data = new RbmCommon.Models.ElementReportData(elementInfo)
            {
                ElementFunction = GetElementFunction(elementType),
            };
            data.SetRemainingLifecycle(revitModelData.ProjectBuiltDate);
            rbimParameters.Add(new RbimParameter() { Name = "Id", Value = data.ElementId.ToString() });
            rbimParameters.Add(new RbimParameter() { Name = "Area", Value = data.AreaString });
            rbimParameters.Add(new RbimParameter() { Name = "Volume", Value = data.VolumeString });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Element Function", Value = data.ElementFunction });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Category", Value = data.Category });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Level", Value = data.LevelName });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Material", Value = data.Material?.Name.ToString() });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Hazardous material", Value = data.Material?.IsHazardousMaterial.ToString() });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Technical life cycle", Value = data.Material?.TechnicalLifecycle.ToString() });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Remaining life cycle", Value = data.RemainingLifecycle.ToString() });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Embodied carbon", Value = AppendUnit(data.EmbodiedCarbon.ToString("F2", System.Globalization.CultureInfo.InvariantCulture), "kgCO2e/kg") });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Reused carbon", Value = AppendUnit(data.ReusedCarbon.ToString("F2", System.Globalization.CultureInfo.InvariantCulture), "kgCO2e/kg") });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Material Tonnage", Value = data.MaterialTonnage.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)});
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Reused Material Tonnage", Value = data.ReusedMaterialTonnage.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Element Condition", Value = data.ElementCondition ?? RbmCommon.Models.ElementCondition.Unknown.ToString() });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM On Site Reuse", Value = data.OnSiteReuse.ToString() });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Disassembly Topology", Value = data.DisassemblyTypology.ToString() });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Recovering LC Option", Value = data.RecoveringLCOption });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Spaces", Value = data.Space });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Product", Value = data.Product });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Assembly Sequence", Value = data.AssemblySequenceNumber });
            rbimParameters.Add(new RbimParameter() { Name = "RBIM Total RP", Value = data.TotalRPReport.ToString() });


            return rbimParameters;
        }

        /// <summary>
        /// Joins value and unit with one space, so ("3.14", "kgCO2e/kg") gives "3.14 kgCO2e/kg". A
        /// null or empty unit returns value untouched, while a null value still gets a space and
        /// the unit.
        /// </summary>
        internal static string AppendUnit(string value, string unit)
        {
            if (string.IsNullOrEmpty(unit))
                return value;
            return $"{value} {unit}";
        }

        /// <summary>
        /// Returns 0 when the element has no last-renovation parameter, so callers cannot tell a
        /// missing parameter from a stored 0.
        /// </summary>
        internal static int GetElementRenovationDate(Element element)
        {
            using (Parameter renovationParam = element.get_Parameter(GlobalSettings.RbimLastRenovationParameterGuid))
            {
                if (renovationParam is null)
                    return 0;
                else
                    return renovationParam.AsInteger();
            }
        }

        /// <summary>
        /// Reads a yes/no style integer parameter. The result is true only when the parameter
        /// exists, has a value and stores exactly 1; a missing or unset parameter, or any other
        /// value, gives false.
        /// </summary>
        private static bool GetBooleanParameterValue(Element element, Guid parameterGuid)
        {
            using (Parameter parameter = element.get_Parameter(parameterGuid))
            {
                if (parameter is null)
                    return false;
                else
                {
                    if (parameter.HasValue)
                    {
                        if (parameter.AsInteger() == 1)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;
                }
            }
        }

        /// <summary>
        /// -1 stands for no step, which covers a missing parameter or blank text. Other text goes
        /// through Convert.ToInt32, so "3" gives 3, while "3a" throws FormatException and a value
        /// beyond int range throws OverflowException.
        /// </summary>
        internal static int GetDisassemblyStepNumber(Element element)
        {
            using (Parameter parameter = element.get_Parameter(GlobalSettings.RbimDisassemblyStepsParameterGuid))
            {
                if (parameter is null)
                    return -1;
                else
                {
                    if (string.IsNullOrWhiteSpace(parameter.AsString()))
                        return -1;
                    else
                        return Convert.ToInt32(parameter.AsString());
                }
            }
        }

        /// <summary>
        /// Checks the type's RBIM function flags in a fixed order and returns the first one set. A
        /// type flagged both load-bearing and enclosing therefore reports Load-bearing, and
        /// reordering these checks changes reported functions. Unknown is returned when no flag is
        /// 1.
        /// </summary>
        internal static string GetElementFunction(Element elementType)
        {
            if (GetBooleanParameterValue(elementType, GlobalSettings.RbimLoadBearingParameterGuid))
                return "Load-bearing";

            if (GetBooleanParameterValue(elementType, GlobalSettings.RbimEnclosingParameterGuid))
                return "Enclosing";

            if (GetBooleanParameterValue(elementType, GlobalSettings.RbimPartitioningParameterGuid))
                return "Partitioning";

            if (GetBooleanParameterValue(elementType, GlobalSettings.RbimInstallationServicesParameterGuid))
                return "Installation Services";

            if (GetBooleanParameterValue(elementType, GlobalSettings.RbimIntermediaryParameterGuid))
                return "Intermediary";

            if (GetBooleanParameterValue(elementType, GlobalSettings.RbimMultifunctionalParameterGuid))
                return "Multifunctional";

            if (GetBooleanParameterValue(elementType, GlobalSettings.RbimVerticalCommunicationParameterGuid))
                return "Vertical Communication";

            if (GetBooleanParameterValue(elementType, GlobalSettings.RbimEquipmentParameterGuid))
                return "Equipment";

            return "Unknown";
        }

        /// <summary>
        /// Resolves the RBIM material of a type by id. Null is returned for an invalid id, a type
        /// that cannot be loaded, a missing material parameter or blank text; otherwise the text is
        /// passed to MaterialProvider.GetRbimMaterial. The batch methods in this class treat a null
        /// material as undefined and stop with a warning.
        /// </summary>
        internal static RbmCommon.Models.RbimMaterial GetElementMaterial(RevitModelData revitModelData, ElementId elementTypeId)
        {
            if (elementTypeId == ElementId.InvalidElementId)
                return null;

            // The type is disposed when this block ends, including on each early return inside it.
            using (Element elementType = revitModelData.RvtDocument.GetElement(elementTypeId))
            {
                if (elementType == null)
                    return null;

                using (Parameter rbimMaterialParameter = elementType.get_Parameter(GlobalSettings.RbimMaterialParameterGuid))
                {
                    if (rbimMaterialParameter is null)
                        return null;

                    string rbimMaterialParameterValue = rbimMaterialParameter.AsString();

                    if (string.IsNullOrWhiteSpace(rbimMaterialParameterValue))
                        return null;

                    return RbmCommon.Models.MaterialProvider.GetRbimMaterial(rbimMaterialParameterValue);
                }
            }
        }
        /// <summary>
        /// Overload for a type already in hand, used while building per-type lookups. It skips the
        /// id checks, so elementType must not be null, and it leaves the type undisposed.
        /// </summary>
        internal static RbmCommon.Models.RbimMaterial GetElementMaterial(RevitModelData revitModelData, Element elementType)
        {
            using (Parameter rbimMaterialParameter = elementType.get_Parameter(GlobalSettings.RbimMaterialParameterGuid))
            {
                if (rbimMaterialParameter is null)
                    return null;

                string rbimMaterialParameterValue = rbimMaterialParameter.AsString();

                if (string.IsNullOrWhiteSpace(rbimMaterialParameterValue))
                    return null;

                return RbmCommon.Models.MaterialProvider.GetRbimMaterial(rbimMaterialParameterValue);
            }
        }
        #endregion Elements Handling

        #region Load Report Data

        /// <summary>
        /// Report data for one element: base info, material from its type and the number of stored
        /// connections. Remaining lifecycle, element function and renovation year are not set here,
        /// unlike in GetModelReportElements.
        /// </summary>
        internal static RbmCommon.Models.ElementReportData GetElementReportData(RevitModelData revitModelData, IReversibileModuleStorage<ReversibileModuleExStorage> storage, ElementId elementId)
        {
            RbmCommon.Models.ElementReportData data;

            using (Element element = revitModelData.RvtDocument.GetElement(elementId))
            {
                RbmCommon.Models.ElementInfo elementInfo = GetElementInfo(revitModelData, element);
                elementInfo.Material = GetElementMaterial(revitModelData, element.GetTypeId());

                data = new RbmCommon.Models.ElementReportData(elementInfo);
                data.NumberOfConnections = storage.GetNumberOfExistingConnectionsOnElement(element);
            }

            return data;
        }

        /// <summary>
        /// Builds ReusePotentialElement entries for the given ids, collecting the type lookups once
        /// so each element only costs dictionary reads. The first element whose type has no RBIM
        /// material stops the run: a warning is shown, that element is selected, and null is
        /// returned, discarding the entries built so far. The sorted list is keyed by element id,
        /// so duplicate ids make ToDictionary throw ArgumentException.
        /// </summary>
        internal static Dictionary<int, RbmCommon.Models.ReusePotentialElement> GetReusePotentialElements(RevitModelData revitModelData, IReversibileModuleStorage<ReversibileModuleExStorage> storage, IAssemblyStorage<AssemblySequenceExStorage> assemblyStorage, List<ElementId> elementIds)
        {
            List<RbmCommon.Models.ReusePotentialElement> elements = new List<RbmCommon.Models.ReusePotentialElement>(elementIds.Count);
            Dictionary<int, string> intermediaryTypeLookup = GetIntermediaryTypes(revitModelData);
            Dictionary<int, RbmCommon.Models.RbimMaterial> typeMaterialsLookup = GetFunctionAndMaterialLookup(revitModelData, out Dictionary<int, string> elementFunctionValues);

            for (int i = 0; i < elementIds.Count; i++)
            {
                using (Element element = revitModelData.RvtDocument.GetElement(elementIds[i]))
                {
                    // Convert.ToInt32 on a null string gives 0, so a null sequence text becomes
                    // sequence 0, while text such as "" or "x" throws FormatException. The
                    // parameter itself must exist on the element.
                    int elementSequenceNumber = Convert.ToInt32(element.get_Parameter(GlobalSettings.RbimAssemblySequenceParameterGuid).AsString());
                    Dictionary<int, int> connections = storage.GetExistingConnectionsOnElement(element);
                    bool elementBelongsToGroup = assemblyStorage.GetOrCreateExtensibleStorageOnElement(element).InGroup;

                    // The indexer throws KeyNotFoundException for a type id absent from the
                    // lookup, so every element's type must be a view-independent element type. A
                    // null entry means the type has no usable RBIM material.
                    if (typeMaterialsLookup[element.GetTypeId().IntegerValue] is null)
                    {
                        MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Material is not defined or this material does not exist in RBIM database!\nPlease define material first!\nElement with undefined material will be selected!");
                        SelectElements(revitModelData, new List<ElementId>() { element.Id });
                        return null;
                    }

                    elements.Add(new RbmCommon.Models.ReusePotentialElement(GetElementInfo(revitModelData, element, intermediaryTypeLookup))
                    {
                        ElementId = element.Id.IntegerValue,
                        TypeId = element.GetTypeId().IntegerValue,
                        SequenceNumber = elementSequenceNumber,
                        ElementConnections = connections,
                        InGroup = elementBelongsToGroup,
                        ElementFunction = elementFunctionValues[element.GetTypeId().IntegerValue],                    
                    });
                }
            }

            elements.Sort(new RbmCommon.Models.ReusePotentialElement());

            return elements.ToDictionary(x => x.ElementId, y => y);
        }


        /// <summary>
        /// Builds the model report for the given ids: one ElementReportData per element, plus the
        /// per-type function and material lookups that the export carries. progressDialogVM is
        /// passed by ref, so a caller that passed null receives the instance created here. A cancel
        /// request seen before an element returns the export with Elements null and both lookups
        /// emptied. Results are sorted with comparer, or with ElementReportData's own ordering when
        /// none is given.
        /// </summary>
        internal static RbmCommon.Models.ModelExport GetModelReportElements(RevitModelData revitModelData, IReversibileModuleStorage<ReversibileModuleExStorage> storage, IAssemblyStorage<AssemblySequenceExStorage> assemblyStorage, List<ElementId> elementIds, ref ProgressFormData progressDialogVM, IComparer<RbmCommon.Models.ElementReportData> comparer = null)
        {
            // Without a progress window the run reports to data that nothing shows.
            progressDialogVM ??= new ProgressFormData();
            RbmCommon.Models.ModelExport modelExport = new RbmCommon.Models.ModelExport();
            modelExport.Elements = new List<RbmCommon.Models.ElementReportData>(elementIds.Count);
            Dictionary<int, string> intermediaryTypeLookup = GetIntermediaryTypes(revitModelData);
            Dictionary<int, RbmCommon.Models.RbimMaterial> typeMaterialsLookup = GetFunctionAndMaterialLookup(revitModelData, out Dictionary<int, string> elementFunctionValues);

            #region Raise the progress dialog stats

            // The export holds the same dictionary objects used below, so the Clear calls on
            // cancel empty these very instances.
            modelExport.TypeFunctionLookup = elementFunctionValues;
            modelExport.TypeMaterialLookup = typeMaterialsLookup;

            if (progressDialogVM is not null)
            {
                progressDialogVM.ProgressMax = elementIds.Count();
                progressDialogVM.ProgressStep = 0;
                progressDialogVM.ProgressText = "Collecting elements";
            }

            #endregion

            for (int i = 0; i < elementIds.Count; i++)
            {
                if (progressDialogVM.CancelRequested)
                {
                    modelExport.Elements = null;
                    modelExport.TypeFunctionLookup.Clear();
                    modelExport.TypeMaterialLookup.Clear();
                    return modelExport;
                }

                // ProgressStep counts started elements: with 200 ids it climbs from 1 to 200
                // against a ProgressMax of 200.
                progressDialogVM.ProgressStep++;

                using (Element element = revitModelData.RvtDocument.GetElement(elementIds[i]))
                {
                    Dictionary<int, int> connections = storage.GetExistingConnectionsOnElement(element);

                    if (typeMaterialsLookup[element.GetTypeId().IntegerValue] is null)
                    {
                        MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Material is not defined or this material does not exist in RBIM database!\nPlease define material first!\nElement with undefined material will be selected!");
                        SelectElements(revitModelData, new List<ElementId>() { element.Id });
                        // The callers read a null Elements as a cancelled run; this also closes
                        // their progress window.
                        progressDialogVM.CancelRequested = true;
                        modelExport.Elements = null;
                        return modelExport;
                    }

                    // The material comes from the lookup, so the type is not reloaded.
                    // GetElementInfo still throws for an element missing Total RP, which ends the
                    // run with an exception rather than with a null Elements.
                    var elementInfo = GetElementInfo(revitModelData, element, typeMaterialsLookup[element.GetTypeId().IntegerValue], intermediaryTypeLookup);

                    var elementReportData = new RbmCommon.Models.ElementReportData(elementInfo)
                    {
                        ElementFunction = elementFunctionValues[element.GetTypeId().IntegerValue],
                        TypeId = element.GetTypeId().IntegerValue,
                        NumberOfConnections = connections.Count,
                        ElementConnections = connections
                    };

                    // Remaining lifecycle is derived from the project built date and has to be set
                    // before the report data is used.
                    elementReportData.SetRemainingLifecycle(revitModelData.ProjectBuiltDate);
                    modelExport.Elements.Add(elementReportData);
                }
            }

            if (comparer is null)
                comparer = new RbmCommon.Models.ElementReportData();

            modelExport.Elements.Sort(comparer);

            return modelExport;
        }

        /// <summary>
        /// Builds export rows in two phases. First each id becomes an ExportElement wrapping its
        /// report data, as in GetModelReportElements. Then reuse-potential indicators are computed
        /// over all physical elements and copied onto rows with matching ids. Null is returned when
        /// the physical elements cannot be collected, when an element lacks a material (after a
        /// warning and selecting it), or on a cancel request, so callers must handle null.
        /// </summary>
        internal static RbmCommon.Models.ModelExport GetExportElements(RevitModelData revitModelData, IReversibileModuleStorage<ReversibileModuleExStorage> storage, IAssemblyStorage<AssemblySequenceExStorage> assemblyStorage, List<ElementId> elementIds, ref ProgressFormData progressDialogVM)
        {
            // Without a progress window the run reports to data that nothing shows.
            progressDialogVM ??= new ProgressFormData();

            RbmCommon.Models.ModelExport modelExport = new RbmCommon.Models.ModelExport();
            modelExport.ExportElements = new List<RbmCommon.Models.ExportElement>(elementIds.Count);
            Dictionary<int, string> intermediaryTypeLookup = GetIntermediaryTypes(revitModelData);
            Dictionary<int, RbmCommon.Models.RbimMaterial> typeMaterialsLookup = GetFunctionAndMaterialLookup(revitModelData, out Dictionary<int, string> elementFunctionValues);

            #region Raise the progress dialog stats

            modelExport.TypeFunctionLookup = elementFunctionValues;
            modelExport.TypeMaterialLookup = typeMaterialsLookup;

            // Collected before any row is built, so a failure here returns before the per-element
            // pass starts.
            Dictionary<int, RbmCommon.Models.ReusePotentialElement> physicalElements = ReusePotentialAnalyzerHelper.GetAllReusePotentialElements(revitModelData);
            if (physicalElements is null)
                return null;

            if (progressDialogVM is not null)
            {
                progressDialogVM.IsIndeterminate = false;
                progressDialogVM.ProgressMax = elementIds.Count();
                progressDialogVM.ProgressStep = 0;
                progressDialogVM.ProgressText = "Processing elements";
            }

            Thread.Sleep(300);
            #endregion

            for (int i = 0; i < elementIds.Count; i++)
            {
                if (progressDialogVM.CancelRequested)
                {
                    modelExport.ExportElements = null;
                    modelExport.TypeFunctionLookup.Clear();
                    modelExport.TypeMaterialLookup.Clear();
                    return null;
                }

                progressDialogVM.ProgressStep++;

                using (Element element = revitModelData.RvtDocument.GetElement(elementIds[i]))
                {
                    Dictionary<int, int> connections = storage.GetExistingConnectionsOnElement(element);

                    if (typeMaterialsLookup[element.GetTypeId().IntegerValue] is null)
                    {
                        MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Material is not defined or this material does not exist in RBIM database!\nPlease define material first!\nElement with undefined material will be selected!");
                        SelectElements(revitModelData, new List<ElementId>() { element.Id });
                        return null;
                    }

                    var elementInfo = GetElementInfo(revitModelData, element, typeMaterialsLookup[element.GetTypeId().IntegerValue], intermediaryTypeLookup);
                    var elementReportData = new RbmCommon.Models.ElementReportData(elementInfo)
                    {
                        ElementFunction = elementFunctionValues[element.GetTypeId().IntegerValue],
                        TypeId = element.GetTypeId().IntegerValue,
                        NumberOfConnections = connections.Count,
                        ElementConnections = connections
                    };

                    elementReportData.SetRemainingLifecycle(revitModelData.ProjectBuiltDate);
                    modelExport.ExportElements.Add(new RbmCommon.Models.ExportElement(elementReportData));
                }
            }

            #region Total RP

            // The second phase reuses the progress window with three setup steps (load-bearing
            // types, following connections, previous connections) plus one step per physical
            // element. For example, 120 physical elements give a maximum of 123.
            progressDialogVM.ProgressText = "Calculating Total RP";
            progressDialogVM.ProgressStep = 0;
            progressDialogVM.ProgressMax = (physicalElements?.Count ?? 10) + 3;
            progressDialogVM.CancelRequested = physicalElements is null;
            Thread.Sleep(300);

            progressDialogVM.ProgressStep++;
            // Load-bearing types are extended from the types of the physical elements, so this
            // must run after physicalElements is collected and before the indicator helper is
            // created.
            Dictionary<int, string> loadBearingTypes = GetLoadbearingTypes(revitModelData, ref physicalElements);
            progressDialogVM.ProgressStep++;
            Dictionary<int, RbmCommon.Models.ReusePotentialElement> nextElementConnectionsLookup = ReusePotentialAnalyzerHelper.GetFollowingElementsConnections(revitModelData);
            progressDialogVM.ProgressStep++;
            Dictionary<int, RbmCommon.Models.ReusePotentialElement> previousElementConnectionsLookup = ReusePotentialAnalyzerHelper.GetPreviousElementsConnections(revitModelData);
            // The helper receives all three lookups at construction. Each indicator calculation
            // below reads them together with the shared physicalElements dictionary.
            ReusePotentialIndicatorHelper reusePotentialIndicatorHelper = new ReusePotentialIndicatorHelper(revitModelData, loadBearingTypes, nextElementConnectionsLookup, previousElementConnectionsLookup);

            // CalculateReuseIndicators gets physicalElements by ref while this loop enumerates it.
            // It must not add or remove entries, or the enumerator throws
            // InvalidOperationException.
            foreach (KeyValuePair<int, RbmCommon.Models.ReusePotentialElement> keyValue in physicalElements)
            {
                progressDialogVM.ProgressStep++;
                if (progressDialogVM.CancelRequested)
                    return null;
                // A foreach value cannot be passed by ref, so it is copied to a local; assigning a
                // new object through that ref would not replace the dictionary entry.
                var reusePotentialElement = keyValue.Value;
                reusePotentialIndicatorHelper.CalculateReuseIndicators(ref physicalElements, ref reusePotentialElement, revitModelData.ProjectBuiltDate);
            }

            #endregion


            // Rows whose element id is not among the physical elements keep no indicator
            // parameters; the match is by integer element id.
            foreach (var item in modelExport.ExportElements)
            {
                if (physicalElements.TryGetValue(item.ElementId, out var reuseElement))
                    item.AddReusePotentialIndicatorParameters(reuseElement.ReusePotentialIndicator);
            }

            return modelExport;
        }

        #endregion

        #region Element Storage

        /// <summary>
        /// True when the element holds a valid entity of the schema, meaning data has been stored
        /// on it under that schema.
        /// </summary>
        internal static bool ElementHasExStorage(Element element, Schema schema)
        {
            return element.GetEntity(schema).IsValid();
        }

        /// <summary>
        /// Each ElementCategoryFilter is built inverted (second argument true), so it passes
        /// everything outside its category. ANDing them keeps only elements in none of the nine
        /// categories, and the collector applies this itself.
        /// </summary>
        internal static ElementFilter ElementCategoryExclusionFilter()
        {
            return new LogicalAndFilter(new List<ElementFilter>()
            {
                new ElementCategoryFilter(BuiltInCategory.OST_HVAC_Zones, true),
                new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallPanels, true),
                new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallMullions, true),
                new ElementCategoryFilter(BuiltInCategory.OST_Furniture, true),
                new ElementCategoryFilter(BuiltInCategory.OST_LightingFixtures, true),
                new ElementCategoryFilter(BuiltInCategory.OST_Lines, true),
                new ElementCategoryFilter(BuiltInCategory.OST_Cameras, true),
                new ElementCategoryFilter(BuiltInCategory.OST_Viewers, true),
                new ElementCategoryFilter(BuiltInCategory.OST_SketchLines, true)
            });

        }

        /// <summary>
        /// Compares a category's integer id against the BuiltInCategory values cast to int.
        /// IsPhysicalElement rejects an element when this returns true.
        /// </summary>
        internal static bool IsElementOfAnIllegalCategory(int category)
        {
            if (category == (int)BuiltInCategory.OST_HVAC_Zones ||
                category == (int)BuiltInCategory.OST_CurtainWallPanels ||
                category == (int)BuiltInCategory.OST_CurtainWallMullions ||
                category == (int)BuiltInCategory.OST_Furniture ||
                category == (int)BuiltInCategory.OST_Lines ||
                category == (int)BuiltInCategory.OST_Cameras ||
                category == (int)BuiltInCategory.OST_Viewers ||
                category == (int)BuiltInCategory.OST_SketchLines)
                return true;

            return false;
        }

        /// <summary>
        /// Roof soffits, fascias and gutters are accepted by IsPhysicalElement before its general
        /// model-category test, so they count as physical whatever that test says.
        /// </summary>
        internal static bool IsElementOfRoofSubCategory(int category)
        {
            if (category == (int)BuiltInCategory.OST_RoofSoffit ||
                category == (int)BuiltInCategory.OST_Fascia ||
                category == (int)BuiltInCategory.OST_Gutter)
                return true;

            return false;
        }

        /// <summary>
        /// Classifies an element in a fixed order. No category rejects it, an excluded category
        /// rejects it, and a roof sub-category accepts it; otherwise only model categories that
        /// allow subcategories pass. Being an extension method, it can be called as
        /// element.IsPhysicalElement().
        /// </summary>
        internal static bool IsPhysicalElement(this Element e)
        {
            // if invalid from the start
            if (e.Category is null)
                return false;

            // if is illegall category
            if (IsElementOfAnIllegalCategory(e.Category.Id.IntegerValue))
                return false;

            // roof subcategory
            if (IsElementOfRoofSubCategory(e.Category.Id.IntegerValue))
                return true;

            // Both conditions must hold; a model category that cannot take subcategories is
            // rejected.
            if (e.Category.CategoryType == CategoryType.Model && e.Category.CanAddSubcategory)
                return true;

            return false;
        }

        /// <summary>
        /// Collects every non-type, view-independent element and filters them with
        /// IsPhysicalElement in managed code. The Where is deferred, so the test runs only when the
        /// caller enumerates the result.
        /// </summary>
        internal static IEnumerable<Element> GetAllPhysicalElements(Document doc)
        {
            var collector = new FilteredElementCollector(doc)
                .WhereElementIsViewIndependent()
                .WhereElementIsNotElementType();

            return collector.Where(e => IsPhysicalElement(e));
        }

        /// <summary>
        /// Reduced form of IsPhysicalElement without the category lists. GetAllPhysicalElements2
        /// applies the exclusions through ElementCategoryExclusionFilter instead, and roof
        /// sub-categories get no special case.
        /// </summary>
        internal static bool IsPhysicalElement2(this Element e)
        {
            // if invalid from the start
            if (e.Category is null)
                return false;

            if (e.Category.CategoryType == CategoryType.Model && e.Category.CanAddSubcategory)
                return true;

            return false;
        }

        /// <summary>
        /// Excluded categories are removed by the collector filter before IsPhysicalElement2 runs
        /// on the remaining elements.
        /// </summary>
        internal static IEnumerable<Element> GetAllPhysicalElements2(Document doc)
        {
            var collector = new FilteredElementCollector(doc)
                .WherePasses(ElementCategoryExclusionFilter())
                .WhereElementIsNotElementType()

                .WhereElementIsViewIndependent();


            return collector.Where(e => IsPhysicalElement2(e));
        }

        /// <summary>
        /// Besides the category exclusion, this keeps only elements whose IS_VISIBLE_PARAM equals
        /// 1. An element without that parameter yields null through ?. and is left out, as is one
        /// storing 0.
        /// </summary>
        internal static IEnumerable<Element> GetAllPhysicalElementsFromFamilyDocument(Document doc)
        {
            var collector = new FilteredElementCollector(doc)
                .WherePasses(ElementCategoryExclusionFilter())
                .WhereElementIsNotElementType()
                .WhereElementIsViewIndependent();

            return collector.Where(e => e.get_Parameter(BuiltInParameter.IS_VISIBLE_PARAM)?.AsInteger() == 1);
        }


        /// <summary>
        /// Returns ids of physical elements whose bounding boxes intersect the element's box taken
        /// in the given view. tolerance is in internal feet, so ONE_MM gives one millimetre. The
        /// element itself is among the results when it is physical, and a null box yields an empty
        /// list.
        /// </summary>
        internal static List<ElementId> GetElementsIntersectingElementBoundingBox(Element element, Autodesk.Revit.DB.View view, double tolerance)
        {
            BoundingBoxXYZ boundingBoxXYZ = element.get_BoundingBox(view);

            if (boundingBoxXYZ is null)
                return new List<ElementId>();

            BoundingBoxIntersectsFilter boundingBoxIntersectsFilter = new BoundingBoxIntersectsFilter(new Outline(boundingBoxXYZ.Min, boundingBoxXYZ.Max), tolerance);

            return new FilteredElementCollector(element.Document)
                .WhereElementIsNotElementType()
                .WhereElementIsViewIndependent()
                .WherePasses(boundingBoxIntersectsFilter)
                .Where(e => IsPhysicalElement(e))
                .Select(x => x.Id)
                .ToList();
        }

        /// <summary>
        /// Sets the active view's section box inside its own transaction, since SetSectionBox
        /// changes the document. The active view must be a View3D; otherwise the as cast gives
        /// null, the call throws, and the uncommitted transaction is rolled back when disposed.
        /// </summary>
        internal static void Create3DSectionView(RevitModelData revitModelData, BoundingBoxXYZ boundingBoxXYZ)
        {
            using (Transaction transaction = new Transaction(revitModelData.RvtDocument))
            {
                transaction.Start("RBM-Section3D");
                (revitModelData.UiDocument.ActiveView as View3D).SetSectionBox(boundingBoxXYZ);
                transaction.Commit();
            }
        }
        /// <summary>
        /// Replaces the current UI selection with these ids rather than adding to it; an empty
        /// collection clears it.
        /// </summary>
        internal static void SelectElements(RevitModelData revitModelData, ICollection<ElementId> elementIds)
        {
            revitModelData.UiDocument.Selection.SetElementIds(elementIds);
        }

        /// <summary>
        /// Integer overload: each int is wrapped in an ElementId before the selection is replaced.
        /// </summary>
        internal static void SelectElements(RevitModelData revitModelData, ICollection<int> elementIds)
        {
            revitModelData.UiDocument.Selection.SetElementIds(elementIds.Select(x => new ElementId(x)).ToList());
        }

        /// <summary>
        /// Turns a connection map keyed by connected element id into view models, passing each
        /// value through unchanged. Each key goes through the full GetElementInfo, so every
        /// connected element must exist and carry the RBIM parameters including Total RP, or the
        /// call throws.
        /// </summary>
        internal static List<SingleConnectionViewModel> GetConnectionsAsSingleConnections(RevitModelData revitModelData, Dictionary<int, int> connections)
        {
            List<SingleConnectionViewModel> singleConnections = new List<SingleConnectionViewModel>();

            foreach (KeyValuePair<int, int> keyValue in connections)
            {
                using (Element element = revitModelData.RvtDocument.GetElement(new ElementId(keyValue.Key)))
                {

                    singleConnections.Add(new SingleConnectionViewModel(GetElementInfo(revitModelData, element), keyValue.Value));
                }
            }

            return singleConnections;
        }

        /// <summary>
        /// Returns the subset of elementIds whose elements hold an entity of the schema with that
        /// guid.
        /// </summary>
        internal static List<ElementId> FilterElementsBySchemaGuid(RevitModelData revitModelData, List<ElementId> elementIds, Guid schemaGuid)
        {
            // A collector over no ids throws, and there is nothing to filter.
            if (elementIds.Count == 0)
                return new List<ElementId>();

            FilteredElementCollector collector = new FilteredElementCollector(revitModelData.RvtDocument, elementIds)
                .WherePasses(new ExtensibleStorageFilter(schemaGuid));

            return collector.ToElementIds().ToList();
        }

        /// <summary>
        /// Only floors can be structural here: any other category returns false before the
        /// structural parameter is read. A floor must have FLOOR_PARAM_IS_STRUCTURAL set to 1, and
        /// the element must have a category.
        /// </summary>
        internal static bool IsStructuralElement(Element element)
        {
            return element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors &&
                    element.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL).AsInteger() == 1;
        }
        /// <summary>
        /// Finds all instances sharing this element's type: SYMBOL_ID_PARAM must equal the
        /// element's type id, and the search is limited to its category. The element itself is
        /// among the results.
        /// </summary>
        internal static ICollection<ElementId> GetElementsOfTypeId(RevitModelData revitModelData, Element element)
        {
            ElementParameterFilter paramFilter = new ElementParameterFilter(
        new FilterElementIdRule(new ParameterValueProvider(new ElementId(BuiltInParameter.SYMBOL_ID_PARAM)), new FilterNumericEquals(), element.GetTypeId()));

            return new FilteredElementCollector(revitModelData.RvtDocument)
                .OfCategoryId(element.Category.Id)
                .WhereElementIsNotElementType()
                .WherePasses(paramFilter)
                .ToElementIds();
        }

        /// <summary>
        /// Each of the three overloads builds its own ElementExStorage; this one exports every
        /// element in the document that carries connection data.
        /// </summary>
        internal static List<RbmCommon.Models.ExportConnectionData> GetConnectionsForExport(RevitModelData revitModelData)
        {
            IReversibileModuleStorage<ReversibileModuleExStorage> storage = new ElementExStorage();
            List<ElementId> connectedElements = storage.GetElementsWithSchema(revitModelData);

            return CreateExportList(revitModelData, storage, connectedElements);
        }

        internal static List<RbmCommon.Models.ExportConnectionData> GetConnectionsForExport(RevitModelData revitModelData, List<ElementId> selectedElementIds)
        {
            IReversibileModuleStorage<ReversibileModuleExStorage> storage = new ElementExStorage();
            return CreateExportList(revitModelData, storage, selectedElementIds);
        }

        internal static List<RbmCommon.Models.ExportConnectionData> GetConnectionsForExport(RevitModelData revitModelData, ElementId selectedElementId)
        {
            IReversibileModuleStorage<ReversibileModuleExStorage> storage = new ElementExStorage();
            List<ElementId> connectedElements = new List<ElementId>() { selectedElementId };
            return CreateExportList(revitModelData, storage, connectedElements);
        }

        /// <summary>
        /// Exports the selected elements plus their direct neighbours. Selected rows keep
        /// DrawElementConnections true, and each connected id not already present is added once
        /// with it false. Selecting A, connected to B and C, gives A (drawn) and B and C (not
        /// drawn), whose own connections are not followed. Duplicate selected ids make ToDictionary
        /// throw ArgumentException.
        /// </summary>
        internal static List<RbmCommon.Models.ExportConnectionData> GetOneLevelDeepConnectionsForExport(RevitModelData revitModelData, List<ElementId> selectedElementIds)
        {
            IReversibileModuleStorage<ReversibileModuleExStorage> storage = new ElementExStorage();
            List<RbmCommon.Models.ExportConnectionData> connectedElementsLevelZero = CreateExportList(revitModelData, storage, selectedElementIds);

            Dictionary<int, RbmCommon.Models.ExportConnectionData> exportConnectionData = new Dictionary<int, RbmCommon.Models.ExportConnectionData>();
            exportConnectionData = connectedElementsLevelZero.ToDictionary(x => x.BasicInfo.ElementId, y => y);

            foreach (var exportConnectionDataItem in connectedElementsLevelZero)
            {
                foreach (var exportConnectionDataConnection in exportConnectionDataItem.Connections)
                {
                    if (!exportConnectionData.ContainsKey(exportConnectionDataConnection.Key))
                    {
                        exportConnectionData.Add(exportConnectionDataConnection.Key, CreateExportList(revitModelData, storage, new List<ElementId>() { new ElementId(exportConnectionDataConnection.Key) }, false).First());
                    }
                }
            }

            return exportConnectionData.Values.ToList();
        }

        /// <summary>
        /// Maps type id to type name for every FamilySymbol whose RBIM intermediary flag is 1.
        /// System types such as wall or floor types are not FamilySymbols, so they never appear
        /// here.
        /// </summary>
        internal static Dictionary<int, string> GetIntermediaryTypes(RevitModelData revitModelData)
        {
            IList<Element> types = new FilteredElementCollector(revitModelData.RvtDocument)
                .WhereElementIsElementType()
                .OfClass(typeof(FamilySymbol))
                .ToElements();

            Dictionary<int, string> typeIds = new Dictionary<int, string>(types.Count);

            for (int i = 0; i < types.Count; i++)
            {
                if (types[i].get_Parameter(GlobalSettings.RbimIntermediaryParameterGuid)?.AsInteger() == 1)
                    typeIds.Add(types[i].Id.IntegerValue, types[i].Name);
            }

            return typeIds;
        }

        /// <summary>
        /// Same as GetIntermediaryTypes, but for the load-bearing flag; still family symbols only.
        /// </summary>
        internal static Dictionary<int, string> GetLoadbearingTypes(RevitModelData revitModelData)
        {
            IList<Element> types = new FilteredElementCollector(revitModelData.RvtDocument)
                .OfClass(typeof(FamilySymbol))
                .ToElements();

            Dictionary<int, string> typeIds = new Dictionary<int, string>(types.Count);

            for (int i = 0; i < types.Count; i++)
            {
                if (types[i].get_Parameter(GlobalSettings.RbimLoadBearingParameterGuid)?.AsInteger() == 1)
                    typeIds.Add(types[i].Id.IntegerValue, types[i].Name);
            }

            return typeIds;
        }

        /// <summary>
        /// Extends the family-symbol load-bearing set with the types used by physicalElements,
        /// which can include system types. A type already known as intermediary or load-bearing is
        /// skipped. Any other type flagged load-bearing is added, and for a family symbol its
        /// similar types carrying the flag are added too.
        /// </summary>
        internal static Dictionary<int, string> GetLoadbearingTypes(RevitModelData revitModelData, ref Dictionary<int, RbmCommon.Models.ReusePotentialElement> physicalElements)
        {
            Dictionary<int, string> intermediaryTypes = GetIntermediaryTypes(revitModelData);
            Dictionary<int, string> loadBearingTypes = GetLoadbearingTypes(revitModelData);

            foreach (var keyValue in physicalElements)
            {
                // Checking both sets first avoids reloading types already classified and keeps
                // loadBearingTypes.Add from meeting an existing key.
                if (!intermediaryTypes.ContainsKey(keyValue.Value.TypeId) && !loadBearingTypes.ContainsKey(keyValue.Value.TypeId))
                {
                    Element element = revitModelData.RvtDocument.GetElement(new ElementId(keyValue.Value.TypeId));

                    if (element.get_Parameter(GlobalSettings.RbimLoadBearingParameterGuid)?.AsInteger() == 1)
                    {
                        loadBearingTypes.Add(element.Id.IntegerValue, element.Name);

                        if (element is FamilySymbol familySymbol)
                        {
                            foreach (ElementId similarTypeId in familySymbol.GetSimilarTypes())
                            {
                                using (Element similarType = revitModelData.RvtDocument.GetElement(similarTypeId))
                                {
                                    if (similarType.get_Parameter(GlobalSettings.RbimLoadBearingParameterGuid)?.AsInteger() == 1)
                                    {
                                        // A similar type may already have been added through
                                        // another element's type, hence the key check.
                                        if (!loadBearingTypes.ContainsKey(similarType.Id.IntegerValue))
                                            loadBearingTypes.Add(similarType.Id.IntegerValue, similarType.Name);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return loadBearingTypes;
        }

        /// <summary>
        /// One pass over every view-independent element type fills two maps keyed by type id. One
        /// holds the function text from GetElementFunction, returned through the out parameter; the
        /// other holds the RBIM material, null for types without a usable one. The export methods
        /// build these once and then index them per element.
        /// </summary>
        internal static Dictionary<int, RbmCommon.Models.RbimMaterial> GetFunctionAndMaterialLookup(RevitModelData revitModelData, out Dictionary<int, string> typeFunctionLookup)
        {
            IList<Element> types = new FilteredElementCollector(revitModelData.RvtDocument)
                .WhereElementIsViewIndependent()
                .WhereElementIsElementType()
                .ToElements();

            Dictionary<int, RbmCommon.Models.RbimMaterial> typeIds = new Dictionary<int, RbmCommon.Models.RbimMaterial>(types.Count);
            typeFunctionLookup = new Dictionary<int, string>(types.Count);

            for (int i = 0; i < types.Count; i++)
            {
                typeFunctionLookup.Add(types[i].Id.IntegerValue, GetElementFunction(types[i]));
                typeIds.Add(types[i].Id.IntegerValue, GetElementMaterial(revitModelData, types[i]));
            }

            return typeIds;
        }

        /// <summary>
        /// Material half of GetFunctionAndMaterialLookup, without reading the function flags.
        /// </summary>
        internal static Dictionary<int, RbmCommon.Models.RbimMaterial> GetMaterialsPerType(RevitModelData revitModelData)
        {
            IList<Element> types = new FilteredElementCollector(revitModelData.RvtDocument)
                .WhereElementIsViewIndependent()
                .WhereElementIsElementType()
                .ToElements();

            Dictionary<int, RbmCommon.Models.RbimMaterial> typeIds = new Dictionary<int, RbmCommon.Models.RbimMaterial>(types.Count);

            for (int i = 0; i < types.Count; i++)
            {
                typeIds.Add(types[i].Id.IntegerValue, GetElementMaterial(revitModelData, types[i]));
            }

            return typeIds;
        }

        /// <summary>
        /// Builds one export row per id, each with its type function, full element info and stored
        /// connections, and copies drawConnections to every row. Type lookups are collected on each
        /// call. The element's type id must be a key of the function lookup, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private static List<RbmCommon.Models.ExportConnectionData> CreateExportList(RevitModelData revitModelData, IReversibileModuleStorage<ReversibileModuleExStorage> storage, List<ElementId> connectedElements, bool drawConnections = true)
        {
            Dictionary<int, string> intermediaryTypes = GetIntermediaryTypes(revitModelData);
            Dictionary<int, RbmCommon.Models.RbimMaterial> elementMaterialTypeLookup = GetFunctionAndMaterialLookup(revitModelData, out Dictionary<int, string> elementFunctionValues);

            List<RbmCommon.Models.ExportConnectionData> exportConnectionData = new List<RbmCommon.Models.ExportConnectionData>();

            foreach (ElementId connectedElementId in connectedElements)
            {
                using (Element element = revitModelData.RvtDocument.GetElement(connectedElementId))
                {
                    exportConnectionData.Add(new RbmCommon.Models.ExportConnectionData()
                    {
                        Function = elementFunctionValues[element.GetTypeId().IntegerValue],
                        DrawElementConnections = drawConnections,
                        BasicInfo = GetElementInfo(revitModelData, element, intermediaryTypes),
                        Connections = storage.GetExistingConnectionsOnElement(element)
                    });
                }
            }

            return exportConnectionData;
        }

        /// <summary>
        /// True only when ids is non-empty and the collector over those ids counts as many elements
        /// as were given. No ids gives false without creating a collector.
        /// </summary>
        internal static bool ElementsExistsInModel(RevitModelData revitModelData, IEnumerable<int> ids)
        {
            var count = ids.Count();

            if (count == 0)
                return false;

            return new FilteredElementCollector(revitModelData.RvtDocument, ids.Select(x => new ElementId(x)).ToList()).GetElementCount() == count;
        }

        /// <summary>
        /// Returns the given ids whose elements are not element types. An empty input gives an
        /// empty list without creating a collector.
        /// </summary>
        internal static List<ElementId> ElementsIdsExistsInModel(RevitModelData revitModelData, IEnumerable<int> ids)
        {
            List<ElementId> foundElementIds = new();
            var count = ids.Count();

            if (count == 0)
                return foundElementIds;

            return new FilteredElementCollector(revitModelData.RvtDocument, ids.Select(x => new ElementId(x)).ToList()).WhereElementIsNotElementType().ToElementIds().ToList();
        }
        /// <summary>
        /// Counts how many of elementsToFilter hold an entity of the schema. The list goes to the
        /// collector as given, so callers pass a non-empty list.
        /// </summary>
        internal static int NumberOfElementsThatHaveSchema(RevitModelData revitModelData, Guid schemaGuid, List<int> elementsToFilter)
        {
            FilteredElementCollector collector = new FilteredElementCollector(revitModelData.RvtDocument, elementsToFilter.Select(x => new ElementId(x)).ToList());

            return collector.WherePasses(new ExtensibleStorageFilter(schemaGuid)).GetElementCount();
        }

        /// <summary>
        /// Counts across the whole document, types and instances alike, since no type filter is
        /// applied.
        /// </summary>
        internal static int TotalNumberOfElementsThatHaveSchema(RevitModelData revitModelData, Guid schemaGuid)
        {
            FilteredElementCollector collector = new FilteredElementCollector(revitModelData.RvtDocument);

            return collector.WherePasses(new ExtensibleStorageFilter(schemaGuid)).GetElementCount();
        }

        /// <summary>
        /// Compares only the counts of elements with connection data and with assembly-sequence
        /// data, and a model with neither gives false. Equal counts over different elements still
        /// give true, as with connected {1,2} and in assembly {2,3};
        /// SelectElementsInvalidForTotalRPCalculation finds such differences.
        /// </summary>
        internal static bool IsEqualNumberOfConnectedAndElementsInAssembly(RevitModelData revitModelData)
        {
            int numberOfConnectedElements = TotalNumberOfElementsThatHaveSchema(revitModelData, ReversibileModuleExStorage.ExDataGuid);
            int numberOfElementsInAssembly = TotalNumberOfElementsThatHaveSchema(revitModelData, AssemblySequenceExStorage.ExDataGuid);


            if (numberOfConnectedElements == 0 && numberOfElementsInAssembly == 0)
                return false;

            return numberOfConnectedElements == numberOfElementsInAssembly;
        }


        /// <summary>
        /// Selects the elements holding only one of the two entities, connection data or
        /// assembly-sequence data. Example: in assembly {1,2,3} and connected {2,3,4} have equal
        /// counts, so the else branch yields [4, 1]. When the two sets match, the difference is
        /// empty and the selection is cleared.
        /// </summary>
        internal static void SelectElementsInvalidForTotalRPCalculation(RevitModelData revitModelData)
        {
            FilteredElementCollector collector = new FilteredElementCollector(revitModelData.RvtDocument);
            ICollection<ElementId> elementInAssemblyIds = collector.WherePasses(new ExtensibleStorageFilter(AssemblySequenceExStorage.ExDataGuid)).ToElementIds();

            FilteredElementCollector collector2 = new FilteredElementCollector(revitModelData.RvtDocument);
            ICollection<ElementId> connectedElementIds = collector2.WherePasses(new ExtensibleStorageFilter(ReversibileModuleExStorage.ExDataGuid)).ToElementIds();

            List<ElementId> difference;

            // Each id set is searched for ids missing from the other one, and those ids become the
            // selection; the larger set's are listed first.
            if (elementInAssemblyIds.Count > connectedElementIds.Count)
                difference = elementInAssemblyIds.Except(connectedElementIds, new IdComparer()).Concat(connectedElementIds.Except(elementInAssemblyIds, new IdComparer())).ToList();
            else
                difference = connectedElementIds.Except(elementInAssemblyIds, new IdComparer()).Concat(elementInAssemblyIds.Except(connectedElementIds, new IdComparer())).ToList();

            SelectElements(revitModelData, difference);
        }

        #endregion
    }
}
