/*
 * Hosts one display region. The constructor puts an interactive menu in the grid, then creates two
 * instances of every surface type on the canvas, wraps each pair in a DoubleControl and hands all
 * instances to an AnimationManager. Play stops the current surface and picks the first
 * DoubleControl whose IsSupported accepts the item, but only if the license plan allows the item
 * type; it then opens, starts and animates that surface and keeps it in playerSurfaceInUse.
 * PrepareNextIfNeeded lets the idle half of a pair load the next item once the last transition is
 * over. The query methods forward to playerSurfaceInUse and return fixed defaults while nothing is
 * shown.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using MibeFen.Logging;
using CalraRa.Animations;
using CalraRa.Surface.InteractiveMenu;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using MibeFen.Config;
using CalraRa.Layout;

namespace CalraRa.Surface
{
    /// <summary>
    /// Interaction logic for SurfaceUC.xaml
    /// </summary>
    public partial class SurfaceUC : UserControl
    {
        private AnimationManager animationManager;
        /// <summary>
        /// Every surface instance in creation order, two per type. Animation, resizing and
        /// StopPlaying all work over this list.
        /// </summary>
        private ArrayList controls = new ArrayList();
        /// <summary>
        /// One DoubleControl per surface type, in registration order. GetDoubleControlToType
        /// returns the first match, so earlier entries win when several types accept the same item.
        /// </summary>
        private ArrayList doubleControls = new ArrayList();

        /// <summary>
        /// Surface currently on screen. It is null before the first Play, after ClearScreen, and
        /// after an Open that returned null; every query method checks for that.
        /// </summary>
        private ISurface playerSurfaceInUse = null;

        private int region;

        public InteractiveMenuHorizUC InteractiveMenu;
        private RegionLayoutData regionLayout;
        private RegionData regionData;

        private string DEBUG_MSG_NAME = "SurfaceUC";

        public SurfaceUC(int region)
        {
            InitializeComponent();
            
            this.region = region;

            // Turns the log prefix into, for region 2, "Region: 2 SurfaceUC: ".
            this.DEBUG_MSG_NAME = "Region: " + region.ToString() +" " + DEBUG_MSG_NAME + ": ";

            InteractiveMenu = new InteractiveMenuHorizUC(region);
            this.grid.Children.Add(InteractiveMenu);
            Grid.SetColumn(InteractiveMenu, 0);
            Grid.SetRow(InteractiveMenu, 0);

            // Runs after InitializeComponent because InitSurface adds children to the canvas
            // defined in XAML.
            InitSurface();
        }

        public void RefreshRegionConfig()
        {
            regionData = ConfigManager.Instance.GetRegionData(region);
            InteractiveMenu.RefreshRegionConfig();
        }

        public void RefreshRegionLayout()
        {
            // Also sets regionLayout, which PrepareNextIfNeeded reads for IP camera items, so this
            // must run before such items are prepared.
            regionLayout = LayoutUtils.GetRegionLayoutData(region);
            RefreshRegionLayout(regionLayout.textSurfaceLayoutData);
            InteractiveMenu.RefreshRegionLayout();
        }

        public void RefreshRegionLayout(TextSurfaceLayoutData textSurfaceLayoutData)
        {
            try
            {
                // If BackColor can't be parsed, the exception is swallowed below and the
                // background and margins keep their previous values.
                Color color = (Color)ColorConverter.ConvertFromString(textSurfaceLayoutData.BackColor);

                // The shared Margin is added to each side. For example, Margin 5 and MarginLeft 10
                // give a left margin of 15.
                SetRegionColorAndMargins(color,
                    textSurfaceLayoutData.Margin + textSurfaceLayoutData.MarginLeft,
                    textSurfaceLayoutData.Margin + textSurfaceLayoutData.MarginTop,
                    textSurfaceLayoutData.Margin + textSurfaceLayoutData.MarginRight,
                    textSurfaceLayoutData.Margin + textSurfaceLayoutData.MarginBottom);

            }
            catch
            {
            }
        }

        public void SetRegionColorAndMargins(Color color, int MarginLeft, int MarginTop, int MarginRight, int MarginBottom)
        {
            try
            {
                this.Background = new SolidColorBrush(color);
                canvas.Margin = new Thickness(MarginLeft, MarginTop, MarginRight, MarginBottom);
            }
            catch
            {
            }
        }


        private void InitSurfaceType<T>() where T : UserControl, new()
        {
            // Used for surface types whose constructor takes no region argument.
            InitSurfaceType(new T(), new T());
        }

        private void InitSurfaceType<T>(int region) where T : UserControl
        {
            
            // Activator picks the constructor that takes the int region, so T must have one.
            Func<T> T_Generator = delegate () { return Activator.CreateInstance(typeof(T), region) as T; };
            InitSurfaceType(T_Generator(), T_Generator());
        }

        private void InitSurfaceType(UserControl uc1, UserControl uc2)
        {
            canvas.Children.Add(uc1);
            uc1.Opacity = 0;
            // Gives names such as TextSurface1 and TextSurface2. uc2 also uses uc1's type name;
            // both instances are of the same type here.
            uc1.Name = uc1.GetType().Name + "1";
            // Before the first layout pass ActualWidth and ActualHeight can be 0.
            // canvas_SizeChanged later resizes every control to fill the canvas.
            uc1.Width = canvas.ActualWidth; uc1.Height = canvas.ActualHeight;
            Canvas.SetLeft(uc1, 0); Canvas.SetTop(uc1, 0);
            controls.Add(uc1);

            canvas.Children.Add(uc2);
            uc2.Opacity = 0;
            uc2.Name = uc1.GetType().Name + "2";
            uc2.Width = canvas.ActualWidth; uc2.Height = canvas.ActualHeight;
            Canvas.SetLeft(uc2, 0); Canvas.SetTop(uc2, 0);
            controls.Add(uc2);

            
            DoubleControl doubleControl = new DoubleControl(uc1, uc2);
            doubleControls.Add(doubleControl);
        }

        private void InitSurface()
        {
            // Registration order is also lookup order in GetDoubleControlToType.
            InitSurfaceType<InteractiveMenuSurface>(this.region);
            InitSurfaceType<InteractiveMenuCarouselSurface>(this.region);
            InitSurfaceType<TextSurface>(this.region);
            InitSurfaceType<DateAndTimeSurface>(this.region);
            InitSurfaceType<ImageSurface>(this.region);
            InitSurfaceType<TitleAndImageSurface>(this.region);
            InitSurfaceType<TitleAndImageRightSurface>(this.region);
            InitSurfaceType<ImageDoubleSurface>(this.region);
            InitSurfaceType<WeatherForecastTableSurface>(this.region);
            InitSurfaceType<WeatherForecastSurface>(this.region);
            InitSurfaceType<AirQualitySurface>(this.region);
            InitSurfaceType<AirQualityHorizontakSurface>(this.region);
            InitSurfaceType<AirQualityVerticalSurface>(this.region);
            InitSurfaceType<WorkScheduleSurface>(this.region);
            InitSurfaceType<VlcCameraImageSurface>(this.region);
            InitSurfaceType<VlcFormsSurface>(this.region);
            InitSurfaceType<HtmlWidgetSurface>();
            InitSurfaceType<PdfFileSurface>(this.region);
            InitSurfaceType<PresentationViewerSurface>(this.region);

            // Gets the full list, so it must be created after every pair has been added.
            animationManager = new AnimationManager(controls, region);

            foreach (UserControl control in controls)
            {
                control.Visibility = Visibility.Hidden;
            }
        }

        public void StopPlaying()
        {
            // Stops every ISurface instance, not only the one in use. playerSurfaceInUse is
            // neither hidden nor cleared here.
            foreach (UserControl control in controls)
            {
                if (control is ISurface)
                    (control as ISurface).Stop();
            }
        }

        public void ClearScreen()
        {
            // Unlike StopPlaying, this hides the current surface and forgets it, so afterwards
            // IsFinished reports true and the other queries return their defaults.
            if (playerSurfaceInUse != null)
            {
                playerSurfaceInUse.Stop();
                (playerSurfaceInUse as UserControl).Visibility = Visibility.Hidden;
                playerSurfaceInUse = null;
            }
        }

        public void CameraSnapshot(string filename)
        {
            if (playerSurfaceInUse != null)
            {
                // Does nothing unless the surface on screen is a VlcCameraImageSurface.
                if (playerSurfaceInUse is VlcCameraImageSurface)
                    (playerSurfaceInUse as VlcCameraImageSurface).Snapshot(filename);
            }
        }
        public void PrepareNextIfNeeded(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            // Only these item types get a back surface loaded ahead of time. The IP camera case
            // also depends on the region layout flag, and regionLayout is read only when the type
            // is IP_Camer.
            if ((playlistItem.PlaylistItemType == PlaylistItemType.IP_Camer && regionLayout.UseVideoVlcWithoutImage) ||
                playlistItem.PlaylistItemType == PlaylistItemType.AirQuality ||
                playlistItem.PlaylistItemType == PlaylistItemType.WorkSchedule ||
                playlistItem.PlaylistItemType == PlaylistItemType.WeatherForecast ||
                playlistItem.PlaylistItemType == PlaylistItemType.PowerPointFile ||
                playlistItem.PlaylistItemType == PlaylistItemType.CaptureDevice ||
                playlistItem.PlaylistItemType == PlaylistItemType.PdfFile)
            {
                DoubleControl doubleControl = GetDoubleControlToType(playlistItem);

                if (doubleControl != null)
                {
                    LogWriter.Instance.Msg(DEBUG_MSG_NAME + "PrepareNextIfNeeded: " + playlistItem.FileName);

                    //To avoid loading during displaying prev surface (slow computers)
                    System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(animationManager.LastRealDuration)).ContinueWith(t => {
                        PrepareBackSurface(doubleControl, playlistItem, filesPath, defaultStaticDisplayTimeSec);
                    }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }

        private void PrepareBackSurface(DoubleControl doubleControl, PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            doubleControl.PrepareBackSurface(playlistItem, filesPath, defaultStaticDisplayTimeSec);
        }

        public bool Play(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            return Play(playlistItem, filesPath, false, AnimationType.NO_ANIMATION, defaultStaticDisplayTimeSec);
        }

        public bool Play(PlaylistItem playlistItem, string filesPath, AnimationType animationType, int defaultStaticDisplayTimeSec)
        {
            return Play(playlistItem, filesPath, true, animationType, defaultStaticDisplayTimeSec);
        }

        private bool Play(PlaylistItem playlistItem, string filesPath, bool setAnimation, AnimationType animationType, int defaultStaticDisplayTimeSec)
        {
            // Stops the previous surface before looking up the new one. If the lookup or Open then
            // fails, nothing is playing.
            if (playerSurfaceInUse != null)
            {
                LogWriter.Instance.Msg(DEBUG_MSG_NAME + "playerSurfaceInUse before Stop()");

                playerSurfaceInUse.Stop();

                LogWriter.Instance.Msg(DEBUG_MSG_NAME + "playerSurfaceInUse after Stop()");
            }

            DoubleControl doubleControl = GetDoubleControlToType(playlistItem);

            if (doubleControl != null)
            {
                LogWriter.Instance.Msg(DEBUG_MSG_NAME + "Before Start()");

                // Open returns the half of the pair that will be shown. A null result leaves
                // playerSurfaceInUse null, so HasSurfaceInUse turns false.
                playerSurfaceInUse = doubleControl.Open(playlistItem, filesPath, defaultStaticDisplayTimeSec);
                if (playerSurfaceInUse == null)
                    return false;

                doubleControl.Start();

                if (!playerSurfaceInUse.AnimationSupported)
                {
                    animationManager.ExecuteAnimation(playerSurfaceInUse as UserControl, AnimationType.NO_ANIMATION); // preto ze pred tym bol automaticky spraveny prechod kontrolky, ale nic sa na nej nezobrazilo. Teraz zobrazi po dalsej animacii.
                }

                // Without setAnimation, the one-argument overload is used and AnimationManager
                // chooses the transition itself.
                if(setAnimation)
                    animationManager.ExecuteAnimation(playerSurfaceInUse as UserControl, animationType);
                else
                    animationManager.ExecuteAnimation(playerSurfaceInUse as UserControl);

                LogWriter.Instance.Msg(DEBUG_MSG_NAME + "After Start()");

                return true;
            }

            return false;
        }

        private DoubleControl GetDoubleControlToType(PlaylistItem playlistItem)
        {
            // A missing license key counts as the BASIC plan. A type the plan doesn't allow gets
            // null, just like an unsupported item.
            if(IxriTo.License.LicensePlanUtils.IsItemAvaliable(ConfigManager.Instance.LicenseKeyData?.Plan  ?? IxriTo.License.LicensePlan.BASIC, playlistItem.PlaylistItemType))
            { 
                foreach (DoubleControl doubleControl in doubleControls)
                {
                    if (doubleControl.IsSupported(playlistItem))
                        return doubleControl;
                }
            }
            return null;
        }

        public bool IsStatic()
        {
            if (playerSurfaceInUse == null)
                return false;

            return playerSurfaceInUse.IsStatic;
        }

        public bool HasDuration()
        {
            if (playerSurfaceInUse == null)
                return false;

            return playerSurfaceInUse.HasDuration;
        }

        public string GetSpeechText()
        {
            if (playerSurfaceInUse == null)
                return "";

            return playerSurfaceInUse.GetSpeechText;
        }

        public bool HasSurfaceInUse()
        {
            return playerSurfaceInUse != null;
        }

        public bool HasError()
        {
            if (playerSurfaceInUse == null)
                return false;

            return playerSurfaceInUse.HasError;
        }

        public bool HasAudio()
        {
            if (playerSurfaceInUse == null)
                return false;

            return playerSurfaceInUse.HasAudio;
        }

        /// <summary>
        /// With nothing on screen the item counts as finished, so the caller can move on to the
        /// next one.
        /// </summary>
        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            if (playerSurfaceInUse == null)
                return true;

            return playerSurfaceInUse.IsFinished(lastPlayTC, currentTC);
        }

        private void canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps all surfaces, hidden ones included, the same size as the canvas, because they
            // all sit stacked at its top-left corner.
            foreach (UserControl control in controls)
            {
                control.Width = canvas.ActualWidth;
                control.Height = canvas.ActualHeight;
            }
        }

    }
}
