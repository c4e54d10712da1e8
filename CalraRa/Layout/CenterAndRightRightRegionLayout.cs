/*
 * Lays out the first three surfaces of the list side by side across the canvas, and does nothing
 * when there are fewer than three. The right surface sits at the right edge with its width taken
 * from region 3. The center surface sits just to its left with its width taken from region 2. The
 * left surface starts at x = 0 and fills what remains. Prepare makes these three visible and
 * collapses any others, Resize sets their positions and sizes, and BeforeDestroy does nothing.
 */
using CalraRa.Surface;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace CalraRa.Layout
{
    class CenterAndRightRightRegionLayout : LayoutInterface
    {
        public void BeforeDestroy(Canvas canvas)
        {

        }

        public void Prepare(Canvas canvas, ArrayList surfaceList)
        {
            if (surfaceList.Count < 3)
                return;

            SurfaceUC surfaceLeft = (SurfaceUC)surfaceList[0];

            SurfaceUC surfaceCenter = (SurfaceUC)surfaceList[1];
            SurfaceUC surfaceRight = (SurfaceUC)surfaceList[2];

            surfaceLeft.Visibility = Visibility.Visible;
            Canvas.SetTop(surfaceLeft, 0);
            Canvas.SetLeft(surfaceLeft, 0);

            surfaceCenter.Visibility = Visibility.Visible;
            Canvas.SetTop(surfaceCenter, 0);

            surfaceRight.Visibility = Visibility.Visible;
            Canvas.SetLeft(surfaceRight, 0);

            // Surfaces beyond the third have no region in this layout, so they are hidden rather
            // than left at stale positions.
            for (int i = 3; i < surfaceList.Count; i++)
            {
                ((SurfaceUC)surfaceList[i]).Visibility = Visibility.Collapsed;
            }
        }

        public void Resize(Canvas canvas, ArrayList surfaceList, double topMargin, double bottomMargin)
        {
            if (surfaceList.Count < 3)
                return;

            SurfaceUC surfaceLeft = (SurfaceUC)surfaceList[0];
            SurfaceUC surfaceCenter = (SurfaceUC)surfaceList[1];
            SurfaceUC surfaceRight = (SurfaceUC)surfaceList[2];
            IxriTo.XmlTypes.Layout.RegionLayoutData regionData2 = LayoutUtils.GetRegionLayoutData(2);
            IxriTo.XmlTypes.Layout.RegionLayoutData regionData3 = LayoutUtils.GetRegionLayoutData(3);
            // All three share one height, which is the canvas height minus both margins and at
            // least 30.
            double height = canvas.Height - topMargin - bottomMargin;
            if (height < 30)
                height = 30;
            // The right surface is sized first because the center's position and the left's width
            // are both computed from surfaceRight.Width.
            Canvas.SetTop(surfaceRight, topMargin);
            surfaceRight.Height = height;
            double width = regionData3.Size;
            if (width < 30)
                width = 30;
            surfaceRight.Width = width;
            double left = canvas.Width - surfaceRight.Width;
            if (left < 0)
                left = 0;
            Canvas.SetLeft(surfaceRight, left);

            Canvas.SetTop(surfaceCenter, topMargin);
            surfaceCenter.Height = height;
            width = regionData2.Size;
            if (width < 30)
                width = 30;
            surfaceCenter.Width = width;
            // Example: canvas width 1000, region 3 size 200 and region 2 size 300 put the right
            // surface at 800, the center at 500 and the left at width 500. A size below 30 is
            // raised to 30.
            left = canvas.Width - surfaceRight.Width - surfaceCenter.Width;
            if (left < 0)
                left = 0;
            Canvas.SetLeft(surfaceCenter, left);

            Canvas.SetTop(surfaceLeft, topMargin);
            surfaceLeft.Height = height;
            Canvas.SetLeft(surfaceLeft, 0);
            // The left width is never below 30, even when the two fixed widths already use up the
            // whole canvas.
            width = canvas.Width - surfaceRight.Width - surfaceCenter.Width;
            if (width < 30)
                width = 30;
            surfaceLeft.Width = width;
        }
    }
}
