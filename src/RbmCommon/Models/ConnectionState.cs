namespace RbmCommon.Models
{
    /// <summary>
    /// Stored connection values used as bounds when colouring: FLOOR equals a removed connection
    /// (-2), and values from INTERMEDIARY (250) up are hazardous connections.
    /// </summary>
    public enum ConnectionState
    {
        FLOOR = -2,
        INTERMEDIARY = 250
    }
}
