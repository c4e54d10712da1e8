/*
 * Gives one surface, list index 0, the full canvas width and the height between the ticker
 * margins, and hides every other surface.
 */
using CalraRa.Surface;
using System.Windows;
using System.Windows.Controls;

namespace CalraRa.Layout
{
    class OneRegionLayout : LayoutInterface
    {
        public void BeforeDestroy(Canvas canvas)
        {

        }

        /// <summary>
        /// Unlike Resize, Prepare has no count check, so it needs at least one surface in the list.
        /// </summary>
        public void Prepare(Canvas canvas, System.Collections.ArrayList surfaceList)
        {
            SurfaceUC surface = ((SurfaceUC)surfaceList[0]);
            surface.Visibility = Visibility.Visible;
            Canvas.SetLeft(surface, 0);
            Canvas.SetTop(surface, 0);

            for (int i = 1; i < surfaceList.Count; i++)
            {
                ((SurfaceUC)surfaceList[i]).Visibility = Visibility.Hidden;
            }
        }

        public void Resize(Canvas canvas, System.Collections.ArrayList surfaceList, double topMargin, double bottomMargin)
        {
            if (surfaceList.Count < 1) // zabezpieczenie
            {
                return;
            }

            SurfaceUC surface = ((SurfaceUC)surfaceList[0]);

            if (surface != null)
            {
                Canvas.SetTop(surface, topMargin);
                surface.Width = canvas.Width;
                // For example, canvas height 1080 with margins 50 and 40 gives height 990.
                surface.Height = canvas.Height - topMargin - bottomMargin;
            }
        }
    }
}
