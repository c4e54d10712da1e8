/*
 * Arranges two surfaces side by side between the ticker margins. Surface 1 is a left strip whose
 * width is region 2's Size, and surface 0 is the main area to its right. Prepare shows these two
 * and hides the rest, and Resize sizes and places them. Neither method does anything with fewer
 * than two surfaces.
 */
using CalraRa.Surface;
using System.Windows;
using System.Windows.Controls;

namespace CalraRa.Layout
{
    class LeftAndCenterRegionLayout : LayoutInterface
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

            SurfaceUC surface0 = ((SurfaceUC)surfaceList[0]);
            surface0.Visibility = Visibility.Visible;
            Canvas.SetTop(surface0, 0);

            SurfaceUC surface1 = ((SurfaceUC)surfaceList[1]);
            surface1.Visibility = Visibility.Visible;
            // Only the strip is pinned to the left edge here; Resize sets the main area's left
            // from the strip width.
            Canvas.SetLeft(surface1, 0);
            Canvas.SetTop(surface1, 0);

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

            SurfaceUC surface1 = ((SurfaceUC)surfaceList[1]);

            if (surface1 != null)
            {
                
                Canvas.SetTop(surface1, topMargin);
                surface1.Width = region1LayoutData.Size;
                
                surface1.Height = canvas.Height - topMargin - bottomMargin;
            }

            SurfaceUC surface0 = ((SurfaceUC)surfaceList[0]);

            if (surface0 != null)
            {

                Canvas.SetTop(surface0, topMargin);
                Canvas.SetLeft(surface0, surface1.Width);
                // The main area takes the remaining width, with a floor of 50. For example, canvas
                // width 1920 and Size 400 give the main area left 400 and width 1520.
                double width = canvas.Width - surface1.Width;
                if (width < 50)
                {
                    width = 50;
                }
               
                surface0.Width = width;
                surface0.Height = canvas.Height - topMargin - bottomMargin;
            }
        }
    }
}
