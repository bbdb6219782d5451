using System.Collections.Generic;

namespace RbmCommon.Models
{
    /// <summary>
    /// The element rows of a report or export, with the function and material of each type.
    /// </summary>
    public class ModelExport
    {
        /// <summary>
        /// Report rows; null when the collection was cancelled.
        /// </summary>
        public List<ElementReportData> Elements { get; set; }

        public List<ExportElement> ExportElements { get; set; }

        /// <summary>
        /// Type id to element function.
        /// </summary>
        public Dictionary<int, string> TypeFunctionLookup { get; set; }

        /// <summary>
        /// Type id to RBIM material; null for a type without one.
        /// </summary>
        public Dictionary<int, RbimMaterial> TypeMaterialLookup { get; set; }
    }
}
