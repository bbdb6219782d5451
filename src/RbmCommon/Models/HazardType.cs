namespace RbmCommon.Models
{
    /// <summary>
    /// Hazard of a material. OtherDispatch marks elements with hazardous connections. Use
    /// RbimMaterial.GetMaterialHazardTypeString for display, not ToString().
    /// </summary>
    public enum HazardType
    {
        None = 0,
        Asbestos = 1,
        Radioaktivity = 2,
        Mold = 3,
        OtherChemicals = 4,
        VapourRecover = 5,
        VapourDispense = 6,
        Chemical = 7,
        OtherDispatch = 8
    }
}
