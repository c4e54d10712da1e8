/*
 * Chooses how content is scaled to its area; FILL is zero and therefore the default value of the
 * type.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum AspectRatioType
    {
        [Description("Stretch")]FILL = 0,
        [Description("StretchProportionally")]PROPORTIONAL = 1,
        [Description("StretchProportionallyFillAllSpace")]UNIFORM_TO_FILL = 2
    }
}
