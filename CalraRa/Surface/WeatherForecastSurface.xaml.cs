/*
 * Shows one upcoming weather reading for a place: a title, a temperature and a description, over a
 * background image. Open picks the layout, sets placeholder text and starts an asynchronous
 * forecast request. OnResponseNotSafe receives the reply and moves it onto the UI thread, where
 * FillData writes the first future item and may swap the background for an icon-based image with a
 * zoom. The helper and animator built in the constructor are reused by every Open. Start only
 * clears a flag that IsFinished returns, and nothing here sets it to true.
 */
using MibeFen.Config;
using MibeFen.Logging;
using MibeFen.OpenWeatherMap;
using MibeFen.Utils;
using CalraRa.Animations;
using CalraRa.Surface.Helpers;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using System;
using System.Windows;
using System.Windows.Controls;
using WeatherNet.Model;

namespace CalraRa.Surface
{
    /// <summary>
    /// Logika interakcji dla klasy WeatherForecastSurface.xaml
    /// </summary>
    public partial class WeatherForecastSurface : UserControl, ISurface
    {
        /// <summary>
        /// Cleared by Start and returned by IsFinished; no code in this class sets it to true, so
        /// the surface never reports itself finished.
        /// </summary>
        private bool isFinished = false;
        /// <summary>
        /// Region index passed to logging, configuration lookups and layout sizing, so each region
        /// uses its own settings.
        /// </summary>
        private int region = 0;
        private SurfaceWithTextHelper surfaceHelper;
        private BackImageAnimator backImageAnimator;
        private PlaylistItem playlistItem;
        private TextSurfaceLayoutData layoutData;
        /// <summary>
        /// SupportedExtensions returns this empty array, since items are matched by type in
        /// IsSupported rather than by file extension.
        /// </summary>
        private static string[] supExtensions = new string[] { };
        private string filesPath = "";

        public WeatherForecastSurface(int region)
        {
            InitializeComponent();
            this.region = region;
            // The helper is built around the text canvas and given the title box and both title
            // rows; Prepare and SetGridWithMenuDistance later work on this setup.
            surfaceHelper = new SurfaceWithTextHelper(canvas);
            surfaceHelper.AddTitleTextBox(textTitle);
            surfaceHelper.AddTitleRow(titlerow1);
            surfaceHelper.AddTitleRow(titlerow2);
            surfaceHelper.AddDescTextBoxAllNotTitle();
            backImageAnimator = new BackImageAnimator(image);
        }



        /// <summary>
        /// Accepts only weather forecast items whose type parameter is SimpleCurent; the table
        /// surface takes the Default parameter.
        /// </summary>
        public bool IsSupported(PlaylistItem playlistItem)
        {
            PlaylistItemType type = playlistItem.PlaylistItemType;
            if (type == PlaylistItemType.WeatherForecast && (playlistItem.PlaylistItemTypeParam == (int)ParamWeather.SimpleCurent))
                return true;
            return false;
        }
        public string[] SupportedExtensions()
        {
            return supExtensions;
        }

        /// <summary>
        /// On each host resize the text canvas takes the host width, the helper lays it out from
        /// the region and host height, and the image is stretched over the whole host.
        /// </summary>
        private void mainCanv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            canvas.Width = mainCanv.ActualWidth;
            surfaceHelper.SetGridWithMenuDistance(region, canvas, mainCanv.ActualHeight);
            image.Width = mainCanv.ActualWidth;
            image.Height = mainCanv.ActualHeight;
        }

        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            LogWriter.Instance.Msg(region, this, "Open: " + playlistItem.Title);
            this.filesPath = filesPath;
            this.playlistItem = playlistItem;
            // Region defaults apply unless the item carries its own layout with
            // UseThisInsteadDefaults set.
            layoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);
            if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
                layoutData = playlistItem.textSurfaceLayoutData;
            surfaceHelper.Prepare(layoutData, TextAlignment.Left, mainCanv);
            textTemp.Text = "";
            textDesc.Text = "";
            try
            {
                // With no ExtraDataString, the file name becomes the location query and is
                // cleared, so it is not also looked up as a background file. This changes the
                // playlist item itself, so a later Open finds ExtraDataString already filled.
                if (string.IsNullOrEmpty(playlistItem.ExtraDataString))
                {
                    playlistItem.ExtraDataString = playlistItem.FileName;
                    playlistItem.FileName = "";
                }
                string bkgImageFileName = ConfigManager.Instance.GetBackgroundFileName(playlistItem.FileName, region, filesPath);
                if (!string.IsNullOrEmpty(bkgImageFileName))
                    surfaceHelper.SetImageAsBackground(bkgImageFileName, filesPath, region, layoutData, false, mainCanv);
                // Without a title, the piece of the query that StringUtils.GetPart returns for
                // index 0 with a comma separator is shown.
                textTitle.Text = !string.IsNullOrEmpty(playlistItem.Title) ? playlistItem.Title : StringUtils.GetPart(playlistItem.ExtraDataString, 0, ',');
                textTemp.Text = "-";
                textDesc.Text = Translator.Instance.Translate("Downloading");
                // The call returns at once and the data arrives later through OnResponseNotSafe,
                // so returning true only means the request was started.
                OpenWeatherApi.Instance.GetForecastAsync(playlistItem.ExtraDataString, OnResponseNotSafe);
                return true;
            }
            catch (Exception ex)
            {
                LogWriter.Instance.ExceptionLog(region, this, ex);
            }
            return false;
        }

        /// <summary>
        /// The forecast callback can run off the UI thread; Dispatcher.Invoke runs FillData on the
        /// control's thread and blocks the caller until it returns.
        /// </summary>
        private void OnResponseNotSafe(CityForecastData forecast)
        {
            this.Dispatcher.Invoke(() => { FillData(forecast); });
        }

        /// <summary>
        /// Takes the first item in Items order whose Date is after now, and every branch inside
        /// leaves the loop after it. If no item qualifies, the "-" and downloading texts stay.
        /// </summary>
        private void FillData(CityForecastData forecast)
        {
            if (forecast.Success)
            {
                foreach (FiveDaysForecastResult result in forecast.Items)
                {
                    if (result.Date > DateTime.Now)
                    {
                        this.textDesc.Text = result.Description;
                        this.textTemp.Text = string.Format("{0:N0}°C", result.Temp);
                        string fileName = ConfigManager.Instance.WeatherBackImageFromIcon(result.Icon, region);
                        // No background is mapped for this icon, so the current background is
                        // kept.
                        if (string.IsNullOrEmpty(fileName))
                            break;
                        string fileNamePath = ConfigManager.Instance.FindFilePathOrRepo(fileName, region, filesPath);
                        // The zoom runs only if the image opened and the layout enables
                        // ImageAnimations.
                        if (!backImageAnimator.OpenImage(fileNamePath, AspectRatioType.FILL, layoutData.AutoBackground, this.mainCanv, layoutData.BackgroundOpacity) || !layoutData.ImageAnimations)
                            break;
                        backImageAnimator.ZoomInToAlmostCenter();
                        break;
                    }
                }
            }
            else
            {
                // This failure text is fixed and does not go through Translator; the temperature
                // keeps its "-".
                this.textDesc.Text = "Dane pogodowe niedostępne...";
            }
            // Runs after both the success and the failure paths, once all text is written.
            surfaceHelper.DataIsSet();
        }

        public void Start()
        {
            LogWriter.Instance.Msg(region, this, "Start");
            this.isFinished = false;
        }

        public void Stop()
        {
            // Any exception from stopping the animator is swallowed, so Stop never throws to its
            // caller.
            try
            {
                backImageAnimator.Stop();
            }
            catch (Exception)
            {
            }
        }

        public void WasHidden()
        {
            backImageAnimator.WasHidden();
        }

        public bool HasDuration
        {
            get { return false; }
        }

        public string GetSpeechText
        {
            // Speech reads the description box, so before the reply it speaks the downloading
            // message.
            get
            {
                return textDesc.Text;
            }
        }

        public bool HasError
        {
            get { return false; }
        }

        /// <summary>
        /// Both timecodes are ignored; the result depends only on the flag.
        /// </summary>
        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            return isFinished;
        }

        public bool HasAudio
        {
            get { return false; }
        }

        public bool IsStatic { get { return false; } }

        public bool AnimationSupported
        {
            get { return true; }
        }

    }
}
