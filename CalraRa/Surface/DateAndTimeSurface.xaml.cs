/*
 * Shows a title, a time line and a description for date-and-time, countdown and random-number
 * playlist items, and refreshes them once a second. Open picks the layout data, prepares the text
 * helper, loads an optional background image into the animator, stores the three markup templates
 * and renders them once. Start then runs a one-second timer whose tick re-expands those templates,
 * so Open must run before Start. Stop halts both the timer and the animator.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using MibeFen;
using IxriTo.Utils;
using MibeFen.Logging;
using MibeFen.Config;
using IxriTo.Enums;
using CalraRa.Animations;

namespace CalraRa.Surface
{
    public partial class DateAndTimeSurface : System.Windows.Controls.UserControl, ISurface
    {
        private bool isFinished = false;
        /// <summary>
        /// Region index passed to every log call and configuration lookup, so each region gets its
        /// own layout and background.
        /// </summary>
        private int region;
        private Helpers.SurfaceWithTextHelper surfaceHelper;

        /// <summary>
        /// Shared static array taken from the constants and returned as is by SupportedExtensions.
        /// </summary>
        private static string[] supExtensions = IxriTo.Constants.TextForDayOfYearSurfaceExtensions;

        private BackImageAnimator backImageAnimator;
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Unexpanded markup templates kept so each timer tick can evaluate them again; only the
        /// expanded text goes into the text boxes.
        /// </summary>
        private string origTitle;
        private string origTime;
        private string origDesc;

        public DateAndTimeSurface(int region)
        {
            InitializeComponent();
            this.region = region;
            // The helper must be built on the canvas before the Add calls register textTitle and
            // both title rows; every other text box then becomes a description box.
            this.surfaceHelper = new Helpers.SurfaceWithTextHelper(this.canvas);
            this.surfaceHelper.AddTitleTextBox(this.textTitle);
            this.surfaceHelper.AddTitleRow(this.titlerow);
            this.surfaceHelper.AddTitleRow(this.septitle);
            this.surfaceHelper.AddDescTextBoxAllNotTitle();
            this.backImageAnimator = new BackImageAnimator(this.image);
        }

        //*******************************************
        public bool IsSupported(PlaylistItem playlistItem)
        {
            // Accepts exactly three item types; these are the same three that Open handles when it
            // builds the templates and picks the background.
            switch (playlistItem.PlaylistItemType)
            {
                case PlaylistItemType.DateAndTime:
                case PlaylistItemType.Countdown:
                case PlaylistItemType.RandomNumber:
                    return true;
                default:
                    return false;
            }
        }

        public string[] SupportedExtensions()
        {
            return supExtensions;
        }

        //*******************************************
        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            LogWriter.Instance.Msg(this.region, this, "Open: " + playlistItem.Title);

            TextSurfaceLayoutData textSurfaceLayoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(this.region); // get defaults
            // The item's own layout data replaces the region defaults only when it exists and its
            // UseThisInsteadDefaults flag is set.
            if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
            {
                textSurfaceLayoutData = playlistItem.textSurfaceLayoutData;
            }
            // The assignment writes into whichever layout object was chosen above, so a
            // TitleHeight of 0 or less becomes 30 from here on.
            if (textSurfaceLayoutData.TitleHeight <= 0)
            { // no 0, not visible textbox with 0
                textSurfaceLayoutData.TitleHeight = 30;
            }
            // The cast sits outside the try block, so an item parameter that is not a ParamText
            // throws out of Open instead of making it return false.
            surfaceHelper.Prepare(textSurfaceLayoutData, (ParamText)playlistItem.PlaylistItemTypeParam, this.mainCanv);

            string backgroundFileName = "";
            // All three supported types read the background name from FileName2; any other type
            // leaves the name empty and takes the fully transparent branch.
            switch (playlistItem.PlaylistItemType)
            {
                case PlaylistItemType.RandomNumber:
                case PlaylistItemType.Countdown:
                case PlaylistItemType.DateAndTime:
                    backgroundFileName = ConfigManager.Instance.GetBackgroundFileName(playlistItem.FileName2, this.region, filesPath, true);
                    break;
            }
            if (!string.IsNullOrEmpty(backgroundFileName))
            {
                string backgroundFileNamePath = ConfigManager.Instance.FindFilePathOrRepo(backgroundFileName, this.region, filesPath);
                // The animation runs only when OpenImage reports success, but the borders turn
                // semi-transparent whenever a background name was found.
                if (backImageAnimator.OpenImage(backgroundFileNamePath, AspectRatioType.FILL, textSurfaceLayoutData.AutoBackground, this.mainCanv, textSurfaceLayoutData.BackgroundOpacity, System.Windows.Media.Stretch.UniformToFill))
                {
                    this.backImageAnimator.RunAnimation(textSurfaceLayoutData.ImageAnimationsV2);
                }
                this.surfaceHelper.SetBordersSemiTransparent(textSurfaceLayoutData);
            }
            else
            {
                this.surfaceHelper.SetBordersFullTransparent();
            }

            try
            {
                this.origTitle = playlistItem.Title;
                switch (playlistItem.PlaylistItemType)
                {
                    // Date and time use fixed templates; the other two types wrap the item's
                    // ExtraDataString as the markup argument and keep the item's own description.
                    case PlaylistItemType.DateAndTime:
                        this.origTime = "<time>";
                        this.origDesc = "<dateformat(dddd, dd MMMM yyyy)>";
                        break;
                    case PlaylistItemType.Countdown:
                        this.origTime = "<countdowntime(" + playlistItem.ExtraDataString + ")>";
                        this.origDesc = playlistItem.Description;
                        break;
                    case PlaylistItemType.RandomNumber:
                        this.origTime = "<randomnumber(" + playlistItem.ExtraDataString + ")>";
                        this.origDesc = playlistItem.Description;
                        break;
                }

                // Calling the tick handler directly fills the text boxes right away, before the
                // first timer tick and before the emptiness check below reads them.
                dispatcherTimer_Tick(null, null);
                surfaceHelper.DataIsSet(0);

                if (string.IsNullOrEmpty(this.textDesc.Text) && string.IsNullOrEmpty(this.textTitle.Text))
                {
                    // aby tytul nie zajmowal 1/3 jak tylko obrazki ustawie rowdefinition
                    this.titlerow.Height = new System.Windows.GridLength(0);
                    this.descrow.Height = new System.Windows.GridLength(100, GridUnitType.Star);
                }
                else
                {
                    // With TitleHeight 30 the title row gets 49.5 star and the description row 70
                    // star, about 41% of the height for the title. A TitleHeight above 100 makes
                    // the second value negative, which GridLength rejects with an exception, so
                    // Open returns false.
                    this.titlerow.Height = new System.Windows.GridLength(textSurfaceLayoutData.TitleHeight * 1.65, GridUnitType.Star);
                    this.descrow.Height = new System.Windows.GridLength(100- textSurfaceLayoutData.TitleHeight, GridUnitType.Star);
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception from the template setup or row sizing is logged, and Open reports
                // failure by returning false.
                LogWriter.Instance.ExceptionLog(this.region, this, e);
            }
            return false;
        }

        //*******************************************
        private void mainCanv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the text canvas and the background image sized to the outer canvas whenever it
            // is resized.
            this.canvas.Width = this.mainCanv.ActualWidth;
            this.surfaceHelper.SetGridWithMenuDistance(this.region, this.canvas, this.mainCanv.ActualHeight);
            this.image.Width = this.mainCanv.ActualWidth;
            this.image.Height = this.mainCanv.ActualHeight;
        }

        //*******************************************
        public void Start()
        {
            LogWriter.Instance.Msg(this.region, this, "Start");
            this.isFinished = false;
            // The timer is created once and reused, so repeated Start calls do not subscribe the
            // tick handler a second time.
            if (this.dispatcherTimer == null)
            {
                this.dispatcherTimer = new DispatcherTimer();
                this.dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                this.dispatcherTimer.Interval = TimeSpan.FromMilliseconds(1000);
            }
            this.dispatcherTimer.Start();
        }

        //*******************************************
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Each template is expanded with the current HoursShift from the general
            // configuration; a null result keeps the old text, and Text is set only when the value
            // changes.
            string newTitle = TextMarkupUtil.ReplaceText(this.origTitle,
                ConfigManager.Instance.GetGeneralConfigData().HoursShift);
            if (newTitle != null && !newTitle.Equals(this.textTitle.Text))
            {
                this.textTitle.Text = newTitle;
            }
            string newTime = TextMarkupUtil.ReplaceText(this.origTime,
                ConfigManager.Instance.GetGeneralConfigData().HoursShift);
            if (newTime != null && !newTime.Equals(this.textTime.Text))
            {
                this.textTime.Text = newTime;
            }
            string newDesc = TextMarkupUtil.ReplaceText(this.origDesc,
                ConfigManager.Instance.GetGeneralConfigData().HoursShift);
            if (newDesc != null && !newDesc.Equals(this.textDesc.Text))
            {
                this.textDesc.Text = newDesc;
            }
        }

        //*******************************************
        public void Stop()
        {
            try
            {
                // The timer is null if Start was never called, so Stop also works right after Open
                // alone.
                if (this.dispatcherTimer != null)
                {
                    this.dispatcherTimer.Stop();
                }
                this.backImageAnimator.Stop();
            }
            catch (Exception e)
            {
            }
        }

        //*******************************************
        public void WasHidden()
        {
            this.backImageAnimator.WasHidden();
        }

        //*******************************************
        public bool HasDuration
        {
            get { return false; }
        }

        //*******************************************
        public string GetSpeechText
        {
            // Speech reads only the current time line, not the title or the description.
            get { return this.textTime.Text; }
        }

        //*******************************************
        public bool HasError
        {
            get { return false; }
        }

        //*******************************************
        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            // Ignores both timecodes; within this class only Start assigns the flag, and it sets
            // it to false.
            return this.isFinished;
        }

        //*******************************************
        public bool HasAudio
        {
            get { return false; }
        }

        //*******************************************
        public bool IsStatic
        {
            // Static and without duration, so the surface gives no length of its own.
            get { return true; }
        }

        //*******************************************
        public bool AnimationSupported
        {
            get { return true; }
        }
    }
}
