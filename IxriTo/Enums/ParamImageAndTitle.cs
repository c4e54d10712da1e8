/*
 * Places an image relative to its text: inside, left, right or as background, with ImageCenter as
 * the zero default.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum ParamImageAndTitle
    {
        [Description("PictureInside")]ImageCenter = 0,
        [Description("ImageOnTheLeft")]ImageLeft = 1,
        [Description("ImageOnTheRight")]ImageRight = 2,
        [Description("PictureAsBackground")]ImageAsBackground = 3
    }
}
