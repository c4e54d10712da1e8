/*
 * Shows one ticker item at a time in a label and swaps items with a fade-out followed by a
 * fade-in. The data source is a TextTicker for the TEXT_REPLACE type and an EmptyTicker for any
 * other. Start starts the source, shows the first item at once and runs a timer whose interval
 * comes from Speed. Each tick takes the next item; if it differs from what is shown, it is stored
 * in nextString and FadeOut begins, and when the fade-out completes the content is swapped and
 * FadeIn runs. Refresh stops and rebuilds, then starts again only if the timer was running.
 */
using MibeFen.Config;
using MibeFen.Utils;
using IxriTo;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using CalraRa.Layout;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace CalraRa.Ticker
{
    /// <summary>
    /// Interaction logic for ReplaceTickerUC.xaml
    /// </summary>
    public partial class ReplaceTickerUC : UserControl, TickerInterface
    {
        public ReplaceTickerUC()
        {
            InitializeComponent();
            // Starting fully transparent makes the first FadeOut take its immediate branch, so the
            // first item appears without waiting for a fade-out.
            this.textBlock.Opacity = 0;
        }

        String DEBUG_MSG_NAME = "REPLACE TICKER ";
        private TickerData tickerData;
        private TickerLayoutData tickerLayout;
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Holds the pending text between the timer tick and fadeOutCompleted, which applies it.
        /// </summary>
        private string nextString = "";
        TickerDataInterface tickerDataInterface;

        public void Init(TickerData tickerData)
        {
            this.tickerData = tickerData;

            InitFromTickerData();
        }

        public void Refresh()
        {
            tickerData = ConfigManager.Instance.GetTickerData(tickerData.Number);

            // The running state is read before Stop disables the timer, so only a ticker that was
            // running is started again.
            var isTimerOn = dispatcherTimer != null && dispatcherTimer.IsEnabled;
            Stop();
            InitFromTickerData();

            if (isTimerOn)
            {
                Start();
            }
        }

        public void Start()
        {
            tickerDataInterface.Start();
            // Shows the first item straight away instead of after one full interval.
            dispatcherTimer_Tick(null, null);
            if (this.dispatcherTimer == null)
            {

                this.dispatcherTimer = new DispatcherTimer();
                this.dispatcherTimer.Tick += new EventHandler(this.dispatcherTimer_Tick);
            }


            // Higher Speed gives a shorter display time per item: Speed 10 gives 8000 ms, Speed 12
            // gives 8000 - 1300 = 6700 ms, and Speed 5 gives 8000 + 3250 = 11250 ms.
            int showMsec = 8000 + -1 * (tickerLayout.Speed - 10) * 650;

            this.dispatcherTimer.Interval = TimeSpan.FromMilliseconds(showMsec);

            this.dispatcherTimer.Start();
        }

        public void Restart()
        {
            // Refresh has already restarted a running ticker; starting it again would skip an
            // item, so only a stopped one is started here.
            if (dispatcherTimer == null || !dispatcherTimer.IsEnabled)
            {
                Start();
            }
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            var tickerText = tickerDataInterface.GetNext();

            // Unchanged text skips the fade, so with a single item that item stays on screen
            // without flicker.
            if (textBlock.Content == null || !textBlock.Content.Equals(tickerText))
            {
                this.nextString = tickerText;
                FadeOut();
            }
        }

        private void FadeIn()
        {
            // Each fade-in runs from 0 to 1 over 500 ms and holds at 1 through HoldEnd; that held
            // value is what FadeOut later sees as Opacity.
            textBlock.Opacity = 0;
            textBlock.Visibility = System.Windows.Visibility.Visible;
            DoubleAnimation animation = new DoubleAnimation();

            animation.From = textBlock.Opacity;
            animation.To = 1;
            animation.FillBehavior = FillBehavior.HoldEnd;

            animation.Duration = TimeSpan.FromMilliseconds(500);
            animation.SpeedRatio = 1.0;

            animation.Completed += new EventHandler(fadeInCompleted);

            textBlock.BeginAnimation(Label.OpacityProperty, animation, HandoffBehavior.SnapshotAndReplace);
        }

        private void fadeInCompleted(object sender, EventArgs e)
        {
        }

        private void FadeOut()
        {
            // When the label is already transparent or hidden, as on the first show, the content
            // is swapped at once with no fade-out.
            if (textBlock.Opacity > 0 && textBlock.Visibility == System.Windows.Visibility.Visible)
            {
                DoubleAnimation animation = new DoubleAnimation();
                animation.From = textBlock.Opacity;
                animation.To = 0;
                animation.FillBehavior = FillBehavior.HoldEnd;

                animation.Duration = TimeSpan.FromMilliseconds(500);
                animation.SpeedRatio = 1.0;

                animation.Completed += new EventHandler(fadeOutCompleted);

                // SnapshotAndReplace takes over from the held fade-in and animates from the
                // current opacity down to 0.
                textBlock.BeginAnimation(Label.OpacityProperty, animation, HandoffBehavior.SnapshotAndReplace);
            }
            else
            {
                textBlock.Opacity = 0;
                textBlock.Visibility = System.Windows.Visibility.Hidden;

                fadeOutCompleted(null, null);
            }
        }

        private void fadeOutCompleted(object sender, EventArgs e)
        {
            // The content is swapped only after the old text has faded out, so a full change takes
            // 500 ms out and 500 ms in.
            textBlock.Content = nextString;
            FadeIn();
        }

        public void Stop()
        {
            if (this.dispatcherTimer != null)
            {
                this.dispatcherTimer.Stop();
            }

            // The data source's Stop empties its list; the label keeps showing the last text.
            tickerDataInterface.Stop();
        }

        private void InitFromTickerData()
        {
            tickerLayout = LayoutUtils.GetTickerLayoutData(tickerData.Number);

            // Only TEXT_REPLACE gets a real text source; any other type shows empty text.
            switch (tickerLayout.TickerType)
            {
                case TickerType.TEXT_REPLACE:
                    tickerDataInterface = new TextTicker();
                    break;
                default:
                    tickerDataInterface = new EmptyTicker();
                    break;
            }
            tickerDataInterface.Prepare(tickerData);

            FontUtils.PrepareLabel(this.textBlock, tickerLayout.FontData);

            try
            {
                // A ColorFrom value alone gives a solid background, and adding ColorTo gives a
                // vertical gradient. A colour string that cannot be parsed throws, the exception
                // is swallowed and the background stays as it was.
                if (!string.IsNullOrEmpty(tickerLayout.ColorFrom))
                {
                    if (string.IsNullOrEmpty(tickerLayout.ColorTo))
                    {
                        this.canvas.Background = (SolidColorBrush)new BrushConverter().ConvertFromString(tickerLayout.ColorFrom);
                    }
                    else
                    {
                        var backgroundBrush = new LinearGradientBrush();
                        backgroundBrush.StartPoint = new Point(0, 0);
                        backgroundBrush.EndPoint = new Point(0, 1);
                        GradientStop gradientStopTop = new GradientStop();
                        gradientStopTop.Color = (Color)ColorConverter.ConvertFromString(tickerLayout.ColorFrom);
                        gradientStopTop.Offset = 0;
                        backgroundBrush.GradientStops.Add(gradientStopTop);
                        GradientStop gradientStopBottom = new GradientStop();
                        gradientStopBottom.Color = (Color)ColorConverter.ConvertFromString(tickerLayout.ColorTo);
                        gradientStopBottom.Offset = 1;
                        backgroundBrush.GradientStops.Add(gradientStopBottom);
                        this.canvas.Background = backgroundBrush;
                    }
                }
            }
            catch (Exception)
            {
            }

            ResizeTicker();
        }

        private void ResizeTicker()
        {
            if (tickerLayout.Height > 0)
            {
                this.Height = tickerLayout.Height;
            }
            else
            {

                // if height not set add 10% for not height of text like y,j,g,p,..
                double heightMultiplier = 1.1;
                // For example, a label 30 high gives a control height of 33 and a vertically
                // centred top of 1.5.
                this.Height = heightMultiplier * textBlock.ActualHeight;
            }

            Canvas.SetTop(textBlock, (this.Height - textBlock.ActualHeight) / 2);
            // The label is inset 10 from the left, and its width is reduced by the same 10 so its
            // right edge lines up with the canvas width.
            Canvas.SetLeft(textBlock, 10);
            textBlock.Width = canvas.Width - 10;
        }

        public UserControl GetUserControl()
        {
            return this;
        }

        public bool IsActive()
        {
            // TickersBuilder uses this flag to decide which tickers are started, stopped,
            // restarted and shown.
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
