/*
 * Contract for arranging surfaces on a canvas: prepare them, resize them within top and bottom
 * margins, then clean up before destruction.
 */
using System.Collections;
using System.Windows.Controls;

namespace CalraRa.Layout
{
    public interface LayoutInterface
    {
        void Prepare(Canvas canvas, ArrayList surfaceList);

        void Resize(Canvas canvas, ArrayList surfaceList, double topMargin, double bottomMargin);

        void BeforeDestroy(Canvas canvas);
    }
}
