using System;
using System.ComponentModel;
using System.Reflection;

namespace RbmCommon.Helpers.Description
{
    /// <summary>
    /// Reads the [Description] text of enum values.
    /// </summary>
    public static class SystemEnumDescription
    {
        /// <summary>
        /// The [Description] text of the enum member, or its name (ToString()) when it has none or
        /// the value is not a defined member.
        /// </summary>
        public static string GetSystemEnumDescription(Enum value)
        {
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static);
            DescriptionAttribute description = field?.GetCustomAttribute<DescriptionAttribute>();

            return description?.Description ?? name;
        }
    }
}
