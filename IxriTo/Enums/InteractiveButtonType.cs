/*
 * Kinds of button on an interactive screen. Several Description strings differ from the member
 * names: for example, PREV_BUTTON is described as Back and POSITION_BUTTON as Button.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum InteractiveButtonType
    {
        [Description("MenuButton")] MENU_BUTTON = 0,
        [Description("NextButton")] NEXT_BUTTON = 1,
        [Description("Button")] POSITION_BUTTON = 2,
        [Description("Home")] HOME_BUTTON = 3,
        [Description("Back")] PREV_BUTTON = 4,
        [Description("Like")] LIKE_BUTTON = 5,
        [Description("Dislike")] DISLIKE_BUTTON = 6
    }
}
