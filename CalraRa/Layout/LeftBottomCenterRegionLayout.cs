/*
 * Arranges three surfaces on a canvas: a bottom strip across the full width, a left column above
 * it and a center filling the rest. Prepare shows the first three, pins their fixed edges and
 * hides the others. Resize computes sizes and positions from the canvas, the margins and region
 * sizes from LayoutUtils, flooring each computed width and height at 30.
 */
using IxriTo.XmlTypes.Layout;
using CalraRa.Surface;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace CalraRa.Layout
{
    class LeftBottomCenterRegionLayout : LayoutInterface
    {
        public void BeforeDestroy(Canvas canvas)
        {
        }

        /// <summary>
        /// The list order is center, left, bottom; with fewer than three entries nothing is
        /// changed.
        /// </summary>
        public void Prepare(Canvas canvas, ArrayList surfaceList)
        {
            if (surfaceList.Count < 3)
                return;

            SurfaceUC centerSurface = (SurfaceUC)surfaceList[0];
            SurfaceUC leftS = (SurfaceUC)surfaceList[1];
            SurfaceUC bottomS = (SurfaceUC)surfaceList[2];

            centerSurface.Visibility = Visibility.Visible;
            Canvas.SetTop(centerSurface, 0);

            leftS.Visibility = Visibility.Visible;
            Canvas.SetTop(leftS, 0);
            Canvas.SetLeft(leftS, 0);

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
            SurfaceUC leftS = (SurfaceUC)surfaceList[1];
            SurfaceUC bottomS = (SurfaceUC)surfaceList[2];

            // Region 2 gives the left column width and region 3 the bottom strip height.
            RegionLayoutData leftData = LayoutUtils.GetRegionLayoutData(2);
            RegionLayoutData bottomData = LayoutUtils.GetRegionLayoutData(3);
        
            bottomS.Height = bottomData.Size;
            // The strip's bottom edge sits on the bottom margin: canvas height 600, margin 10 and
            // a strip of 80 put its top at 510.
            Canvas.SetTop(bottomS, canvas.Height - bottomMargin - bottomS.Height);
            Canvas.SetLeft(bottomS, 0);
            double width = canvas.Width;
            if (width < 30)
                width = 30;
            bottomS.Width = width;

            leftS.Width = leftData.Size;
            Canvas.SetTop(leftS, topMargin);
            Canvas.SetLeft(leftS, 0);
            // The left column fills the gap between the top margin and the strip: with a top
            // margin of 20, 600 - 20 - 10 - 80 = 490.
            double height = canvas.Height - topMargin - bottomMargin - bottomS.Height;
            if (height < 30)
                height = 30;
            leftS.Height = height;

            Canvas.SetTop(centerSurface, topMargin);
            Canvas.SetLeft(centerSurface, leftS.Width);
            width = canvas.Width - leftS.Width;
            if (width < 30)
                width = 30;
            centerSurface.Width = width;
            // The center copies the left column's already floored height, so both end at the
            // strip's top.
            height = leftS.Height;
            if (height < 30)
                height = 30;
            centerSurface.Height = height;
        }

    }
}
