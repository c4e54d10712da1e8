using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MibeFen.Utils
{
    /// <summary>
    /// WPF colour, brush and bitmap helpers.
    /// </summary>
    public static class GraphicUtils
    {
        /// <summary>
        /// Loads the whole image at once, so the file is not kept open (it may be replaced by a
        /// content sync while shown).
        /// </summary>
        public static BitmapImage BitmapFromUri(Uri uri)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = uri;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// A new, unfrozen brush: callers change its opacity later.
        /// </summary>
        public static Brush BrushFromColor(Color color)
        {
            return new SolidColorBrush(color);
        }

        /// <summary>
        /// A colour from a name ("White") or "#RGB"/"#RRGGBB"/"#AARRGGBB"; def when it can't be read.
        /// </summary>
        public static Color ColorFromString(string color, Color def)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(color))
                    return (Color)ColorConverter.ConvertFromString(color.Trim());
            }
            catch (Exception)
            {
            }
            return def;
        }

        public static System.Drawing.Color ToDrawingColor(Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Scales the lightness by factor (0.8 gives a colour 20 % darker); alpha is kept.
        /// </summary>
        public static Color ChangeLightness(Color color, float factor)
        {
            factor = Math.Max(0, factor);
            return Color.FromArgb(color.A, Scale(color.R, factor), Scale(color.G, factor), Scale(color.B, factor));
        }

        private static byte Scale(byte value, float factor)
        {
            return (byte)Math.Min(255, Math.Round(value * factor));
        }

        /// <summary>
        /// Saves what the element shows, width x height pixels, as a PNG file; dpi 0 means 96.
        /// </summary>
        public static void ScreenshotToPng(FrameworkElement element, string fileName, int width, int height, int dpi)
        {
            if (dpi <= 0)
                dpi = 96;
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(new VisualBrush(element), null, new Rect(0, 0, width * 96.0 / dpi, height * 96.0 / dpi));
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, dpi, dpi, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (FileStream stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }
    }
}
