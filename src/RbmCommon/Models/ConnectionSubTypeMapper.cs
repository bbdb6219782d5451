namespace RbmCommon.Models
{
    /// <summary>
    /// Maps a typed connection (200 to 212) to its hazardous equivalent (250 to 262) and back.
    /// Every other value is returned unchanged.
    /// </summary>
    public static class ConnectionSubTypeMapper
    {
        private const int HazardousOffset = 50;

        public static ConnectionSubType GetEquivalentHazardousConnection(ConnectionSubType connectionSubType)
        {
            if (connectionSubType >= ConnectionSubType.Class_0 && connectionSubType <= ConnectionSubType.Class_12)
            {
                return connectionSubType + HazardousOffset;
            }

            return connectionSubType;
        }

        public static ConnectionSubType GetEquivalentNonHazardousConnection(ConnectionSubType connectionSubType)
        {
            if (connectionSubType >= ConnectionSubType.Class_0_Hazardous && connectionSubType <= ConnectionSubType.Class_12_Hazardous)
            {
                return connectionSubType - HazardousOffset;
            }

            return connectionSubType;
        }
    }
}
