/*
 * Places every surface in its own rectangle taken from per-region layout data, with all rectangles
 * shifted down by the top margin. Optional title labels can be shown above the surfaces. Each
 * title is a Viewbox holding a white-on-black Label, and the Viewboxes are kept both in
 * titleViewboxes and on the canvas. PrepareTitles grows or shrinks that set to the wanted count,
 * SetTitle moves one label above its surface, and BeforeDestroy shrinks the set to zero so no
 * labels stay on the canvas.
 */
using CalraRa.Surface;
using MibeFen.Config;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CalraRa.Layout
{
    class MultipleRegionLayout : LayoutInterface
    {
        /// <summary>
        /// Title Viewboxes in surface order; entry i belongs to surface i, and each one is also a
        /// child of the canvas.
        /// </summary>
        private List<Viewbox> titleViewboxes = new List<Viewbox>();

        public void BeforeDestroy(Canvas canvas)
        {
            // A count of zero removes every title Viewbox from the canvas and from the list.
            PrepareTitles(canvas, 0);
        }

        public void Prepare(Canvas canvas, ArrayList surfaceList)
        {
            if (surfaceList.Count < 1)
                return;

            // Prepare only changes visibility; positions and sizes are set in Resize.
            for (int i = 0; i < surfaceList.Count; i++)
            {
                ((SurfaceUC)surfaceList[i]).Visibility = Visibility.Visible;
            }
        }

        public void Resize(Canvas canvas, ArrayList surfaceList, double topMargin, double bottomMargin)
        {
            var layoutData = ConfigManager.Instance.GetCurrentLayoutData();

            // Titles are adjusted before the empty-list check, so turning titles off or emptying
            // the list still removes old labels.
            PrepareTitles(canvas, layoutData.ShowRegionTitles ? surfaceList.Count : 0);

            if (surfaceList.Count < 1)
                return;

            for (int i = 0; i < surfaceList.Count; i++)
            {
                SurfaceUC surface = (SurfaceUC)surfaceList[i];
                // Region numbers start at 1, so surface 0 reads region 1.
                IxriTo.XmlTypes.Layout.RegionLayoutData regionData = LayoutUtils.GetRegionLayoutData(i + 1);
                double posX = regionData.PosX;
                // PosY is relative to the area below the top margin; PosX is used as given.
                double posY = topMargin + regionData.PosY;
                Canvas.SetLeft(surface, posX);
                Canvas.SetTop(surface, posY);
                // The surface gets PosW as Width and PosH as Height, each at least 10.
                double height = regionData.PosH;
                if (height < 10)
                    height = 10;
                double width = regionData.PosW;
                if (width < 10)
                    width = 10;
                surface.Width = width;
                surface.Height = height;

                if (layoutData.ShowRegionTitles)
                    SetTitle(i, posX, posY, width, regionData.Name);
            }
        }

        /// <summary>
        /// Brings the number of title Viewboxes to count by removing extras or adding new ones;
        /// existing Viewboxes keep their labels.
        /// </summary>
        private void PrepareTitles(Canvas canvas, int count)
        {
            if (titleViewboxes.Count > count)
            {
                // Removing from the end keeps the lower indices in place, so titles 0..count-1
                // still match their surfaces.
                for (int i = titleViewboxes.Count - 1; i >= count; i--)
                {
                    Viewbox vb = titleViewboxes[i];
                    canvas.Children.Remove(vb);
                    titleViewboxes.Remove(vb);
                }
            }

            for (int i = titleViewboxes.Count; i < count; i++)
            {
                Viewbox viewbox = new Viewbox();
                // The fixed height of 50 is also how far SetTitle lifts the label above the
                // surface.
                viewbox.Height = 50;

                Label label = new Label();
                label.Foreground = Brushes.White;
                label.Background = Brushes.Black;
                label.Opacity = 1;

                viewbox.Child = label;

                canvas.Children.Add(viewbox);
                titleViewboxes.Add(viewbox);
            }
        }

        private void SetTitle(int index, double left, double top, double width, string title)
        {
            // An index with no Viewbox is ignored, so a call made before PrepareTitles has no
            // effect.
            if (index >= titleViewboxes.Count)
                return;

            Viewbox viewbox = titleViewboxes[index];
            if (viewbox.Child == null)
                return;

            ((Label)viewbox.Child).Content = string.IsNullOrEmpty(title) ? (index + 1).ToString() : title;
            viewbox.Width = width;
            Canvas.SetLeft(viewbox, left);
            // The label's bottom edge lines up with the surface's top, e.g. a surface at y 120
            // gets a label at y 70.
            Canvas.SetTop(viewbox, top - viewbox.Height);
        }
    }
}
