using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using IxriTo.Enums;
using IxriTo.XmlTypes;

namespace MibeFen.Utils
{
    /// <summary>
    /// Applies a configured font (family, size, style, colour) to a text control.
    /// </summary>
    public static class FontUtils
    {
        /// <summary>
        /// A non-empty fontColor wins over the font's own colour.
        /// </summary>
        public static void PrepareTextBlock(TextBlock textBlock, FontData fontData, string fontColor)
        {
            Apply(textBlock, fontData, fontColor);
        }

        public static void PrepareLabel(Label label, FontData fontData)
        {
            Apply(label, fontData, null);
        }

        /// <summary>
        /// TextBlock and Control share the TextElement font properties. An empty name or a size
        /// of 0 keeps what the control has, as does a colour that can't be read.
        /// </summary>
        private static void Apply(DependencyObject control, FontData fontData, string fontColor)
        {
            if (control == null || fontData == null)
                return;
            if (!string.IsNullOrEmpty(fontData.Name))
                control.SetValue(TextElement.FontFamilyProperty, new FontFamily(fontData.Name));
            if (fontData.Size > 0)
                control.SetValue(TextElement.FontSizeProperty, fontData.Size);
            control.SetValue(TextElement.FontWeightProperty, fontData.Style == FontStyleType.Bold ? FontWeights.Bold : FontWeights.Normal);
            control.SetValue(TextElement.FontStyleProperty, fontData.Style == FontStyleType.Italic ? FontStyles.Italic : FontStyles.Normal);
            Color current = (control.GetValue(TextElement.ForegroundProperty) as SolidColorBrush)?.Color ?? Colors.Black;
            string color = string.IsNullOrEmpty(fontColor) ? fontData.Color : fontColor;
            control.SetValue(TextElement.ForegroundProperty, GraphicUtils.BrushFromColor(GraphicUtils.ColorFromString(color, current)));
        }
    }
}
