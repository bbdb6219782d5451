/*
 * Holds one static lookup table from connection category to connection type to an ordered list of
 * subtypes. The table is built once, when the class is first used, and the class has no methods.
 * Its entries are ConnectionSubType values, whose numbers are what the connection maps store;
 * ConnectionSubTypeMapper adds 50 to give the hazardous form, e.g. Class_5 (205) becomes 255.
 */
using System.Collections.Generic;

namespace RbmCommon.Models
{
    /// <summary>
    /// The connection-type tree of the connection dialog: category, then type, then the
    /// non-hazardous subtypes from low to high risk. Hazardous subtypes are chosen through the
    /// dialog's hazard option, not listed here.
    /// </summary>
    public static class ConnectionTypesByCategoryHierarchy
    {
        /// <summary>
        /// List order follows risk, not enum value: Dry, Horizontal gives Class_5 (205), Class_6
        /// (206), then Class_1 (201). Dry has four types, while Wet and Special have one each.
        /// ConnectionType's NoConnection and FromConnection are never keys, and Removed, Existing
        /// and the values below 100 appear in no list. Each of the thirteen subtypes Class_0 to
        /// Class_12 appears exactly once.
        /// </summary>
        public static readonly Dictionary<ConnectionCategory, Dictionary<ConnectionType, List<ConnectionSubType>>> SubTypesByCategory =
            new Dictionary<ConnectionCategory, Dictionary<ConnectionType, List<ConnectionSubType>>>()
            {
                [ConnectionCategory.Dry] = new Dictionary<ConnectionType, List<ConnectionSubType>>()
                {
                    [ConnectionType.Neutral] = new List<ConnectionSubType>
                    {
                        ConnectionSubType.Class_0
                    },
                    [ConnectionType.Horizontal] = new List<ConnectionSubType>
                    {
                        ConnectionSubType.Class_5,
                        ConnectionSubType.Class_6,
                        ConnectionSubType.Class_1
                    },
                    [ConnectionType.Vertical] = new List<ConnectionSubType>
                    {
                        ConnectionSubType.Class_7,
                        ConnectionSubType.Class_8,
                        ConnectionSubType.Class_2
                    },
                    [ConnectionType.LoadBearing] = new List<ConnectionSubType>
                    {
                        ConnectionSubType.Class_4,
                        ConnectionSubType.Class_3
                    }
                },
                [ConnectionCategory.Wet] = new Dictionary<ConnectionType, List<ConnectionSubType>>()
                {
                    [ConnectionType.Wet] = new List<ConnectionSubType>
                    {
                        ConnectionSubType.Class_9,
                        ConnectionSubType.Class_10
                    }
                },
                [ConnectionCategory.Special] = new Dictionary<ConnectionType, List<ConnectionSubType>>()
                {
                    [ConnectionType.Special] = new List<ConnectionSubType>
                    {
                        ConnectionSubType.Class_11,
                        ConnectionSubType.Class_12
                    }
                }
            };
    }
}
