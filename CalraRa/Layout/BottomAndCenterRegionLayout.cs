/*
 * Arranges two surfaces as a full-width strip along the bottom and a main area filling the space
 * above it, and hides any further surfaces. Prepare shows surfaces 0 and 1, resets their canvas
 * position and hides the rest. Resize then sizes them from the canvas, the ticker margins and the
 * Size of region 2's layout data. Both methods do nothing when fewer than two surfaces exist.
 */
using CalraRa.Surface;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalraRa.Layout
{
    class BottomAndCenterRegionLayout: LayoutInterface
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
         
            // Region 2's Size is the strip height. For example, canvas height 1080, bottomMargin
            // 40 and Size 200 put the strip's top at 840.
            IxriTo.XmlTypes.Layout.RegionLayoutData region1LayoutData = LayoutUtils.GetRegionLayoutData(2);

            SurfaceUC surface2 = ((SurfaceUC)surfaceList[1]);

            if (surface2 != null)
            {
                surface2.Height = region1LayoutData.Size;
                Canvas.SetTop(surface2, canvas.Height - bottomMargin - surface2.Height);
                surface2.Width = canvas.Width;
            }

            SurfaceUC surface1 = ((SurfaceUC)surfaceList[0]);

            if (surface1 != null)
            {
                // The main area takes what the margins and the strip leave, never less than 10.
                // With topMargin 50 the example gives 1080-50-40-200 = 790.
                double height = canvas.Height - topMargin - bottomMargin - surface2.Height;
                if (height < 10)
                {
                    height = 10;
                }
                surface1.Height = height;
                Canvas.SetTop(surface1, topMargin);
                surface1.Width = canvas.Width;
            }
        }
    }
}
