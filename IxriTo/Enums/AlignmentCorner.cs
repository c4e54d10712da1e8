/*
 * Names the four corners an element can be anchored to, each tagged with a DescriptionAttribute
 * string that can be read back through reflection.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum AlignmentCorner
    {
        [Description("LeftTopCorner")]LEFT_TOP = 0,
        [Description("LeftBottomCorner")]LEFT_BOTTOM = 1,
        [Description("RightTopCorner")]RIGHT_TOP = 2,
        [Description("RightBottomCorner")]RIGHT_BOTTOM = 3
    }
}
