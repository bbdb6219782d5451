using System.Collections.Generic;

namespace RbmCommon.Models
{
    /// <summary>
    /// The RBIM material database: name, technical lifecycle (years), hazard, density (kg/m³) and
    /// embodied carbon (kgCO2e/kg). Every non-hazardous material also exists as a hazardous
    /// variant with a hazardous surface coating (" (HSC)") and as one marked hazardous (" (HM)").
    /// </summary>
    public static class MaterialProvider
    {
        private static readonly List<RbimMaterial> BaseMaterials = new List<RbimMaterial>
        {
            new RbimMaterial("Aluminium", 50, HazardType.None, 2700, 8.2),
            new RbimMaterial("Asbestos cement", 30, HazardType.Asbestos, 1800, 1.0),
            new RbimMaterial("Bitumen", 25, HazardType.None, 1050, 0.4),
            new RbimMaterial("Brick", 100, HazardType.None, 1900, 0.24),
            new RbimMaterial("Ceramic tile", 50, HazardType.None, 2000, 0.78),
            new RbimMaterial("Concrete", 100, HazardType.None, 2400, 0.13),
            new RbimMaterial("Copper", 60, HazardType.None, 8900, 2.7),
            new RbimMaterial("Cross-laminated timber", 60, HazardType.None, 480, 0.44),
            new RbimMaterial("Glass", 40, HazardType.None, 2500, 1.4),
            new RbimMaterial("Glulam", 60, HazardType.None, 470, 0.51),
            new RbimMaterial("Gypsum board", 30, HazardType.None, 800, 0.39),
            new RbimMaterial("Lead", 60, HazardType.OtherChemicals, 11340, 1.7),
            new RbimMaterial("Mineral wool", 50, HazardType.None, 30, 1.3),
            new RbimMaterial("PVC", 30, HazardType.None, 1380, 3.1),
            new RbimMaterial("Reinforced concrete", 100, HazardType.None, 2500, 0.18),
            new RbimMaterial("Stainless steel", 100, HazardType.None, 7900, 6.15),
            new RbimMaterial("Steel", 100, HazardType.None, 7850, 1.55),
            new RbimMaterial("Stone", 100, HazardType.None, 2600, 0.08),
            new RbimMaterial("Timber", 60, HazardType.None, 500, 0.26)
        };

        private static readonly Dictionary<string, RbimMaterial> MaterialsByName = CreateMaterialsByName();

        /// <summary>
        /// Reads back the text of the "RBIM Material" parameter, as written by
        /// RbimMaterial.GetMaterialName. Returns null for text that names no material.
        /// </summary>
        public static RbimMaterial GetRbimMaterial(string rbimMaterialParameterValue)
        {
            return MaterialsByName.TryGetValue(rbimMaterialParameterValue, out RbimMaterial material) ? material : null;
        }

        /// <summary>
        /// The base materials, without the HSC and HM variants, for the material picker.
        /// </summary>
        public static List<RbimMaterial> GetMaterialsWithoutAdditionalHazards()
        {
            return BaseMaterials;
        }

        private static Dictionary<string, RbimMaterial> CreateMaterialsByName()
        {
            Dictionary<string, RbimMaterial> materials = new Dictionary<string, RbimMaterial>();

            foreach (RbimMaterial material in BaseMaterials)
            {
                materials.Add(material.Name, material);

                if (material.IsHazardousMaterial)
                {
                    continue;
                }

                // A hazardous coating is a chemical hazard; a material marked hazardous is one
                // whose vapours must be recovered.
                string coatedName = material.GetMaterialName(true, false);
                materials.Add(coatedName, new RbimMaterial(coatedName, material.TechnicalLifecycle, HazardType.Chemical, material.Density, material.EmbodiedCarbon));
                string hazardousName = material.GetMaterialName(false, true);
                materials.Add(hazardousName, new RbimMaterial(hazardousName, material.TechnicalLifecycle, HazardType.VapourRecover, material.Density, material.EmbodiedCarbon));
            }

            return materials;
        }
    }
}
