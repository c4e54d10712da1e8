/*
 * Image zoom effects. DISABLED is zero here, while in AnimationType zero is RANDOM, so the two
 * enums have different defaults.
 */
using System;
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum ImageAnimationType
    {
        [Description("Disabled")]DISABLED = 0,
        [Description("Random")]RANDOM = 1,
        [Description("ZoomIn")]ZOOM_IN = 2,
        [Description("ZoomOut")]ZOOM_OUT = 3
    }
}
