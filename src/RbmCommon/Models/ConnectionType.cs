using System.ComponentModel;

namespace RbmCommon.Models
{
    /// <summary>
    /// Middle level of the connection-type tree (see ConnectionTypesByCategoryHierarchy).
    /// NoConnection and FromConnection are compared with stored connection values: NoConnection
    /// equals a removed connection (-2) and values from FromConnection (250) up are hazardous.
    /// </summary>
    public enum ConnectionType
    {
        [Description("No connection")]
        NoConnection = -2,

        [Description("Neutral")]
        Neutral = 1,

        [Description("Horizontal")]
        Horizontal = 2,

        [Description("Vertical")]
        Vertical = 3,

        [Description("Load-bearing")]
        LoadBearing = 4,

        [Description("Wet")]
        Wet = 5,

        [Description("Special")]
        Special = 6,

        [Description("Hazardous connection")]
        FromConnection = 250
    }
}
