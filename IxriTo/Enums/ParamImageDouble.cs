/*
 * Proportions for a pair of images. Zero is the even 50To50 split, and the remaining values run
 * from 25To75 up to 75To25.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum ParamImageDouble
    {
        [Description("Proportions50To50")]Proportions50To50 = 0,
        [Description("Proportions25To75")]Proportions25To75 = 1,
        [Description("Proportions33To66")]Proportions33To66 = 2,
        [Description("Proportions66To33")]Proportions66To33 = 3,
        [Description("Proportions75To25")]Proportions75To25 = 4
    }
}
