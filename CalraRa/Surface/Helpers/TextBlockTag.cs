/*
 * Carries a font color in a TextBlock's Tag; the text helper applies it when styling that block.
 */
using System.Windows.Media;

namespace CalraRa.Surface.Helpers
{
    public class TextBlockTag
    {
        public Color FontColor { get; set; }
        public TextBlockTag(Color FontColor)
        {
            this.FontColor = FontColor;
        }
    }
}
