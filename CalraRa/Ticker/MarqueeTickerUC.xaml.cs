/*
 * Scrolls one line of ticker text from the right edge of its canvas to past the left edge, over
 * and over. Init and Refresh read the layout, pick TextTicker for the TEXT type or EmptyTicker for
 * any other, and style the text block, background and height. Start starts that data source and a
 * one-second timer. A tick begins a pass only when no animation is running, and each finished pass
 * starts the next one while the timer is enabled. FillText rebuilds the line before every pass, so
 * new data shows from the next pass. Stop halts the source and the timer; the current pass runs
 * out and no new one follows.
 */
using MibeFen.Config;
using MibeFen.Utils;
using IxriTo;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using CalraRa.Layout;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace CalraRa.Ticker
{
    /// <summary>
    /// Interaction logic for MarqueeTickerUC.xaml
    /// </summary>
    public partial class MarqueeTickerUC : UserControl, TickerInterface
    {
        public MarqueeTickerUC()
        {
            InitializeComponent();
        }

        String DEBUG_MSG_NAME = "MARQUEE TICKER ";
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
            // Re-reads the configuration by ticker number and rebuilds. InitFromTickerData creates
            // a new data source that has not been started; TickersBuilder.Resize calls Restart
            // after Refresh when tickers are running, and Restart calls Start, which starts it.
            tickerData = ConfigManager.Instance.GetTickerData(tickerData.Number);
            InitFromTickerData();
        }

        TickerDataInterface tickerDataInterface;


        public void Start()
        {
            // The data source is started on every call, but the timer below is created once, so
            // repeated Start or Restart calls never attach a second Tick handler.
            tickerDataInterface.Start();

            if (this.dispatcherTimer == null)
            {

                this.dispatcherTimer = new DispatcherTimer();
                this.dispatcherTimer.Tick += new EventHandler(this.dispatcherTimer_Tick);
                this.dispatcherTimer.Interval = TimeSpan.FromMilliseconds(1000);
            }
            if (!this.dispatcherTimer.IsEnabled)
            {
                this.dispatcherTimer.Start();
            }
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // A Canvas.Left animation is in progress while HasAnimatedProperties is true. The
            // timer only kicks off a pass when none is running, such as the first pass after
            // Start, or a retry when an earlier attempt was skipped because a width was still
            // zero.
            if (!textBlock.HasAnimatedProperties)
            {
                SetAndStartAnimation();
            }
        }

        private void animationCompleted(object sender, EventArgs e)
        {
            // Chaining stops once Stop has disabled the timer, which ends the loop after the
            // current pass.
            if (dispatcherTimer != null && dispatcherTimer.IsEnabled)
            {
                SetAndStartAnimation();
            }

        }

        private void SetAndStartAnimation()
        {
            FillText();

            // Both widths are zero before WPF has laid the control out; then nothing is animated
            // and the next timer tick tries again.
            if (canvas.ActualWidth > 0 && textBlock.ActualWidth > 0)
            {
                DoubleAnimation animation = new DoubleAnimation();
                // keep moving text after end to not stop in the middle
                animation.FillBehavior = FillBehavior.Stop;
                // after complete the animation again
                animation.Completed += new EventHandler(animationCompleted);

                double beginX = canvas.ActualWidth;
                double endX = textBlock.ActualWidth;

                // in case of loaded on startup
                if (beginX == 0)
                {
                    beginX = this.Width;
                }

                animation.From = beginX;
                // The text moves until its right end has passed the left edge of the canvas, so
                // Left ends at minus the text width.
                animation.To = -endX;

                // Speed maps linearly to pixels per second, and the duration covers the whole
                // distance. For example, Speed 10 gives 270 per second; with a canvas 1920 wide
                // and text 780 wide, the pass lasts (1920 + 780) / 270 = 10 seconds, so longer
                // text takes longer but moves at the same pace.
                double pixelsPerSecond = (double)this.tickerLayout.Speed * 27;
                double secondsToMove = (beginX + endX) / pixelsPerSecond;

                animation.Duration = TimeSpan.FromSeconds(secondsToMove);

                // SnapshotAndReplace drops any Left animation still running and starts this one.
                textBlock.BeginAnimation(Canvas.LeftProperty, animation, HandoffBehavior.SnapshotAndReplace);
            }
        }

        public void Restart()
        {
            Start();
        }

        private void FillText()
        {
            // A null or empty separator becomes one space. For example, items "A" and "B" with
            // separator " | " give "A | B", and a single item gets no separator.
            var sep = (string.IsNullOrEmpty(tickerData.Separator)) ? " " : tickerData.Separator;
            StringBuilder sb = new StringBuilder();
            for(int i = 0; i < tickerDataInterface.Count(); i++)
            {
                if(i > 0)
                {
                    sb.Append(sep);
                }
                sb.Append(tickerDataInterface.GetItem(i));
            }
            textBlock.Text = sb.ToString();
        }

        public void Stop()
        {
            tickerDataInterface.Stop();
            if (this.dispatcherTimer != null)
            {
                this.dispatcherTimer.Stop();
            }
        }

        private void InitFromTickerData()
        {
            tickerLayout = LayoutUtils.GetTickerLayoutData(tickerData.Number);

            // Only the TEXT type gets a real text source; any other type gets EmptyTicker, which
            // yields an empty line.
            switch (tickerLayout.TickerType)
            {
                case TickerType.TEXT:
                    tickerDataInterface = new TextTicker();
                    break;
                default:
                    tickerDataInterface = new EmptyTicker();
                    break;
            }
            tickerDataInterface.Prepare(tickerData);

            FontUtils.PrepareTextBlock(textBlock, tickerLayout.FontData, "");

            try
            {
                // A ColorFrom value alone gives a solid background, and adding ColorTo gives a
                // vertical gradient from top to bottom. If a colour string cannot be parsed, the
                // converter throws, the exception is swallowed and the background stays as it was.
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


            if (tickerLayout.Height > 0)
            {
                this.Height = tickerLayout.Height;
            }
            else
            {

                // if height not set add 40% for not height of text like y,j,g,p,..
                double heightMultiplier = 1.4;
                // For example, text 30 high gives a control height of 42.
                this.Height = heightMultiplier * textBlock.ActualHeight;
            }

            // Centres the text vertically: with height 42 and text height 30, its top is set to 6.
            Canvas.SetTop(textBlock, (this.Height - textBlock.ActualHeight) / 2);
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
