/*
 * Shows current weather for a place as a table: wind, temperature, humidity and description from
 * the nearest future forecast item, plus temperatures at noon today, tomorrow and the day after.
 * Open picks the layout, clears every value field and starts an asynchronous request.
 * OnResponseNotSafe moves the reply onto the UI thread, where FillData picks items by date.
 * Today12, Tomorrow12 and AfterTomorrow12 build the exact times it matches against. The background
 * image and zoom follow the icon of the nearest item.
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
    /// Logika interakcji dla klasy WeatherForecastTableSurface.xaml
    /// </summary>
    public partial class WeatherForecastTableSurface : UserControl, ISurface
    {
        /// <summary>
        /// Cleared by Start and returned by IsFinished; it is never set to true here, so the
        /// surface never ends itself.
        /// </summary>
        private bool isFinished = false;
        private int region = 0;
        private SurfaceWithTextHelper surfaceHelper;
        private BackImageAnimator backImageAnimator;
        private PlaylistItem playlistItem;
        private TextSurfaceLayoutData layoutData;
        private static string[] supExtensions = new string[] { };
        private string filesPath = "";

        public WeatherForecastTableSurface(int region)
        {
            InitializeComponent();
            this.region = region;
            // Day labels are translated once, at construction, not on each Open; the keys are used
            // as they stand.
            textTodayDesc.Text = Translator.Instance.Translate("Today");
            textNextDesc.Text = Translator.Instance.Translate("Tommorow");
            textNextNextDesc.Text = Translator.Instance.Translate("AfterTommorow");
            // The helper works on the grid here, with the city box and both title rows as the
            // title part.
            surfaceHelper = new SurfaceWithTextHelper(grid);
            surfaceHelper.AddTitleTextBox(textCity);
            surfaceHelper.AddTitleRow(titlerow1);
            surfaceHelper.AddTitleRow(titlerow2);
            surfaceHelper.AddDescTextBoxAllNotTitle();
            backImageAnimator = new BackImageAnimator(image);
        }



        public bool IsSupported(PlaylistItem playlistItem)
        {
            PlaylistItemType type = playlistItem.PlaylistItemType;
            // Only the Default weather parameter is handled here; SimpleCurent items go to the
            // single-reading surface.
            if (type == PlaylistItemType.WeatherForecast && (playlistItem.PlaylistItemTypeParam == (int)ParamWeather.Default))
                return true;
            return false;
        }
        public string[] SupportedExtensions()
        {
            return supExtensions;
        }

        private void mainCanv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the grid at the host width, lets the helper set its layout from the host
            // height, and stretches the image over the host.
            grid.Width = mainCanv.ActualWidth;
            surfaceHelper.SetGridWithMenuDistance(region, grid, mainCanv.ActualHeight);
            image.Width = mainCanv.ActualWidth;
            image.Height = mainCanv.ActualHeight;
        }

        public static DateTime Today12(DateTime date)
        {
            // Drops the time of day and keeps only the date at 12:00:00, so any time on a day maps
            // to that day's noon.
            return new DateTime(date.Year, date.Month, date.Day, 12, 0, 0);
        }

        public static DateTime Tomorrow12(DateTime date)
        {
            // Noon is built first and AddDays then adds one day, so month and year ends roll over
            // correctly.
            return new DateTime(date.Year, date.Month, date.Day, 12, 0, 0).AddDays(1);
        }

        public static DateTime AfterTomorrow12(DateTime date)
        {
            // Same as Tomorrow12 but two days ahead, with the same rollover through AddDays.
            return new DateTime(date.Year, date.Month, date.Day, 12, 0, 0).AddDays(2);
        }

        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            LogWriter.Instance.Msg(region, this, "Open: " + playlistItem.Title);
            this.filesPath = filesPath;
            this.playlistItem = playlistItem;
            layoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);
            if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
                layoutData = playlistItem.textSurfaceLayoutData;
            surfaceHelper.Prepare(layoutData, TextAlignment.Left, mainCanv);
            // Every value field is cleared so values from the previous item never show while the
            // new request is pending.
            textWind.Text = "";
            textTemp.Text = "";
            textHum.Text = "";
            textDesc.Text = "";
            textTodayTemp.Text = "";
            textNextTemp.Text = "";
            textNextNextTemp.Text = "";
            try
            {
                // An empty ExtraDataString takes the file name as the location query and clears
                // it, changing the playlist item itself for later Opens.
                if (string.IsNullOrEmpty(playlistItem.ExtraDataString))
                {
                    playlistItem.ExtraDataString = playlistItem.FileName;
                    playlistItem.FileName = "";
                }
                string bkgImageFileName = ConfigManager.Instance.GetBackgroundFileName(playlistItem.FileName, region, filesPath);
                if (!string.IsNullOrEmpty(bkgImageFileName))
                    surfaceHelper.SetImageAsBackground(bkgImageFileName, filesPath, region, layoutData, false, mainCanv);
                // Without a title, the piece of the query that StringUtils.GetPart returns for
                // index 0 with a comma separator names the city.
                textCity.Text = !string.IsNullOrEmpty(playlistItem.Title) ? playlistItem.Title : StringUtils.GetPart(playlistItem.ExtraDataString, 0, ',');
                // The date line holds the downloading message until FillData replaces it.
                textTimeNow.Text = Translator.Instance.Translate("Downloading");
                // The request returns at once. The result arrives later through OnResponseNotSafe,
                // so true here means only that the request was started.
                OpenWeatherApi.Instance.GetForecastAsync(playlistItem.ExtraDataString, OnResponseNotSafe);
                return true;
            }
            catch (Exception ex)
            {
                LogWriter.Instance.ExceptionLog(region, this, ex);
            }
            return false;
        }

        private void OnResponseNotSafe(CityForecastData forecast)
        {
            this.Dispatcher.Invoke(() => { FillData(forecast); });
        }

        /// <summary>
        /// A single pass over Items fills four slots: today is the first item after now in list
        /// order. The noon slots take the last item that matches each exact time, since later
        /// matches overwrite earlier ones.
        /// </summary>
        private void FillData(CityForecastData forecast)
        {
            FiveDaysForecastResult today = null;
            FiveDaysForecastResult todayNoon = null;
            FiveDaysForecastResult tomorrow = null;
            FiveDaysForecastResult afterTomorrow = null;
            if (forecast.Success)
            {
                foreach (FiveDaysForecastResult result in forecast.Items)
                {
                    // The today == null test keeps only the first future item.
                    if (result.Date > DateTime.Now && today == null)
                        today = result;
                    // Exact DateTime equality, so only an item stamped at exactly 12:00:00 on the
                    // service's own clock matches.
                    if (result.Date == Today12(DateTime.Now))
                        todayNoon = result;
                    if (result.Date == Tomorrow12(DateTime.Now))
                        tomorrow = result;
                    if (result.Date == AfterTomorrow12(DateTime.Now))
                        afterTomorrow = result;

                }

                // When no item is stamped at today's noon, the nearest future item stands in for
                // today's column.
                if (todayNoon == null)
                    todayNoon = today;
                if (today != null)
                {
                    // A playlist description replaces the date; otherwise the date is written as
                    // day, full month name and weekday, in the UI culture of the current thread.
                    textTimeNow.Text = !string.IsNullOrEmpty(playlistItem.Description) ? playlistItem.Description : today.Date.ToString("dd MMMM, dddd", System.Threading.Thread.CurrentThread.CurrentUICulture);
                    // Wind speed is multiplied by 3.6, the factor from metres per second to km/h,
                    // and N0 rounds it; for example 4.2 gives 15.12, shown as "15 km/h".
                    textWind.Text = string.Format("{0:N0} km/h", today.WindSpeed * 3.6);
                    textTemp.Text = string.Format("{0:N0}°C", today.Temp);
                    textHum.Text = string.Format("{0:N0} %", today.Humidity);
                    textDesc.Text = today.Description;
                    string fileName = ConfigManager.Instance.WeatherBackImageFromIcon(today.Icon, region);
                    // With no background mapped for the icon, the background from Open stays.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        string fileNamePath = ConfigManager.Instance.FindFilePathOrRepo(fileName, region, filesPath);
                        // OpenImage runs first; the zoom starts only if it succeeded and
                        // ImageAnimations is on.
                        if (backImageAnimator.OpenImage(fileNamePath, AspectRatioType.FILL, layoutData.AutoBackground, this.mainCanv, layoutData.BackgroundOpacity) && layoutData.ImageAnimations)
                            backImageAnimator.ZoomInToAlmostCenter();
                    }
                }

                // Columns with no matching item keep the empty text set in Open.
                if (todayNoon != null)
                {
                    textTodayTemp.Text = string.Format("{0:N0}°C", todayNoon.Temp);
                }
                if (tomorrow != null)
                {
                    textNextTemp.Text = string.Format("{0:N0}°C", tomorrow.Temp);
                }
                if (afterTomorrow != null)
                {
                    textNextNextTemp.Text = string.Format("{0:N0}°C", afterTomorrow.Temp);
                }
            }
            else
            {
                // On failure only the date line shows the message; every value field stays empty.
                textTimeNow.Text = Translator.Instance.Translate("DataNotAvaliable");
            }
            // Runs after both paths, once the text is final.
            surfaceHelper.DataIsSet();
        }

        public void Start()
        {
            LogWriter.Instance.Msg(region, this, "Start");
            this.isFinished = false;
        }
        public void Stop()
        {
            // Any exception from the animator is swallowed, so Stop never throws.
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
            get
            {
                // Speech reads the description box, which is empty until a successful reply.
                return textDesc.Text;
            }
        }

        public bool HasError
        {
            get { return false; }
        }

        public bool IsStatic { get { return false; } }

        /// <summary>
        /// Both timecodes are ignored; only the flag decides.
        /// </summary>
        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            return isFinished;
        }

        private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }


        public bool HasAudio
        {
            get { return false; }
        }

        public bool AnimationSupported
        {
            get { return true; }
        }

    }
}
