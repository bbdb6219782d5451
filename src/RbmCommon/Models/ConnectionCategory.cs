using System.ComponentModel;

namespace RbmCommon.Models
{
    /// <summary>
    /// Top level of the connection-type tree (see ConnectionTypesByCategoryHierarchy).
    /// </summary>
    public enum ConnectionCategory
    {
        [Description("Dry connections")]
        Dry = 1,

        [Description("Wet connections")]
        Wet = 2,

        [Description("Special connections")]
        Special = 3
    }
}
