using System.Collections.Generic;

namespace RbmCommon.Models
{
    /// <summary>
    /// An element row to send to the RBIM platform: its report data and its reuse-potential
    /// indicators.
    /// </summary>
    public class ExportElement
    {
        public ExportElement(ElementReportData data)
        {
            ReportData = data;
            ElementId = data.ElementId;
        }

        public int ElementId { get; }

        public ElementReportData ReportData { get; }

        /// <summary>
        /// "R1" to "R8" and "Total RP", once AddReusePotentialIndicatorParameters has run.
        /// </summary>
        public Dictionary<string, double> ReusePotentialIndicators { get; } = new Dictionary<string, double>();

        public void AddReusePotentialIndicatorParameters(ReusePotentialIndicator indicator)
        {
            ReusePotentialIndicators["R1"] = indicator.R1;
            ReusePotentialIndicators["R2"] = indicator.R2;
            ReusePotentialIndicators["R3"] = indicator.R3;
            ReusePotentialIndicators["R4"] = indicator.R4;
            ReusePotentialIndicators["R5"] = indicator.R5;
            ReusePotentialIndicators["R6"] = indicator.R6;
            ReusePotentialIndicators["R7"] = indicator.R7;
            ReusePotentialIndicators["R8"] = indicator.R8;
            ReusePotentialIndicators["Total RP"] = indicator.TotalRPScore;
        }
    }
}
