using System;
using System.Collections.Generic;
using System.Globalization;

namespace RbmCommon.Models
{
    /// <summary>
    /// One element row of the reports, exports and property pane, with the values derived from its
    /// material. An instance also serves as the comparer that orders rows by assembly sequence
    /// number, then by id.
    /// </summary>
    public class ElementReportData : IComparer<ElementReportData>
    {
        /// <summary>
        /// Element function behind each RBIM function parameter, as CommonRevitAPIMethods.GetElementFunction names it.
        /// </summary>
        private static readonly Dictionary<string, string> FunctionsByParameterName = new Dictionary<string, string>()
        {
            ["RBIM Load-bearing (Base)"] = "Load-bearing",
            ["RBIM Enclosing"] = "Enclosing",
            ["RBIM Partitioning"] = "Partitioning",
            ["RBIM Installation Services"] = "Installation Services",
            ["RBIM Intermediary"] = "Intermediary",
            ["RBIM Multifunctional"] = "Multifunctional",
            ["RBIM Vertical Communication"] = "Vertical Communication",
            ["RBIM Equipment"] = "Equipment"
        };

        private readonly int renovationYear;

        public ElementReportData()
        {
        }

        public ElementReportData(ElementInfo info)
        {
            ElementId = info.ElementId;
            Area = info.Area;
            Volume = info.Volume;
            FamilyName = info.FamilyName;
            TypeName = info.TypeName;
            Category = info.Category;
            LevelName = info.LevelName;
            AssemblySequenceNumber = info.AssemblySequenceNumber;
            ElementCondition = info.ElementCondition;
            OnSiteReuse = info.OnSiteReuse;
            DisassemblyTypology = info.DisassemblyTypology;
            Space = info.Space;
            Product = info.Product;
            TotalRP = info.TotalRP;
            Material = info.Material;
            renovationYear = info.RenovationYear;
        }

        public string ElementFunction { get; set; }

        public int TypeId { get; set; }

        public int NumberOfConnections { get; set; }

        /// <summary>
        /// Connected element id to connection value (a ConnectionSubType as int).
        /// </summary>
        public Dictionary<int, int> ElementConnections { get; set; }

        /// <summary>
        /// ElementConnections with the values as ConnectionSubType, filled by the callers that need it.
        /// </summary>
        public Dictionary<int, ConnectionSubType> ElementConnectionsAsEnum { get; set; }

        public int ElementId { get; }

        /// <summary>
        /// Area in m².
        /// </summary>
        public double Area { get; }

        /// <summary>
        /// Volume in m³.
        /// </summary>
        public double Volume { get; }

        public string AreaString => Area.ToString("F2", CultureInfo.InvariantCulture) + " m²";

        public string VolumeString => Volume.ToString("F2", CultureInfo.InvariantCulture) + " m³";

        public string FamilyName { get; }

        public string TypeName { get; }

        public string Category { get; }

        public string LevelName { get; }

        public string AssemblySequenceNumber { get; }

        public string ElementCondition { get; }

        public bool OnSiteReuse { get; }

        public DisassemblyTypology DisassemblyTypology { get; }

        public string Space { get; }

        public string Product { get; }

        public double TotalRP { get; }

        /// <summary>
        /// Total RP as text with one decimal, or "Not calculated" while it is 0.
        /// </summary>
        public string TotalRPReport => TotalRP > 0 ? TotalRP.ToString("0.0", CultureInfo.InvariantCulture) : "Not calculated";

        /// <summary>
        /// Null when the type has no RBIM material.
        /// </summary>
        public RbimMaterial Material { get; }

        public string MaterialName => Material?.Name;

        public bool HasHazardousMaterial => Material?.IsHazardousMaterial == true;

        /// <summary>
        /// Years of technical life left, set by SetRemainingLifecycle; 0 without a material.
        /// </summary>
        public int RemainingLifecycle { get; private set; }

        /// <summary>
        /// Material mass in tonnes: volume (m³) × density (kg/m³) / 1000.
        /// </summary>
        public double MaterialTonnage => Material == null ? 0 : Volume * Material.Density / 1000;

        /// <summary>
        /// Embodied carbon of the material in kgCO2e/kg.
        /// </summary>
        public double EmbodiedCarbon => Material?.EmbodiedCarbon ?? 0;

        /// <summary>
        /// The reused share of the material tonnage.
        /// </summary>
        public double ReusedMaterialTonnage => MaterialTonnage * ReuseShare;

        /// <summary>
        /// The reused share of the embodied carbon, in kgCO2e/kg.
        /// </summary>
        public double ReusedCarbon => EmbodiedCarbon * ReuseShare;

        /// <summary>
        /// Recovery strategy at the end of the element's life: hazardous waste treatment for a
        /// hazardous material, reuse on site when so marked, otherwise by Total RP: from 0.7 reuse,
        /// from 0.5 refurbish, from 0.3 recycle, below that dispose.
        /// </summary>
        public string RecoveringLCOption
        {
            get
            {
                if (HasHazardousMaterial)
                {
                    return "Hazardous waste treatment";
                }

                if (OnSiteReuse)
                {
                    return "Reuse on site";
                }

                if (TotalRP >= 0.7)
                {
                    return "Reuse";
                }

                if (TotalRP >= 0.5)
                {
                    return "Refurbish";
                }

                if (TotalRP >= 0.3)
                {
                    return "Recycle";
                }

                return TotalRP > 0 ? "Dispose" : "Not calculated";
            }
        }

        /// <summary>
        /// Share of the element that is reused: none for a hazardous material, all of it for on-site
        /// reuse, otherwise its Total RP.
        /// </summary>
        private double ReuseShare
        {
            get
            {
                if (HasHazardousMaterial)
                {
                    return 0;
                }

                if (OnSiteReuse)
                {
                    return 1;
                }

                return TotalRP;
            }
        }

        /// <summary>
        /// Technical lifecycle minus the years since the last renovation, or since the project was
        /// built when there was none.
        /// </summary>
        public void SetRemainingLifecycle(int projectBuiltYear)
        {
            if (Material == null)
            {
                RemainingLifecycle = 0;
                return;
            }

            int startYear = renovationYear != 0 ? renovationYear : projectBuiltYear;
            RemainingLifecycle = Material.TechnicalLifecycle - DateTime.Now.Year + startYear;
        }

        /// <summary>
        /// 1 when the element function is the one behind the given RBIM function parameter (for
        /// example "RBIM Enclosing"), otherwise 0, as a type catalog writes a Yes/No value.
        /// </summary>
        public int GetElementFunctionAsFlag(string rbimParameterName)
        {
            if (FunctionsByParameterName.TryGetValue(rbimParameterName, out string function))
            {
                return function == ElementFunction ? 1 : 0;
            }

            return 0;
        }

        /// <summary>
        /// Orders by the numeric assembly sequence number (rows without a number last), then by
        /// ElementId.
        /// </summary>
        public int Compare(ElementReportData x, ElementReportData y)
        {
            int result = GetSequenceNumber(x).CompareTo(GetSequenceNumber(y));
            return result != 0 ? result : x.ElementId.CompareTo(y.ElementId);
        }

        private static int GetSequenceNumber(ElementReportData data)
        {
            return int.TryParse(data.AssemblySequenceNumber, out int number) ? number : int.MaxValue;
        }
    }
}
