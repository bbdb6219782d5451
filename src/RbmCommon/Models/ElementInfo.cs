namespace RbmCommon.Models
{
    /// <summary>
    /// The RBIM data of one element as read from the model. Area is in m², Volume in m³.
    /// </summary>
    public class ElementInfo
    {
        public int ElementId { get; set; }

        public double Area { get; set; }

        public double Volume { get; set; }

        /// <summary>
        /// "Family: Type".
        /// </summary>
        public string FamilyTypeName { get; set; }

        public string FamilyName { get; set; }

        public string TypeName { get; set; }

        public string AssemblySequenceNumber { get; set; }

        public string Category { get; set; }

        public string LevelName { get; set; }

        public string ElementCondition { get; set; }

        public string DisassemblySteps { get; set; }

        public bool OnSiteReuse { get; set; }

        public DisassemblyTypology DisassemblyTypology { get; set; }

        public string Space { get; set; }

        public string Product { get; set; }

        public double TotalRP { get; set; }

        /// <summary>
        /// Null when the type has no RBIM material.
        /// </summary>
        public RbimMaterial Material { get; set; }

        /// <summary>
        /// Year of the last renovation, 0 when none.
        /// </summary>
        public int RenovationYear { get; set; }

        public bool IsIntermediary { get; set; }

        /// <summary>
        /// Remaining lifecycle in years; int.MinValue means not computed yet.
        /// </summary>
        public int RemainingLifecycleValue { get; set; } = int.MinValue;
    }
}
