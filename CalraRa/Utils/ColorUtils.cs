using System.Drawing;

namespace CalraRa.Utils
{
    public static class ColorUtils
    {
        /// <summary>
        /// The colour as "#AARRGGBB", the form the config colours use.
        /// </summary>
        public static string ToString(Color color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }
    }
}
