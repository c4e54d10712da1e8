/*
 * A region either plays in a loop, which is the zero default, or acts as an interactive screen.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum RegionType
    {
        [Description("LoopPlayback")]PLAYING_IN_LOOP = 0,
        [Description("InteractiveScreen")]INTERACTIVE_SCREEN = 1
    }
}
