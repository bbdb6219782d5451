using System;
using System.Collections.Generic;

namespace RbmCommon.Models
{
    /// <summary>
    /// Scoring table of the RP4 indicator (connection types): the score and the weight of each
    /// stored connection value. R4 is the weighted mean of the scores of an element's connections.
    /// </summary>
    public static class ConnectionSubtypeRPIndicatorStats
    {
        /// <summary>
        /// Special (D3/D4) connection values, keyed by value. A connection with one of these
        /// values sets R4 to 0.2 regardless of the other connections. No such subtype is defined in
        /// ConnectionSubType, so the table is empty.
        /// </summary>
        public static readonly Dictionary<int, ConnectionSubType> SpecialConnectionTypes = new Dictionary<int, ConnectionSubType>();

        /// <summary>
        /// Weight of a connection in the R4 mean: 0 for a removed connection (-2), 1 otherwise.
        /// </summary>
        public static double GetImpactFactor(int connectionValue)
        {
            return connectionValue == (int)ConnectionSubType.Removed ? 0 : 1;
        }

        /// <summary>
        /// Score of a connection in the same bands as RP5: -2, -1 and 200 to 204 score 0.9, 205 to
        /// 208 score 0.6, 209 scores 0.4, 210 scores 0.3, 211 and 212 score 0.1. A hazardous
        /// connection (250 to 262) scores as its non-hazardous equivalent. Other values throw.
        /// </summary>
        public static double GetConnectionScore(int connectionValue)
        {
            int value = (int)ConnectionSubTypeMapper.GetEquivalentNonHazardousConnection((ConnectionSubType)connectionValue);

            switch (value)
            {
                case -2:
                case -1:
                case 200:
                case 201:
                case 202:
                case 203:
                case 204:
                    return 0.9;
                case 205:
                case 206:
                case 207:
                case 208:
                    return 0.6;
                case 209:
                    return 0.4;
                case 210:
                    return 0.3;
                case 211:
                case 212:
                    return 0.1;
                default:
                    throw new ArgumentOutOfRangeException(nameof(connectionValue), connectionValue, "No RP4 score for this connection value.");
            }
        }
    }
}
