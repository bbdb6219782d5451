using System.Collections.Generic;
using System.Linq;

namespace RbmCommon.Models
{
    /// <summary>
    /// Colour of every connection subtype: high risk in red shades, moderate in orange, low in
    /// green-yellow, neutral in green, wet in blue and special in purple. A hazardous subtype has
    /// the colour of its non-hazardous equivalent.
    /// </summary>
    public static class ConnectionSubTypesColors
    {
        /// <summary>
        /// R, G and B of each subtype. Removed and Existing come first; the entries after them
        /// are the palette the connection dialog shows.
        /// </summary>
        public static readonly Dictionary<ConnectionSubType, byte[]> ConnectionColorAsRGBBytes = new Dictionary<ConnectionSubType, byte[]>()
        {
            [ConnectionSubType.Removed] = new byte[] { 128, 128, 128 },
            [ConnectionSubType.Existing] = new byte[] { 217, 217, 217 },
            [ConnectionSubType.Class_0] = new byte[] { 0, 176, 80 },
            [ConnectionSubType.Class_1] = new byte[] { 192, 0, 0 },
            [ConnectionSubType.Class_2] = new byte[] { 255, 0, 0 },
            [ConnectionSubType.Class_3] = new byte[] { 153, 0, 51 },
            [ConnectionSubType.Class_4] = new byte[] { 255, 153, 0 },
            [ConnectionSubType.Class_5] = new byte[] { 146, 208, 80 },
            [ConnectionSubType.Class_6] = new byte[] { 255, 192, 0 },
            [ConnectionSubType.Class_7] = new byte[] { 196, 215, 155 },
            [ConnectionSubType.Class_8] = new byte[] { 247, 150, 70 },
            [ConnectionSubType.Class_9] = new byte[] { 91, 155, 213 },
            [ConnectionSubType.Class_10] = new byte[] { 47, 85, 151 },
            [ConnectionSubType.Class_11] = new byte[] { 177, 160, 199 },
            [ConnectionSubType.Class_12] = new byte[] { 112, 48, 160 },
            [ConnectionSubType.Class_0_Hazardous] = new byte[] { 0, 176, 80 },
            [ConnectionSubType.Class_1_Hazardous] = new byte[] { 192, 0, 0 },
            [ConnectionSubType.Class_2_Hazardous] = new byte[] { 255, 0, 0 },
            [ConnectionSubType.Class_3_Hazardous] = new byte[] { 153, 0, 51 },
            [ConnectionSubType.Class_4_Hazardous] = new byte[] { 255, 153, 0 },
            [ConnectionSubType.Class_5_Hazardous] = new byte[] { 146, 208, 80 },
            [ConnectionSubType.Class_6_Hazardous] = new byte[] { 255, 192, 0 },
            [ConnectionSubType.Class_7_Hazardous] = new byte[] { 196, 215, 155 },
            [ConnectionSubType.Class_8_Hazardous] = new byte[] { 247, 150, 70 },
            [ConnectionSubType.Class_9_Hazardous] = new byte[] { 91, 155, 213 },
            [ConnectionSubType.Class_10_Hazardous] = new byte[] { 47, 85, 151 },
            [ConnectionSubType.Class_11_Hazardous] = new byte[] { 177, 160, 199 },
            [ConnectionSubType.Class_12_Hazardous] = new byte[] { 112, 48, 160 },
            [ConnectionSubType.ConnectionsNotCreatedInProject] = new byte[] { 255, 255, 255 },
            [ConnectionSubType.Unspecified] = new byte[] { 255, 255, 255 },
            [ConnectionSubType.Unknown] = new byte[] { 255, 255, 255 },
            [ConnectionSubType.Unchecked] = new byte[] { 255, 255, 255 },
            [ConnectionSubType.DeleteConection] = new byte[] { 255, 255, 255 }
        };

        /// <summary>
        /// The same colours as "#RRGGBB", keyed by ConnectionSubType.ToString(), in the same order.
        /// </summary>
        public static readonly Dictionary<string, string> ConnectionColorAsRGBString = ConnectionColorAsRGBBytes
            .ToDictionary(x => x.Key.ToString(), x => $"#{x.Value[0]:X2}{x.Value[1]:X2}{x.Value[2]:X2}");
    }
}
