using MibeFen.Config;
using MibeFen.Utils;
using IxriTo.Utils;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using CalraRa.Layout;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace CalraRa.Ticker
{
    /// <summary>
    /// Date and time ticker: shows the lines of the ticker's data with their date and time tokens
    /// (e.g. &lt;time&gt;, &lt;dateformat(fmt)&gt;) filled in, joined by the separator, refreshed every
    /// second. With no data it shows the long date and the time.
    /// </summary>
    public partial class DateTimeTickerUC : UserControl, TickerInterface
    {
        public DateTimeTickerUC()
        {
            InitializeComponent();
        }

        private TickerData tickerData;
        private TickerLayoutData tickerLayout;
        private DispatcherTimer dispatcherTimer;

        public void Init(TickerData tickerData)
        {
            this.tickerData = tickerData;
            InitFromTickerData();
        }

        public void Refresh()
        {
            tickerData = ConfigManager.Instance.GetTickerData(tickerData.Number);
            InitFromTickerData();
        }

        public void Start()
        {
            dispatcherTimer_Tick(null, null);
            if (dispatcherTimer == null)
            {
                dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += dispatcherTimer_Tick;
                dispatcherTimer.Interval = TimeSpan.FromMilliseconds(1000);
            }
            dispatcherTimer.Start();
        }

        public void Restart()
        {
            Start();
        }

        public void Stop()
        {
            dispatcherTimer?.Stop();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            string data = string.IsNullOrWhiteSpace(tickerData.Data) ? "<dateformat(dddd, dd MMMM yyyy)>" + Environment.NewLine + "<time>" : tickerData.Data;
            int hoursShift = ConfigManager.Instance.GetGeneralConfigData().HoursShift;
            string sep = string.IsNullOrEmpty(tickerData.Separator) ? " " : tickerData.Separator;
            string text = string.Join(sep, data.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => TextMarkupUtil.ReplaceText(line, hoursShift).Trim()));
            // Assigned only on change, so the label isn't laid out again every second.
            if (!text.Equals(textBlock.Content))
            {
                textBlock.Content = text;
            }
        }

        private void InitFromTickerData()
        {
            tickerLayout = LayoutUtils.GetTickerLayoutData(tickerData.Number);
            FontUtils.PrepareLabel(textBlock, tickerLayout.FontData);

            // A colour that can't be read leaves the background unchanged; with both colours set
            // it runs from top to bottom.
            try
            {
                if (!string.IsNullOrEmpty(tickerLayout.ColorFrom))
                {
                    Color from = (Color)ColorConverter.ConvertFromString(tickerLayout.ColorFrom);
                    canvas.Background = string.IsNullOrEmpty(tickerLayout.ColorTo) ? (Brush)new SolidColorBrush(from)
                        : new LinearGradientBrush(from, (Color)ColorConverter.ConvertFromString(tickerLayout.ColorTo), 90);
                }
            }
            catch (Exception)
            {
            }

            // Without a set height, 10% is added for the parts of letters below the line.
            Height = tickerLayout.Height > 0 ? tickerLayout.Height : 1.1 * textBlock.ActualHeight;
            Canvas.SetTop(textBlock, (Height - textBlock.ActualHeight) / 2);
            Canvas.SetLeft(textBlock, 10);
        }

        public UserControl GetUserControl()
        {
            return this;
        }

        public bool IsActive()
        {
            return tickerLayout.Active;
        }

        public TickerData GetTickerData()
        {
            return tickerData;
        }

        public TickerLayoutData GetTickerLayout()
        {
            return tickerLayout;
        }
    }
}
