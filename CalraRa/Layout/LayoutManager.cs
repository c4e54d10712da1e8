/*
 * Owns the display canvas and its player surfaces, chooses and applies a layout from the current
 * configuration, and polls configuration flags on a timer. Set must run before BuildLayout,
 * because it creates the ticker builder that every later step reads margins from. surfaceList and
 * playerSurfaceManList are kept index-aligned: index i holds the surface numbered i+1 and its
 * manager, and a layout object positions those surfaces inside the canvas. Start builds the layout
 * and starts enabled surfaces, tickers, the music surface manager and the timer; Stop halts them.
 * Key input, DMX packets and screenshot requests are passed to each player surface manager.
 */
using CalraRa.Surface;
using CalraRa.Utils;
using MibeFen;
using MibeFen.ArtNet;
using MibeFen.Config;
using IxriTo.Enums;
using IxriTo.License;
using IxriTo.XmlTypes.Layout;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Collections;
using System.IO;

namespace CalraRa.Layout
{
    public sealed class LayoutManager
    {
        private String DEBUG_MSG_NAME = "LayoutManager";

        private static LayoutManager m_oInstance = null;
        private static readonly object m_oPadLock = new object();

        public LayoutManager()
        {
        }

        /// <summary>
        /// Lazily creates one shared instance; the lock makes concurrent first calls see the same
        /// object.
        /// </summary>
        public static LayoutManager Instance
        {
            get
            {
                lock (m_oPadLock)
                {
                    if (m_oInstance == null)
                        m_oInstance = new LayoutManager();
                    return m_oInstance;
                }
            }
        }

        private Canvas canvas;
        private Label clockLabel;
        private Image logoImage;
        private LayoutInterface layoutInterface;
        private Ticker.TickersBuilder tickersBuilder;

        /// <summary>
        /// Manager of surface number 0. It is created in BuildLayout and is not in
        /// playerSurfaceManList, so it gets no key events, DMX packets, region refreshes or layout
        /// start/stop calls from the loops below.
        /// </summary>
        private SurfaceManager musicSurfaceMan;

        /// <summary>
        /// Index i holds the manager of the surface at surfaceList index i; MakeSurfaceCount keeps
        /// the two lists the same length.
        /// </summary>
        private ArrayList playerSurfaceManList = new ArrayList();

        private ArrayList surfaceList = new ArrayList();
        private DispatcherTimer dispatcherTimer;

        /// <summary>
        /// Set by Stop and read through IsAppClosing.
        /// </summary>
        private bool appIsClosing;

        public void Set(Canvas canvas, Label clockLabel, Image logoImage)
        {
            this.canvas = canvas;
            this.clockLabel = clockLabel;
            this.logoImage = logoImage;

            // The ticker builder is created only here, so BuildLayout, ResizeLayout and Start all
            // need Set to have run first.
            tickersBuilder = new Ticker.TickersBuilder(canvas);
        }

        /// <summary>
        /// Creates the music surface once, makes sure four player surfaces exist, then applies the
        /// configured layout. Tickers are resized first so the layout gets current margins, and are
        /// brought to the top last, after any new surfaces have been added to the canvas.
        /// </summary>
        public void BuildLayout()
        {
            if (musicSurfaceMan == null)
            {
                SurfaceUC surface = new SurfaceUC(0);
                musicSurfaceMan = new SurfaceManager(0, surface);
            }

            tickersBuilder.Resize();

            MakeSurfaceCount(4);
            RefreshLayoutInterface(ConfigManager.Instance.GetCurrentLayoutData());
            tickersBuilder.BringTickersToTop();
        }

        /// <summary>
        /// Grows or shrinks both lists to count entries. Removal stops each surplus manager and
        /// takes its surface off the canvas before dropping the tail of both lists; going from 4 to
        /// 2, for example, removes indices 2 and 3. New surfaces are numbered i+1, so region
        /// numbers start at 1 and number 0 stays with the music surface.
        /// </summary>
        private void MakeSurfaceCount(int count)
        {
            if (surfaceList.Count > count)
            {
                //delete
                for (int i = count; i < surfaceList.Count; i++)
                {
                    ((SurfaceManager)playerSurfaceManList[i]).Stop();

                    SurfaceUC surface = (SurfaceUC)surfaceList[i];
                    canvas.Children.Remove(surface);
                }

                playerSurfaceManList.RemoveRange(count, surfaceList.Count - count);
                surfaceList.RemoveRange(count, surfaceList.Count - count);
            }

            if (surfaceList.Count < count)
            {
                //add
                for (int i = surfaceList.Count; i < count; i++)
                {
                    SurfaceUC s = new SurfaceUC(i + 1);
                    canvas.Children.Add(s);
                    surfaceList.Add(s);

                    SurfaceManager playerSurfaceMan = new SurfaceManager(i + 1, s);
                    playerSurfaceManList.Add(playerSurfaceMan);
                }
            }
        }

        /// <summary>
        /// Sets the surface count for the layout type, lets the old layout clean up, then builds
        /// the new one. A multiple-region layout gets one surface per RegionLayoutDataItems entry.
        /// Every other type gets four, and the one- and two-region layouts hide the ones they do
        /// not use.
        /// </summary>
        private void RefreshLayoutInterface(LayoutData layoutData)
        {
            if (layoutData.layoutType == LayoutType.MULTIPLE_REGION)
            {
                MakeSurfaceCount(layoutData.RegionLayoutDataItems.Count);
            }
            else
            {
                MakeSurfaceCount(4);
            }

            if (layoutInterface != null)
            {
                layoutInterface.BeforeDestroy(canvas);
            }

            LayoutType layoutTypeToApply = layoutData.layoutType;

            // A layout the licence plan does not allow falls back to one region; with no licence
            // key the BASIC plan is assumed.
            if (!LicensePlanUtils.IsLayoutAvaliable(ConfigManager.Instance.LicenseKeyData != null ? ConfigManager.Instance.LicenseKeyData.Plan : LicensePlan.BASIC, layoutData.layoutType))
            {
                layoutTypeToApply = LayoutType.ONE_REGION;
            }

            // Unknown types fall back to one region. Two layout types share
            // BottomLeftLeftCenterRegionLayout and are told apart by its constructor flag.
            switch (layoutTypeToApply)
            {
                case LayoutType.ONE_REGION:
                    layoutInterface = new OneRegionLayout();
                    break;
                case LayoutType.LEFT_AND_CENTER_REGION:
                    layoutInterface = new LeftAndCenterRegionLayout();
                    break;
                case LayoutType.RIGHT_AND_CENTER_REGION:
                    layoutInterface = new RightAndCenterRegionLayout();
                    break;

                case LayoutType.TOP_AND_CENTER_REGION:
                    layoutInterface = new TopAndCenterRegionLayout();
                    break;
                case LayoutType.BOTTOM_AND_CENTER_REGION:
                    layoutInterface = new BottomAndCenterRegionLayout();
                    break;
                case LayoutType.BOTTOM_LEFT_LEFT_CENTER_REGION:
                    layoutInterface = new BottomLeftLeftCenterRegionLayout(false);
                    break;
                case LayoutType.LEFT_LEFT_CENTER_REGION:
                    layoutInterface = new LeftLeftCenterRegionLayout();
                    break;
                case LayoutType.LEFT_BOTTOM_CENTER_REGION:
                    layoutInterface = new LeftBottomCenterRegionLayout();
                    break;
                case LayoutType.TOP_BOTTOM_CENTER_REGION:
                    layoutInterface = new TopBottomCenterRegionLayout();
                    break;
                case LayoutType.LEFT_LEFT_BOTTOM_CENTER_REGION:
                    layoutInterface = new BottomLeftLeftCenterRegionLayout(true);
                    break;

                case LayoutType.BOTTOM_RIGHT_CENTER_REGION:
                    layoutInterface = new RightBottomCenterRegionLayout();
                    break;

                case LayoutType.CENTER_RIGHT_RIGHT_REGION:
                    layoutInterface = new CenterAndRightRightRegionLayout();
                    break;

                case LayoutType.MULTIPLE_REGION:
                    layoutInterface = new MultipleRegionLayout();
                    break;
                default:
                    layoutInterface = new OneRegionLayout();
                    break;
            }

            // Prepare runs first because it sets visibility and, in some layouts, left coordinates
            // that Resize leaves alone.
            layoutInterface.Prepare(canvas, surfaceList);
            layoutInterface.Resize(canvas, surfaceList, tickersBuilder.TopMargin(), tickersBuilder.BottomMargin());
        }

        /// <summary>
        /// Region is 1-based, so region 1 maps to list index 0. Values below 1 return null, and a
        /// value above the list count makes the ArrayList indexer throw.
        /// </summary>
        public SurfaceManager GetSurfaceManager(int region)
        {
            if(region < 1)
            {
                return null;
            }

            return (SurfaceManager)playerSurfaceManList[region - 1];
        }

        /// <summary>
        /// Passes the event to each player surface manager in list order.
        /// </summary>
        public void KeyDown(Object sender, KeyEventArgs e)
        {
            for (int i = 0; i < playerSurfaceManList.Count; i++)
            {
                ((SurfaceManager)playerSurfaceManList[i]).ShortcutKeyDown(sender, e);
            }
        }

        public void KeyUp(Object sender, KeyEventArgs e)
        {
            for (int i = 0; i < playerSurfaceManList.Count; i++)
            {
                ((SurfaceManager)playerSurfaceManList[i]).ShortcutKeyUp(sender, e);
            }
        }

        public void ArtnetDmxReceived(DmxInPacket dmxin)
        {
            for (int i = 0; i < playerSurfaceManList.Count; i++)
            {
                ((SurfaceManager)playerSurfaceManList[i]).ArtnetDmxReceived(dmxin);
            }
        }

        /// <summary>
        /// Lays out the current layout again without rebuilding it. Tickers are sized first because
        /// the surfaces are fitted between the margins they produce; the logo and clock come after.
        /// </summary>
        public void ResizeLayout()
        {
            tickersBuilder.Resize();

            layoutInterface.Resize(canvas, surfaceList, tickersBuilder.TopMargin(), tickersBuilder.BottomMargin());

            LayoutData layoutData = ConfigManager.Instance.GetCurrentLayoutData();

            // Custom logo geometry comes straight from the config. Otherwise a 170x80 logo sits 10
            // px in from the right edge and 10 px below the top margin; a canvas width of 1920,
            // for example, gives left 1740.
            if(layoutData.LogoSelectedPos)
            {
                logoImage.Width = layoutData.LogoWidth;
                logoImage.Height = layoutData.LogoHeight;
                Canvas.SetLeft(logoImage, layoutData.LogoPosX);
                Canvas.SetTop(logoImage, layoutData.LogoPosY);
            }
            else
            {
                logoImage.Width = 170;
                logoImage.Height = 80;
                Canvas.SetLeft(logoImage, this.canvas.Width - logoImage.Width - 10);
                Canvas.SetTop(logoImage, TopMargin() + 10);
            }

            Canvas.SetLeft(clockLabel, 0);
            Canvas.SetTop(clockLabel, TopMargin());
        }

        public double TopMargin()
        {
            return tickersBuilder.TopMargin();
        }

        public double BottomMargin()
        {
            return tickersBuilder.BottomMargin();
        }

        public void Start()
        {
            // OnLayoutChange builds and applies the layout before anything starts, so the surfaces
            // exist and are sized when their managers start.
            OnLayoutChange();

            foreach (SurfaceManager playerSurfaceMan in playerSurfaceManList)
            {
                if (playerSurfaceMan.Enabled())
                {
                    playerSurfaceMan.Start();
                }
            }

            tickersBuilder.Start();

            if (this.musicSurfaceMan != null)
            {
                this.musicSurfaceMan.Start();
            }

            // The timer is created on the first Start only and reused, so repeated Start/Stop
            // cycles do not attach another Tick handler.
            if (this.dispatcherTimer == null)
            {
                this.dispatcherTimer = new DispatcherTimer();
                this.dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                this.dispatcherTimer.Interval = TimeSpan.FromMilliseconds(5000);            
            }
            this.dispatcherTimer.Start();
        }

        public bool IsAppClosing()
        { 
            return this.appIsClosing;
        }

        public void Stop(bool appClosing)
        {
            // The flag is stored before anything is stopped, so IsAppClosing already reports it
            // while the stops below run.
            this.appIsClosing = appClosing;

            if (this.dispatcherTimer != null)
            { 
                this.dispatcherTimer.Stop();
            }

            if (this.musicSurfaceMan != null)
            {
                this.musicSurfaceMan.Stop();
            }

            foreach (Object o in playerSurfaceManList)
            {
                SurfaceManager playerSurfaceMan = (SurfaceManager)o;
                playerSurfaceMan.Stop();
            }
        }

        /// <summary>
        /// Runs every 5 seconds on the dispatcher thread. The clock shows local time shifted by
        /// HoursShift hours and can lag the real minute by up to one interval. Each configuration
        /// flag triggers its own refresh.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            DateTime today = DateTime.Now;
            if (ConfigManager.Instance.GetGeneralConfigData().HoursShift != 0)
            {
                today = today.AddHours(ConfigManager.Instance.GetGeneralConfigData().HoursShift);
            }

            clockLabel.Content = today.ToString("HH:mm");

            if (ConfigManager.Instance.TickersChanged)
            {
                tickersBuilder.RefreshAll();
                ResizeLayout();
            }

            // A layout change rebuilds the tickers and the layout, resizes at once, and resizes
            // again 200 ms later through ResizeDelayed.
            if (ConfigManager.Instance.LayoutChanged)
            {
                tickersBuilder.Rebuild();
                OnLayoutChange();
                ResizeLayout();
                ResizeDelayed();
            }

            if (ConfigManager.Instance.RegionsChanged)
            {
                foreach (Object o in playerSurfaceManList)
                {
                    SurfaceManager playerSurfaceMan = (SurfaceManager)o;
                    playerSurfaceMan.RefreshRegionConfig();
                }

                ResizeLayout();
            }

            // In UPLOAD_SCREENSHOT sync mode, every tick (every 5 seconds) takes screenshots of
            // all player surfaces.
            if (ConfigManager.Instance.ScreenshotRequested || ConfigManager.Instance.GetGeneralConfigData().FtpSyncType == FtpSyncType.UPLOAD_SCREENSHOT)
            {
                Screenshot();
            }
        }

        private void Screenshot()
        {
            foreach (Object o in playerSurfaceManList)
            {
                SurfaceManager playerSurfaceMan = (SurfaceManager)o;
                playerSurfaceMan.Screenshot();
            }
        }

        private void ResizeDelayed()
        {
            AsyncUtils.DelayCall(200, delegate
            {
                ResizeLayout();
            });            
        }

        public void bar()
        {

        }

        /// <summary>
        /// Refreshes the tickers and rebuilds the layout from the current config. Then each player
        /// surface manager reloads its layout and starts or stops according to Enabled. Clock and
        /// logo visibility are applied last.
        /// </summary>
        private void OnLayoutChange()
        {
            tickersBuilder.RefreshAll();

            LayoutData layoutData = ConfigManager.Instance.GetCurrentLayoutData();
            RefreshLayoutInterface(layoutData);

            foreach (SurfaceManager playerSurfaceMan in playerSurfaceManList)
            {
                playerSurfaceMan.RefreshSurfaceLayout();

                if (playerSurfaceMan.Enabled())
                {
                    playerSurfaceMan.Start();

                }
                else
                {
                    playerSurfaceMan.Stop();
                }
            }

            this.clockLabel.Visibility = layoutData.ShowClock ? Visibility.Visible : Visibility.Hidden;
            this.logoImage.Visibility = layoutData.ShowLogo ? Visibility.Visible : Visibility.Hidden;
            if (this.logoImage.Visibility == Visibility.Visible)
            {
                try
                {
                    // Opacity is a percentage in the config and is converted to double before
                    // dividing, so 75 becomes 0.75.
                    this.logoImage.Opacity = (double)layoutData.LogoOpacity / 100;
                    String fileName = ConfigManager.Instance.GetLogoFileName();
                    // A missing logo file, or any exception while loading it, hides the logo and
                    // clears its source instead of throwing.
                    if (File.Exists(fileName))
                    {
                        this.logoImage.Source = new BitmapImage(new Uri(fileName));
                    }
                    else
                    {
                        this.logoImage.Visibility = Visibility.Hidden;
                        this.logoImage.Source = null;
                    }
                }
                catch(Exception)
                {
                    this.logoImage.Visibility = Visibility.Hidden;
                    this.logoImage.Source = null;
                }
            }
            else
            {
                // A hidden logo keeps no image source.
                this.logoImage.Source = null;
            }
        }
    }
}
