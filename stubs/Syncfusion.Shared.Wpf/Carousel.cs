// Stand-in for the Syncfusion WPF carousel: a plain items control that keeps the selected index and its settings.
using System.Windows.Controls;

namespace Syncfusion.Windows.Shared
{
    public enum VisualMode
    {
        Standard,
        CustomPath
    }

    public class Carousel : ItemsControl
    {
        public int SelectedIndex { get; set; } = -1;
        public VisualMode VisualMode { get; set; }
        public bool EnableLooping { get; set; }
    }
}
