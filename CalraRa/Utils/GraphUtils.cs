/*
 * Layout helpers for region surfaces. One shrinks a grid to leave room for the region's
 * interactive menu; the other loads a background image with the configured stretch and opacity and
 * can tint the canvas with the image's corner colour, which GetPixelColor reads.
 */
using MibeFen.Config;
using MibeFen.Utils;
using IxriTo.Enums;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CalraRa.Utils
{
    public static class GraphUtils
    {
        public static double maxFitRatio = 0.8;

        public static void SetGridWithMenuDistance(int region, Grid grid, double fullHeight)
        {
            int topMenu = 0;
            int bottomMenu = 0;

            IxriTo.XmlTypes.RegionData regionData = ConfigManager.Instance.GetRegionData(region);
            IxriTo.XmlTypes.Layout.TextSurfaceLayoutData textLayout = ConfigManager.Instance.GetTextSurfaceLayoutData(region);

            // Space is reserved only when the menu is shown and InteractiveMenuOnTop is set;
            // InteractiveMenuBottom then picks the edge. The button height comes from the region's
            // menu layout when UseThisInsteadDefaults is set, otherwise from the text layout, plus
            // 10, so a 40 button moves the grid 50 down and makes it 50 shorter.
            if (regionData.InteractiveMenuShow && regionData.InteractiveMenuOnTop)
            {
                int menuHeight = ((regionData.menuSurfaceLayoutData.UseThisInsteadDefaults ? regionData.menuSurfaceLayoutData.ButtonHeight : textLayout.ButtonHeight)) + 10;

                if (regionData.InteractiveMenuBottom)
                {
                    bottomMenu = menuHeight;
                }
                else
                {
                    topMenu = menuHeight;
                }
            }

            Canvas.SetTop(grid, topMenu);
            // Never less than 10, even if the menus take the whole height.
            grid.Height = Math.Max(10, fullHeight - topMenu - bottomMenu);
        }

        public static void SetImageAsBackground(IxriTo.XmlTypes.Layout.TextSurfaceLayoutData layoutData, Image image, Canvas mainCanv, string fileName )
        {
            if (!string.IsNullOrEmpty(fileName) && System.IO.File.Exists(fileName))
            {
                // AspectRatioType chooses the stretch, and any other value gives Fill, which may
                // be revised below. BackgroundOpacity is read as a percentage, so 80 gives 0.8.
                switch (layoutData.AspectRatioType)
                {
                    case AspectRatioType.PROPORTIONAL:
                        image.Stretch = Stretch.Uniform;
                        break;
                    case AspectRatioType.UNIFORM_TO_FILL:
                        image.Stretch = Stretch.UniformToFill;
                        break;
                    default:
                        image.Stretch = Stretch.Fill;
                        break;
                }

                // set opacity
                image.Opacity = layoutData.BackgroundOpacity / 100d;

                BitmapImage bitmap = GraphicUtils.BitmapFromUri(new Uri(fileName));
                image.Source = bitmap;

                // check if image shouldn't be compacted (fill surface with image)
                if (image.Stretch == Stretch.Fill)
                {
                    // Only a surface wider than the image by more than maxFitRatio in
                    // width-to-height ratio falls back to Uniform; a taller surface keeps Fill.
                    // Example: a 1920x1080 surface (1.78) and an 800x800 image (1.0) differ by
                    // 0.78 and stay Fill, while a 600x800 image (0.75) differs by 1.03 and
                    // switches. If image.Width or Height is unset (NaN), the comparison is false
                    // and Fill stays.
                    double surfaceRatio = image.Width / image.Height;
                    double imageRatio = image.Source.Width / image.Source.Height;

                    if (surfaceRatio-imageRatio>maxFitRatio){
                        image.Stretch = Stretch.Uniform;
                    }
                }

                // The canvas gets the colour of the image's top-left pixel.
                if (mainCanv != null && layoutData.AutoBackground)
                {
                    mainCanv.Background = GraphicUtils.BrushFromColor(
                        GetPixelColor(bitmap, 0, 0)
                        );
                }

            }
        }

        public static Color GetPixelColor(System.Windows.Media.Imaging.BitmapSource source, int x, int y)
        {
            Color color = Colors.White;
            if (source != null)
            {
                try
                {
                    // Copies one pixel into four bytes with stride 4 and reads them as blue,
                    // green, red. Any failure, such as a point outside the image, leaves white, as
                    // does a null source.
                    System.Windows.Media.Imaging.CroppedBitmap cb = new System.Windows.Media.Imaging.CroppedBitmap(source, new Int32Rect(x, y, 1, 1));
                    var pixels = new byte[4];
                    cb.CopyPixels(pixels, 4, 0);

                    color = Color.FromRgb(pixels[2], pixels[1], pixels[0]);
                }
                catch (Exception e)
                {

                }
            }
            return color;
        }

    }
}
