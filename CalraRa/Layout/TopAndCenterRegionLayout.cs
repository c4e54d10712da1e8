/*
 * Arranges two surfaces as a full-width strip along the top, just below the top ticker margin, and
 * a main area filling the space under it, and hides any further surfaces. Prepare shows the two
 * and resets their position. Resize sizes them from the canvas, the ticker margins and region 2's
 * Size. Both do nothing with fewer than two surfaces.
 */
using CalraRa.Surface;
using System.Windows;
using System.Windows.Controls;

namespace CalraRa.Layout
{
    class TopAndCenterRegionLayout : LayoutInterface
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
            Canvas.SetLeft(surface1, 0);

            SurfaceUC surface2 = ((SurfaceUC)surfaceList[1]);
            surface2.Visibility = Visibility.Visible;
            Canvas.SetLeft(surface2, 0);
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

            // Region 2's Size is the strip height.
            IxriTo.XmlTypes.Layout.RegionLayoutData region1LayoutData = LayoutUtils.GetRegionLayoutData(2);

            SurfaceUC surface2 = ((SurfaceUC)surfaceList[1]);

            if (surface2 != null)
            {
                
                Canvas.SetTop(surface2, topMargin);
                surface2.Width = canvas.Width;
                surface2.Height = region1LayoutData.Size;
            }

            SurfaceUC surface1 = ((SurfaceUC)surfaceList[0]);

            if (surface1 != null)
            {

                // The main area starts right under the strip and takes what remains, never less
                // than 10. Canvas height 1080, margins 50 and 40 and Size 150 give top 200 and
                // height 840.
                Canvas.SetTop(surface1, topMargin + surface2.Height);
                surface1.Width = canvas.Width;

                double height = canvas.Height - topMargin - bottomMargin - surface2.Height;
                if (height < 10)
                {
                    height = 10;
                }
                surface1.Height = height;
            }
        }
    }
}
