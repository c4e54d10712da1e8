/*
 * Arranges three surfaces on a canvas: a bottom strip across the full width, a right column above
 * it and a center filling the space to its left. Prepare shows the first three, sets their fixed
 * edges and hides the rest. Resize derives sizes and positions from the canvas, the margins and
 * region sizes from LayoutUtils, flooring each computed width and height at 30.
 */
using IxriTo.XmlTypes.Layout;
using CalraRa.Surface;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace CalraRa.Layout
{
    class RightBottomCenterRegionLayout : LayoutInterface
    {
        public void BeforeDestroy(Canvas canvas)
        {
        }

        /// <summary>
        /// The order is center, right, bottom, and fewer than three entries return early. The right
        /// column's left edge is set to 0 here and moved to the right edge by Resize.
        /// </summary>
        public void Prepare(Canvas canvas, ArrayList surfaceList)
        {
            if (surfaceList.Count < 3)
                return;

            SurfaceUC centerSurface = (SurfaceUC)surfaceList[0];
            SurfaceUC rightS = (SurfaceUC)surfaceList[1];
            SurfaceUC bottomS = (SurfaceUC)surfaceList[2];

            centerSurface.Visibility = Visibility.Visible;
            Canvas.SetTop(centerSurface, 0);

            rightS.Visibility = Visibility.Visible;
            Canvas.SetTop(rightS, 0);
            Canvas.SetLeft(rightS, 0);

            bottomS.Visibility = Visibility.Visible;
            Canvas.SetLeft(bottomS, 0);
            for (int i = 3; i < surfaceList.Count; i++)
            {
                ((SurfaceUC)surfaceList[i]).Visibility = Visibility.Hidden;
            }
        }


        public void Resize(Canvas canvas, ArrayList surfaceList, double topMargin, double bottomMargin)
        {
            if (surfaceList.Count < 3)
                return;

            SurfaceUC centerSurface = (SurfaceUC)surfaceList[0];
            SurfaceUC rightS = (SurfaceUC)surfaceList[1];
            SurfaceUC bottomS = (SurfaceUC)surfaceList[2];

            RegionLayoutData rightData = LayoutUtils.GetRegionLayoutData(2);
            RegionLayoutData bottomData = LayoutUtils.GetRegionLayoutData(3);

            bottomS.Height = bottomData.Size;
            Canvas.SetTop(bottomS, canvas.Height - bottomMargin - bottomS.Height);
            Canvas.SetLeft(bottomS, 0);
            double width = canvas.Width;
            if (width < 30)
                width = 30;
            bottomS.Width = width;

            // The width is assigned before positioning because the left coordinate is the canvas
            // width minus it: a canvas of 800 and a column of 200 put it at 600.
            rightS.Width = rightData.Size;
            Canvas.SetTop(rightS, topMargin);
            Canvas.SetLeft(rightS, canvas.Width - rightS.Width);
            double height = canvas.Height - topMargin - bottomMargin - bottomS.Height;
            if (height < 30)
                height = 30;
            rightS.Height = height;

            Canvas.SetTop(centerSurface, topMargin);
            // The center starts at 0 and stops at the column, 800 - 200 = 600 wide in that
            // example.
            Canvas.SetLeft(centerSurface, 0);
            width = canvas.Width - rightS.Width;
            if (width < 30)
                width = 30;
            centerSurface.Width = width;
            // The center reuses the column height so both end at the strip's top.
            height = rightS.Height;
            if (height < 30)
                height = 30;
            centerSurface.Height = height;
        }
    }
}
