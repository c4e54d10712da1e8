/*
 * Three font styles; unlike the other enums, these members use mixed-case names and their
 * Description strings are Polish words rather than English tokens.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum FontStyleType
    {
        [Description("Normalna")]Normal = 0,
        [Description("Ukośna")]Italic = 1,
        [Description("Pogrubiona")]Bold = 2
    }
}
