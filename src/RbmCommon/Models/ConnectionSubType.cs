using System.ComponentModel;

namespace RbmCommon.Models
{
    /// <summary>
    /// Type of a connection between two elements, stored as int in the connection maps.
    /// -2 marks a removed connection, -1 a detected connection without a type, 200 to 212 the typed
    /// connections (Class_N = 200 + N) and 250 to 262 their hazardous equivalents (+50). The values
    /// below ConnectionsNotCreatedInProject are states used by the dialogs and are never stored as
    /// typed connections. No two members share a value.
    /// </summary>
    public enum ConnectionSubType
    {
        [Description("Delete connection")]
        DeleteConection = -6,

        [Description("Unchecked")]
        Unchecked = -5,

        [Description("Unknown")]
        Unknown = -4,

        [Description("Unspecified")]
        Unspecified = -3,

        [Description("Removed")]
        Removed = -2,

        [Description("Detected, type not defined")]
        Existing = -1,

        /// <summary>
        /// Threshold: lower values are new or untyped connections, higher values typed ones.
        /// </summary>
        [Description("Connections not created in project")]
        ConnectionsNotCreatedInProject = 100,

        [Description("Neutral, no risk")]
        Class_0 = 200,

        [Description("Horizontal, high risk")]
        Class_1 = 201,

        [Description("Vertical, high risk")]
        Class_2 = 202,

        [Description("Load-bearing, high risk")]
        Class_3 = 203,

        [Description("Load-bearing, moderate risk")]
        Class_4 = 204,

        [Description("Horizontal, low risk")]
        Class_5 = 205,

        [Description("Horizontal, moderate risk")]
        Class_6 = 206,

        [Description("Vertical, low risk")]
        Class_7 = 207,

        [Description("Vertical, moderate risk")]
        Class_8 = 208,

        [Description("Wet, low risk")]
        Class_9 = 209,

        [Description("Wet, moderate risk")]
        Class_10 = 210,

        [Description("Special, moderate risk")]
        Class_11 = 211,

        [Description("Special, high risk")]
        Class_12 = 212,

        [Description("Neutral, no risk (hazardous)")]
        Class_0_Hazardous = 250,

        [Description("Horizontal, high risk (hazardous)")]
        Class_1_Hazardous = 251,

        [Description("Vertical, high risk (hazardous)")]
        Class_2_Hazardous = 252,

        [Description("Load-bearing, high risk (hazardous)")]
        Class_3_Hazardous = 253,

        [Description("Load-bearing, moderate risk (hazardous)")]
        Class_4_Hazardous = 254,

        [Description("Horizontal, low risk (hazardous)")]
        Class_5_Hazardous = 255,

        [Description("Horizontal, moderate risk (hazardous)")]
        Class_6_Hazardous = 256,

        [Description("Vertical, low risk (hazardous)")]
        Class_7_Hazardous = 257,

        [Description("Vertical, moderate risk (hazardous)")]
        Class_8_Hazardous = 258,

        [Description("Wet, low risk (hazardous)")]
        Class_9_Hazardous = 259,

        [Description("Wet, moderate risk (hazardous)")]
        Class_10_Hazardous = 260,

        [Description("Special, moderate risk (hazardous)")]
        Class_11_Hazardous = 261,

        [Description("Special, high risk (hazardous)")]
        Class_12_Hazardous = 262
    }
}
