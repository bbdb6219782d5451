namespace RbmCommon.Models
{
    /// <summary>
    /// One entry of the RBIM material database (see MaterialProvider).
    /// </summary>
    public class RbimMaterial
    {
        /// <summary>
        /// Appended to the name of a material with a hazardous surface coating.
        /// </summary>
        private const string HazardousSurfaceCoatingSuffix = " (HSC)";

        /// <summary>
        /// Appended to the name of a material marked as hazardous.
        /// </summary>
        private const string HazardousMaterialSuffix = " (HM)";

        private readonly HazardType hazardType;

        public RbimMaterial(string name, int technicalLifecycle, HazardType hazardType, double density, double embodiedCarbon)
        {
            Name = name;
            TechnicalLifecycle = technicalLifecycle;
            this.hazardType = hazardType;
            Density = density;
            EmbodiedCarbon = embodiedCarbon;
        }

        /// <summary>
        /// The text stored in the "RBIM Material" type parameter.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Technical lifecycle in years.
        /// </summary>
        public int TechnicalLifecycle { get; }

        /// <summary>
        /// Density in kg/m³.
        /// </summary>
        public double Density { get; }

        /// <summary>
        /// Embodied carbon in kgCO2e/kg.
        /// </summary>
        public double EmbodiedCarbon { get; }

        public bool IsHazardousMaterial => hazardType != HazardType.None;

        public HazardType GetMaterialHazardType()
        {
            return hazardType;
        }

        /// <summary>
        /// Display text of the hazard type.
        /// </summary>
        public string GetMaterialHazardTypeString()
        {
            switch (hazardType)
            {
                case HazardType.OtherChemicals:
                    return "Other chemicals";
                case HazardType.VapourRecover:
                    return "Vapour recover";
                default:
                    return hazardType.ToString();
            }
        }

        /// <summary>
        /// The text to store in the "RBIM Material" parameter: the name, the name with " (HSC)"
        /// for a hazardous surface coating, or with " (HM)" when marked as hazardous. The coating
        /// wins when both are asked for. A material that is already hazardous keeps its name.
        /// </summary>
        public string GetMaterialName(bool useMaterialWithHazardousCoating, bool markMaterialAsHazardous)
        {
            if (IsHazardousMaterial)
            {
                return Name;
            }

            if (useMaterialWithHazardousCoating)
            {
                return Name + HazardousSurfaceCoatingSuffix;
            }

            if (markMaterialAsHazardous)
            {
                return Name + HazardousMaterialSuffix;
            }

            return Name;
        }
    }
}
