/*
 * Two web view modes: the default view, or one that shows a keyboard.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum ParamHtml
    {
        [Description("DefaultView")]DefaultView = 0,
        [Description("ShowKeyboard")]ShowKeyboard = 1
    }
}
