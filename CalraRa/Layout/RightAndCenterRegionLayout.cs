/*
 * Arranges two surfaces side by side between the ticker margins. Surface 1 is a right strip whose
 * width is region 2's Size, and surface 0 is the main area from the left edge up to the strip.
 * Prepare shows these two and hides the rest, and Resize sizes and places them. Neither method
 * does anything with fewer than two surfaces.
 */
using CalraRa.Surface;
using System.Windows;
using System.Windows.Controls;

namespace CalraRa.Layout
{
    class RightAndCenterRegionLayout : LayoutInterface
    {
        public void BeforeDestroy(Canvas canvas)
        {

        }

        public void Prepare(Canvas canvas, System.Collections.ArrayList surfaceList)
        {
            if (surfaceList.Count < 2) // zabezpieczenie
            {
                return;
            }

            SurfaceUC surface1 = ((SurfaceUC)surfaceList[0]);
            surface1.Visibility = Visibility.Visible;
            Canvas.SetTop(surface1, 0);

            SurfaceUC surface2 = ((SurfaceUC)surfaceList[1]);
            surface2.Visibility = Visibility.Visible;
            // Left positions are set only in Resize, where the strip width is known.
            Canvas.SetTop(surface2, 0);

            for (int i = 2; i < surfaceList.Count; i++)
            {
                ((SurfaceUC)surfaceList[i]).Visibility = Visibility.Hidden;
            }
        }

        public void Resize(Canvas canvas, System.Collections.ArrayList surfaceList, double topMargin, double bottomMargin)
        {
            if (surfaceList.Count < 2) // zabezpieczenie
            {
                return;
            }

            IxriTo.XmlTypes.Layout.RegionLayoutData region1LayoutData = LayoutUtils.GetRegionLayoutData(2);

            SurfaceUC surface2 = ((SurfaceUC)surfaceList[1]);

            if (surface2 != null)
            {
                
                Canvas.SetTop(surface2, topMargin);
                surface2.Width = region1LayoutData.Size;
                // The strip is right-aligned; canvas width 1920 and Size 300 put its left edge at
                // 1620.
                Canvas.SetLeft(surface2, canvas.Width - surface2.Width);

                surface2.Height = canvas.Height - topMargin - bottomMargin;
            }

            SurfaceUC surface1 = ((SurfaceUC)surfaceList[0]);

            if (surface1 != null)
            {

                Canvas.SetTop(surface1, topMargin);
                Canvas.SetLeft(surface1, 0);
                // The main area takes the remaining width, with a floor of 50. In the example it
                // starts at 0 and is 1620 wide.
                double width = canvas.Width - surface2.Width;
                if (width < 50)
                {
                    width = 50;
                }
                surface1.Width = width;
                surface1.Height = canvas.Height - topMargin - bottomMargin;
            }
        }
    }
}
