using System.Windows.Input;

namespace CalraRa.Utils
{
    public static class ShortcutUtils
    {
        /// <summary>
        /// The pressed key with the held modifiers, e.g. "Ctrl+Shift+D1" or "Right"; empty for a
        /// modifier key pressed alone.
        /// </summary>
        public static string GetString(Key key)
        {
            return GetString(key, Keyboard.Modifiers);
        }

        public static string GetString(Key key, ModifierKeys modifiers)
        {
            switch (key)
            {
                case Key.None:
                case Key.LeftCtrl:
                case Key.RightCtrl:
                case Key.LeftShift:
                case Key.RightShift:
                case Key.LeftAlt:
                case Key.RightAlt:
                case Key.LWin:
                case Key.RWin:
                    return "";
            }
            return ((modifiers & ModifierKeys.Control) != 0 ? "Ctrl+" : "")
                + ((modifiers & ModifierKeys.Shift) != 0 ? "Shift+" : "")
                + ((modifiers & ModifierKeys.Alt) != 0 ? "Alt+" : "")
                + key;
        }
    }
}
