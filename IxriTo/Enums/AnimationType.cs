/*
 * Lists transition animations. RANDOM is zero, so an unset AnimationType value means random, and
 * Description strings need not match member names, as FADE_IN_OUT_WAIT shows.
 */
using System;
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum AnimationType
    {
        [Description("Random")]RANDOM = 0,
        [Description("NoAnimation")]NO_ANIMATION = 1,
        [Description("FadeInOut")]FADE_IN_OUT = 2,
        [Description("FadeInOutDelayed")]FADE_IN_OUT_WAIT = 3,
        [Description("FromLeft")]FROM_LEFT = 4,
        [Description("FromRight")]FROM_RIGHT = 5,
        [Description("FromBottom")]FROM_BOTTOM = 6,
        [Description("FromTop")]FROM_TOP = 7,
        [Description("FadeIn")]FADE_IN = 8
    }
}
