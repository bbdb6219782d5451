using System;

namespace RbmCommon.Models
{
    /// <summary>
    /// The eight reuse-potential indicators R1 to R8 of an element and their total.
    /// </summary>
    public class ReusePotentialIndicator
    {
        public double R1 { get; set; }

        public double R2 { get; set; }

        public double R3 { get; set; }

        public double R4 { get; set; }

        public double R5 { get; set; }

        public double R6 { get; set; }

        public double R7 { get; set; }

        public double R8 { get; set; }

        public bool HasD3D4Connection { get; set; }

        /// <summary>
        /// The mean of the indicators that hold a score (a value above 0 and at most 1), rounded to
        /// one decimal (halves away from zero) and at least 0.1. Indicators left at 0,
        /// NaN (R4 without connections) or 1000 (R2 when no rule matched) are left out; with none
        /// left the total is 0.1.
        /// </summary>
        public double TotalRPScore
        {
            get
            {
                double sum = 0;
                int count = 0;

                foreach (double value in new[] { R1, R2, R3, R4, R5, R6, R7, R8 })
                {
                    if (value > 0 && value <= 1)
                    {
                        sum += value;
                        count++;
                    }
                }

                if (count == 0)
                {
                    return 0.1;
                }

                double total = Math.Round(sum / count, 1, MidpointRounding.AwayFromZero);
                return Math.Max(0.1, total);
            }
        }
    }
}
