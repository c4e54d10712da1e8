/*
 * Shows a title, subtitle, description and footer over an optional background image. It serves
 * plain text items, the current day's entry from a file read by CsvReader, RSS channels and one
 * kind of educational channel. Open picks the layout, prepares the layout helper and background
 * animator, and stores the raw texts in the orig* fields. For RSS and educational channels it also
 * starts an asynchronous fetch whose result later replaces them. A one-second dispatcher timer
 * re-renders each text box from its orig* string through TextMarkupUtil.ReplaceText with the
 * configured hours shift. The surface never finishes on its own.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CalraRa.Animations;
using CalraRa.Surface.Helpers;
using MibeFen.Config;
using MibeFen.Logging;
using MibeFen.Utils;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using MibeFen.Types;
using System.IO;
using System.Windows.Media;
using CalraRa.Utils;
using IxriTo.Utils;

namespace CalraRa.Surface
{
    public partial class TextSurface : UserControl, ISurface
    {
        private bool isFinished = false;
        private bool hasError = false;
        /// <summary>
        /// Holds the text boxes and rows registered in the constructor; Open prepares it with the
        /// layout, and DataIsSet and SetTitleHeightPercent run after the texts are rendered.
        /// </summary>
        private SurfaceWithTextHelper surfaceHelper;
        private BackImageAnimator backImageAnimator;
        private DispatcherTimer dispatcherTimer;
        private int region;



        /// <summary>
        /// Raw texts before ReplaceText. Each tick overwrites the text boxes from these, so new
        /// content must be written here to stay on screen.
        /// </summary>
        private string origTitle;
        private string origSubTitle;
        private string origDesc;
        private string origFooter;

        /// <summary>
        /// Today's entry for TextForDayOfYear items; GetSpeechText prefers it over the description
        /// text.
        /// </summary>
        private string textForDay = "";
        /// <summary>
        /// Item last opened; RSS callbacks compare against it so a late response for an earlier
        /// item is dropped.
        /// </summary>
        PlaylistItem curPlaylistItem;
        public TextSurface(int region)
        {
            InitializeComponent();
            this.region = region;
            surfaceHelper = new SurfaceWithTextHelper(canvas);
            surfaceHelper.AddTitleTextBox(textTitle);
            surfaceHelper.AddSubTitleTextBox(textsubTitle);
            surfaceHelper.AddTitleRow(titlerow);
            surfaceHelper.AddTitleRow(seprow);

            surfaceHelper.AddDescTextBoxAllNotTitle();
            backImageAnimator = new BackImageAnimator(image);
        }


        /// <summary>
        /// Extensions are stored without a dot; IsSupported lowercases the file's extension and
        /// strips dots to compare, so "Notes.TXT" is checked as "txt".
        /// </summary>
        private static string[] supExtensions = IxriTo.Constants.TextForDayOfYearSurfaceExtensions;


        public bool IsSupported(PlaylistItem playlistItem)
        {
            switch(playlistItem.PlaylistItemType)
            {
                case PlaylistItemType.Text: return true;
                case PlaylistItemType.RssChannel: return true;
                case PlaylistItemType.TextForDayOfYear:
                    return supExtensions.Contains(Path.GetExtension(playlistItem.FileName).ToLower().Replace(".",""));
                case PlaylistItemType.EducationalChannels:
                    // Only educational channels with PlaylistItemTypeParam 3 are text channels for
                    // this surface.
                    if (playlistItem.PlaylistItemTypeParam == 3)
                        return true;
                    return false;
                default:
                    return false;
            }
        }

        public string[] SupportedExtensions()
        {
            return supExtensions;
        }

        public void WasHidden()
        {
            backImageAnimator.WasHidden();
        }

        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            hasError = false;
            try
            {
                LogWriter.Instance.Msg(region, this, "Open: " + playlistItem.Title);
                curPlaylistItem = playlistItem;
                TextSurfaceLayoutData textSurfaceLayoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);

                if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
                {
                    textSurfaceLayoutData = playlistItem.textSurfaceLayoutData;
                }

                // For this surface, PlaylistItemTypeParam is read as a ParamText value.
                surfaceHelper.Prepare(textSurfaceLayoutData, (ParamText)playlistItem.PlaylistItemTypeParam, mainCanv);
                string imageFileName = "";
                switch (playlistItem.PlaylistItemType)
                {
                    case PlaylistItemType.Text:
                    case PlaylistItemType.EducationalChannels:
                        // Text and educational items take the background name from FileName;
                        // day-of-year and RSS items use FileName2, because FileName holds their
                        // data file.
                        imageFileName = ConfigManager.Instance.GetBackgroundFileName(playlistItem.FileName, region, filesPath, true);
                        break;
                    case PlaylistItemType.TextForDayOfYear:
                    case PlaylistItemType.RssChannel:
                        imageFileName = ConfigManager.Instance.GetBackgroundFileName(playlistItem.FileName2, region, filesPath, true);
                        break;
                }

                if (!string.IsNullOrEmpty(imageFileName))
                {
                    
                    string imagePath = ConfigManager.Instance.FindFilePathOrRepo(imageFileName,  region, filesPath);
                    // The image fills the canvas; animation runs only if the image opened and the
                    // layout enables ImageAnimations.
                    if (backImageAnimator.OpenImage(imagePath, AspectRatioType.FILL, textSurfaceLayoutData.AutoBackground, mainCanv, textSurfaceLayoutData.BackgroundOpacity, Stretch.UniformToFill))
                    {
                        if (textSurfaceLayoutData.ImageAnimations)
                        {
                            backImageAnimator.RunAnimation(textSurfaceLayoutData.ImageAnimationsV2);
                        }
                    }
                    // Borders are semi-transparent when a background image name exists and fully
                    // transparent when none does.
                    surfaceHelper.SetBordersSemiTransparent(textSurfaceLayoutData);
                }
                else
                {
                    surfaceHelper.SetBordersFullTransparent();
                }

                this.origTitle = playlistItem.Title;
                this.origSubTitle = playlistItem.SubTitle;
                this.origDesc = playlistItem.Description;
                this.origFooter = "";
                textForDay = "";

                switch (playlistItem.PlaylistItemType)
                {
                    case PlaylistItemType.TextForDayOfYear:
                        string filePath = ConfigManager.Instance.FindFilePathOrRepo(playlistItem.FileName,  region, filesPath);

                        // Any "<br>" in today's entry becomes a line break. The entry is added to
                        // origDesc so the timer's re-render keeps it.
                        textForDay = CsvReader.GetTextForToday(filePath).Replace("<br>",Environment.NewLine);
                        textDesc.Text = textDesc.Text + Environment.NewLine + textForDay;
                        origDesc += Environment.NewLine + textForDay;
                        break;


               

                    case PlaylistItemType.RssChannel:
                    case PlaylistItemType.EducationalChannels:
                        // Shows a translated "Downloading" title, with "." as description and
                        // footer, until the response replaces them.
                        this.origTitle = Translator.Instance.Translate("Downloading");



                        string rssDataFromFile = "";
                        if (playlistItem.PlaylistItemType == PlaylistItemType.RssChannel && !string.IsNullOrEmpty(playlistItem.FileName))
                        {
                            rssDataFromFile = ConfigManager.Instance.FindFilePathOrRepo(playlistItem.FileName, region, filesPath);
                        }

                        // For an RSS channel the local file path takes priority when found; otherwise
                        // (and always for educational channels) ExtraDataString is used as the source. The callback may arrive on another thread.
                        RssReader.Instance.GetRssDataAsync(string.IsNullOrEmpty(rssDataFromFile) ? playlistItem.ExtraDataString : rssDataFromFile, response => OnResponseNotSafeRssData(response, playlistItem));
                        origDesc = ".";
                        origFooter = ".";
                        break;
                }

                // Renders the texts at once instead of waiting up to a second for the first timer
                // tick, so DataIsSet sees the final strings.
                dispatcherTimer_Tick(null, null);
                surfaceHelper.DataIsSet(mainCanv.Width);

                surfaceHelper.SetTitleHeightPercent(textSurfaceLayoutData.TitleHeight);

                return true;
            }
            catch (Exception e)
            {
                LogWriter.Instance.ExceptionLog(Name, e);
            }

            return false;
        }

        void OnResponseNotSafeRssData(RssChannelData response, PlaylistItem requestedItem)
        {
            // Marshals the RSS response onto the UI thread, since it updates controls. A response
            // that arrives after another item was opened is dropped.
            this.Dispatcher.Invoke(() => {
                if (requestedItem == curPlaylistItem)
                    OnResponseRssData(response);
            });
        }

        /// <summary>
        /// Runs on the UI thread. On success the footer becomes the channel title and the next item
        /// is picked by display type: PlaylistItemTypeParam2 for educational channels, 0 otherwise.
        /// A failed fetch, a missing item or an exception sets hasError and leaves the placeholder
        /// texts.
        /// </summary>
        void OnResponseRssData(RssChannelData rssData)
        {
            try {
                if (rssData.Success)
                {
                    this.origFooter = rssData.title;

                    EduChannelDisplayType eduChannelDisplayType = (EduChannelDisplayType)(curPlaylistItem.PlaylistItemType == PlaylistItemType.EducationalChannels ? curPlaylistItem.PlaylistItemTypeParam2 : 0);

                    RssChannelItem rssChannelItem = rssData.GetNextItem(eduChannelDisplayType);

                    if (rssChannelItem != null)
                    {
                        this.origTitle = rssChannelItem.title;
                        this.origDesc = rssChannelItem.description;


                        // Re-renders at once with the new texts rather than waiting for the next
                        // tick.
                        dispatcherTimer_Tick(null, null);
                        surfaceHelper.DataIsSet(0);
                    }
                    else
                    {
                        hasError = true;
                    }
                }
                else
                {
                    hasError = true;
                }
            }
            catch (Exception e)
            {
                hasError = true;
            }
        }

        private void mainCanv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the canvas, background image and description box at the container's size after
            // a resize.
            canvas.Width = mainCanv.ActualWidth;
            surfaceHelper.SetGridWithMenuDistance(region, canvas, mainCanv.ActualHeight);

            image.Width = mainCanv.ActualWidth;
            image.Height = mainCanv.ActualHeight;

            textDesc.Width = mainCanv.ActualWidth;
        }

        public void Start()
        {
            LogWriter.Instance.Msg(region, this, "Start");
            isFinished = false;
            // The timer is created on the first Start and reused afterwards; Stop only pauses it.
            if (dispatcherTimer == null)
            {
                dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer.Interval = TimeSpan.FromMilliseconds(1000);
            }
            dispatcherTimer.Start();

        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Each field is re-rendered with the current hours shift. A box is assigned only when
            // the result differs, and a null result leaves the box unchanged.
            var newTitle = TextMarkupUtil.ReplaceText(origTitle, ConfigManager.Instance.GetGeneralConfigData().HoursShift);
            if (newTitle != null)
            {
                if (!newTitle.Equals(textTitle.Text))
                {
                    textTitle.Text = newTitle;
                }
            }

            var newSubTitle = TextMarkupUtil.ReplaceText(origSubTitle, ConfigManager.Instance.GetGeneralConfigData().HoursShift);
            if (newSubTitle != null)
            {
                if (!newSubTitle.Equals(textsubTitle.Text))
                {
                    textsubTitle.Text = newSubTitle;
                }
            }

            var newDesc = TextMarkupUtil.ReplaceText(origDesc, ConfigManager.Instance.GetGeneralConfigData().HoursShift);
            if (newDesc != null)
            {
                if (!newDesc.Equals(textDesc.Text))
                {
                    textDesc.Text = newDesc;
                }
            }

            var newFooter = TextMarkupUtil.ReplaceText(origFooter, ConfigManager.Instance.GetGeneralConfigData().HoursShift);
            if (newFooter != null)
            {
                if (!newFooter.Equals(textFooter.Text))
                {
                    textFooter.Text = newFooter;
                }
            }
           
        }

        public void Stop()
        {
            // Exceptions while stopping the timer or the animator are swallowed, so Stop never
            // throws.
            try
            {
                if (dispatcherTimer != null)
                {
                    dispatcherTimer.Stop();
                }
                backImageAnimator.Stop();
            }
            catch (Exception er) { }
        }


        /// <summary>
        /// False: the surface does not end by itself; isFinished is never set to true.
        /// </summary>
        public bool HasDuration
        {
            get { return false; }
        }


        /// <summary>
        /// Returns the day's entry when there is one; otherwise returns the description as
        /// currently displayed.
        /// </summary>
        public string GetSpeechText
        {
            get
            {
                if (!string.IsNullOrEmpty(textForDay))
                    return textForDay;

                return textDesc.Text;
            }
        }

        public bool HasError
        {
            get
            {
                return hasError;
            }
        }

        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            return isFinished;
        }

        public bool HasAudio
        {
            get { return false; }
        }



        /// <summary>
        /// True, unlike the PDF surface, which pages through content on its own timer.
        /// </summary>
        public bool IsStatic
        {
            get
            {
                return true;
            }
        }

        public bool AnimationSupported
        {
            get
            {
                return true;
            }
        }

    }
}
