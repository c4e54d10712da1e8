using System;
using System.ComponentModel;
using System.Reflection;

namespace IxriTo.Utils
{
    public static class StringUtils
    {
        /// <summary>
        /// Cuts the text to maxLength characters and appends the suffix when it was longer.
        /// </summary>
        public static string Truncate(string value, int maxLength, string suffix)
        {
            if (string.IsNullOrEmpty(value) || value.Length <= maxLength)
                return value;
            return value.Substring(0, maxLength) + suffix;
        }

        /// <summary>
        /// The Description attribute of the enum member, or its name when it has none.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute != null ? attribute.Description : value.ToString();
        }
    }
}
