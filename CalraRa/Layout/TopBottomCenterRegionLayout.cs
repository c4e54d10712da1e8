/*
 * Stacks three full-width surfaces on a canvas: a top strip under the top margin, a bottom strip
 * above the bottom margin and a center between them. Prepare shows the first three, sets their
 * left edges to 0 and hides any others. Resize sets the strip heights from region sizes in
 * LayoutUtils and gives the center what is left, flooring computed sizes at 30.
 */
using IxriTo.XmlTypes.Layout;
using CalraRa.Surface;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace CalraRa.Layout
{
    class TopBottomCenterRegionLayout : LayoutInterface
    {
        public void BeforeDestroy(Canvas canvas)
        {
        }

        /// <summary>
        /// The order is center, top, bottom; nothing changes with fewer than three entries. Only
        /// left edges are fixed here, since the tops depend on heights set in Resize.
        /// </summary>
        public void Prepare(Canvas canvas, ArrayList surfaceList)
        {
            if (surfaceList.Count < 3)
                return;

            SurfaceUC centerSurface = (SurfaceUC)surfaceList[0];
            SurfaceUC topS = (SurfaceUC)surfaceList[1];
            SurfaceUC bottomS = (SurfaceUC)surfaceList[2];

            centerSurface.Visibility = Visibility.Visible;
            Canvas.SetLeft(centerSurface, 0);

            topS.Visibility = Visibility.Visible;
            Canvas.SetLeft(topS, 0);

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
            SurfaceUC topS = (SurfaceUC)surfaceList[1];
            SurfaceUC bottomS = (SurfaceUC)surfaceList[2];

            RegionLayoutData topData = LayoutUtils.GetRegionLayoutData(2);
            RegionLayoutData bottomData = LayoutUtils.GetRegionLayoutData(3);

            topS.Height = topData.Size;
             bottomS.Height = bottomData.Size;

            Canvas.SetTop(topS, topMargin);

            Canvas.SetTop(bottomS, canvas.Height - bottomMargin - bottomS.Height);
            Canvas.SetLeft(bottomS, 0);

            // The center starts under the top strip and takes the remaining height: canvas 600,
            // margins 20 and 10 and strips of 50 and 80 give 440.
            Canvas.SetTop(centerSurface, topMargin + topS.Height);
            double height = canvas.Height - topMargin - bottomMargin - topS.Height - bottomS.Height;
            if (height < 30)
                height = 30;
            centerSurface.Height = height;
            // One floored width is shared by all three surfaces.
            double width = canvas.Width;
            if (width < 30)
                width = 30;
            centerSurface.Width = width;
            topS.Width = width;
            bottomS.Width = width;
        }

    }
}
