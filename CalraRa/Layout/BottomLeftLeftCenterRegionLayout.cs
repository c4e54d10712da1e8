/*
 * Arranges four surfaces on a WPF canvas: a center surface, two surfaces stacked in a left column,
 * and a bottom strip. Prepare makes the first four visible, pins their fixed Canvas edges and
 * hides any extra surfaces. Resize then sets sizes and positions from the canvas size, the top and
 * bottom margins and region sizes read from LayoutUtils. The constructor flag picks whether the
 * bottom strip spans the whole width or only the part right of the left column, and every computed
 * width and height is floored at 30.
 */
using IxriTo.XmlTypes.Layout;
using CalraRa.Surface;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace CalraRa.Layout
{
    class BottomLeftLeftCenterRegionLayout : LayoutInterface
    {
        /// <summary>
        /// Set once in the constructor and read on every Resize call; true lays the bottom strip
        /// across the full canvas width, false starts it at the right edge of the left column.
        /// </summary>
        private bool bottomOnTop;

        /// <summary>
        /// Empty: this layout holds nothing of its own to release before it is discarded.
        /// </summary>
        public void BeforeDestroy(Canvas canvas)
        {
          
        }

        public BottomLeftLeftCenterRegionLayout(bool bottomOnTop)
        {
            this.bottomOnTop = bottomOnTop;
          }

        /// <summary>
        /// Expects the list ordered center, upper left, lower left, bottom, and returns without
        /// changes when it has fewer than four entries. Only fixed edges are set here (tops at 0
        /// for center and upper left, lefts at 0 for both left surfaces); the remaining coordinates
        /// and all sizes are left to Resize.
        /// </summary>
        public void Prepare(Canvas canvas, ArrayList surfaceList)
        {
            if (surfaceList.Count < 4)
                return;

            SurfaceUC centerSurface = (SurfaceUC)surfaceList[0];
            SurfaceUC left2Surface = (SurfaceUC)surfaceList[1];
            SurfaceUC leftSurface = (SurfaceUC)surfaceList[2];
            SurfaceUC bottomS = (SurfaceUC)surfaceList[3];

            centerSurface.Visibility = Visibility.Visible;
            Canvas.SetTop(centerSurface, 0);

            left2Surface.Visibility = Visibility.Visible;
            Canvas.SetTop(left2Surface, 0);
            Canvas.SetLeft(left2Surface, 0);

            leftSurface.Visibility = Visibility.Visible;
            Canvas.SetLeft(leftSurface, 0);
            bottomS.Visibility = Visibility.Visible;

            // Surfaces beyond the fourth are hidden, not removed from the list.
            for (int i = 4; i < surfaceList.Count; i++)
            {
                ((SurfaceUC)surfaceList[i]).Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Uses the same list order and four-entry guard as Prepare. Sizes are assigned before the
        /// positions that read them back, e.g. the lower left top is the upper left top plus its
        /// already assigned height.
        /// </summary>
        public void Resize(Canvas canvas, ArrayList surfaceList, double topMargin, double bottomMargin)
        {
            if (surfaceList.Count < 4)
                return;

            SurfaceUC centerSurface = (SurfaceUC)surfaceList[0];
            SurfaceUC left2Surface = (SurfaceUC)surfaceList[1];
            SurfaceUC leftSurface = (SurfaceUC)surfaceList[2];
            SurfaceUC bottomS = (SurfaceUC)surfaceList[3];

            // The left column width comes from region 2 and the bottom strip height from region 4.
            RegionLayoutData d1 = LayoutUtils.GetRegionLayoutData(2);
            RegionLayoutData d2 = LayoutUtils.GetRegionLayoutData(3);
            RegionLayoutData bottomData = LayoutUtils.GetRegionLayoutData(4);

            // The bottom strip spans the full width, and the left column and center share the
            // height left above it.
            if (bottomOnTop)
            {

                bottomS.Height = bottomData.Size;
                Canvas.SetTop(bottomS, canvas.Height - bottomMargin - bottomS.Height);
                Canvas.SetLeft(bottomS, 0);
                double width = canvas.Width;
                if (width<30)
                    width = 30;

                bottomS.Width = width;

                Canvas.SetTop(left2Surface, topMargin);
                Canvas.SetLeft(left2Surface, 0);
                left2Surface.Width = d1.Size;


                // Each left surface gets half of what remains after the margins and the strip:
                // canvas height 600, margins 20 and 10 and a strip of 100 give (600-20-10-100)/2 =
                // 235.
                double height = (canvas.Height - topMargin - bottomMargin - bottomS.Height) / 2;
                if (height<30)
                    height = 30;
                left2Surface.Height = height;

                Canvas.SetTop(leftSurface, topMargin + left2Surface.Height);
                leftSurface.Width = left2Surface.Width;
                // Taken as the remainder after the upper left, so when the upper height was raised
                // to the 30 floor the lower one shrinks to compensate, itself stopping at 30.
                height = canvas.Height - topMargin - bottomMargin  - left2Surface.Height - bottomS.Height;
                if (height < 30)
                    height = 30;
                leftSurface.Height = height;

                Canvas.SetTop(centerSurface, topMargin);
                // The center starts at the left column's right edge and takes the rest of the
                // width.
                Canvas.SetLeft(centerSurface, left2Surface.Width);
                width = canvas.Width - left2Surface.Width;
                if (width < 30)
                    width = 30;
                centerSurface.Width = width;
                // The center height equals both left surfaces combined, so it ends at the bottom
                // strip's top.
                height = canvas.Height - topMargin - bottomMargin - bottomS.Height;
                if (height < 30)
                    height = 30;
                centerSurface.Height = height;
            }
            else
            {

                // The left column runs the full height between the margins, and the bottom strip
                // sits only to its right.
                Canvas.SetTop(left2Surface, topMargin);
                Canvas.SetLeft(left2Surface, 0);
                left2Surface.Width = d1.Size;


                double height = (canvas.Height - topMargin - bottomMargin) / 2;
                if (height < 30)
                    height = 30;
                left2Surface.Height = height;

                Canvas.SetTop(leftSurface, topMargin + left2Surface.Height);
                leftSurface.Width = left2Surface.Width;
                height = canvas.Height - topMargin - bottomMargin - left2Surface.Height;
                if (height < 30)
                    height = 30;
                leftSurface.Height = height;


                bottomS.Height = bottomData.Size;
                Canvas.SetTop(bottomS, canvas.Height - bottomMargin - bottomS.Height);
                // The strip starts at the left column's right edge and gets the same width as the
                // center.
                Canvas.SetLeft(bottomS, left2Surface.Width);
                double width = canvas.Width - left2Surface.Width;
                if (width < 30)
                    width = 30;
                bottomS.Width = width;

                Canvas.SetTop(centerSurface, topMargin);
                Canvas.SetLeft(centerSurface, left2Surface.Width);
                width = canvas.Width - left2Surface.Width;
                if (width < 30)
                    width = 30;
                centerSurface.Width = width;
                // The left column height minus the strip, so the center ends at the strip's top:
                // with canvas 600, margins 20 and 10 the halves are 285 each, and a strip of 100
                // leaves 470.
                height = left2Surface.Height + leftSurface.Height - bottomS.Height;
                if (height < 30)
                    height = 30;
                centerSurface.Height = height;
            }

          
        }
    }
}
