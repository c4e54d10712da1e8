/*
 * Horizontal text alignment, with left at zero and so the default for an unset value.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum ParamText
    {
        [Description("AlignmentLeft")] ALIGNMENT_LEFT = 0,
        [Description("AlignmentCenter")] ALIGNMENT_CENTER = 1,
        [Description("AlignmentRight")] ALIGNMENT_RIGHT = 2
    }
}
