/*
 * Where an image's title and description appear: hidden at zero, then three top positions (1–3)
 * and three bottom positions (4–6), each group ordered left, middle, right.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum ParamImage
    {
        [Description("HideTitleAndDescription")]NoTitleAndDesc = 0,
        [Description("TitleOnTheTopLeft")]TitleLeft = 1,
        [Description("TitleInTheTopMiddle")]TitleCenter = 2,
        [Description("TitleOnTheTopRight")]TitleRight = 3,
        [Description("TitleOnTheBottomLeft")]TitleBottomLeft = 4,
        [Description("TitleInTheBottomMiddle")]TitleBottomCenter = 5,
        [Description("TitleOnTheBottomRight")]TitleBottomRight = 6
    }
}
