/*
 * Arranges three surfaces on a canvas: two stacked in a left column and a center filling the width
 * to their right, all spanning the height between the top and bottom margins. Prepare shows the
 * first three, sets their fixed edges and hides any others. Resize sizes and places them from the
 * canvas size, the margins and the column width from LayoutUtils, with every computed size floored
 * at 30.
 */
using IxriTo.XmlTypes.Layout;
using CalraRa.Surface;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace CalraRa.Layout
{
    class LeftLeftCenterRegionLayout : LayoutInterface
    {
        public void BeforeDestroy(Canvas canvas)
        {
        }

        /// <summary>
        /// Expects the order center, upper left, lower left, and does nothing with fewer than three
        /// entries.
        /// </summary>
        public void Prepare(Canvas canvas, ArrayList surfaceList)
        {
            if (surfaceList.Count < 3)
                return;

            SurfaceUC centerSurface = (SurfaceUC)surfaceList[0];
            SurfaceUC left2Surface = (SurfaceUC)surfaceList[1];
            SurfaceUC leftSurface = (SurfaceUC)surfaceList[2];

            centerSurface.Visibility = Visibility.Visible;
            Canvas.SetTop(centerSurface, 0);

            left2Surface.Visibility = Visibility.Visible;
            Canvas.SetTop(left2Surface, 0);
            Canvas.SetLeft(left2Surface, 0);

            leftSurface.Visibility = Visibility.Visible;
            Canvas.SetLeft(leftSurface, 0);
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
            SurfaceUC firstLeft = (SurfaceUC)surfaceList[1];
            SurfaceUC secondLeft = (SurfaceUC)surfaceList[2];

            // The column width comes from region 2.
            RegionLayoutData d1 = LayoutUtils.GetRegionLayoutData(2);
            RegionLayoutData d2 = LayoutUtils.GetRegionLayoutData(3);
            RegionLayoutData d3 = LayoutUtils.GetRegionLayoutData(4);



            Canvas.SetTop(firstLeft, topMargin);
            Canvas.SetLeft(firstLeft, 0);
            firstLeft.Width = d1.Size;


            // The upper left takes half the inner height: canvas height 500 with margins 20 and 30
            // gives 225.
            double height = (canvas.Height - topMargin - bottomMargin) / 2;
            if (height < 30)
                height = 30;
            firstLeft.Height = height;

            Canvas.SetTop(secondLeft, topMargin + firstLeft.Height);
            secondLeft.Width = firstLeft.Width;
            // The lower left takes what remains below the upper, 225 in that example, so the
            // column fills the inner height unless a 30 floor applies.
            height = canvas.Height - topMargin - bottomMargin - firstLeft.Height;
            if (height<30)
                height = 30;
            secondLeft.Height = height;

            Canvas.SetTop(centerSurface, topMargin);
            Canvas.SetLeft(centerSurface, firstLeft.Width);
            double width = canvas.Width - firstLeft.Width;
            if (width < 30)
                width = 30;

            centerSurface.Width = width;
            // The center spans the full inner height, matching the column's two parts combined.
            height = canvas.Height - topMargin - bottomMargin;
            if (height < 30)
                height = 30;
            centerSurface.Height =height;
        }
    }
}
