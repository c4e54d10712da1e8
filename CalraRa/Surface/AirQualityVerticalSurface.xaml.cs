/*
 * Shows air-quality readings for one playlist item in a vertical layout, fetched either from a
 * GIOŚ station or from the OpenWeather air-pollution service depending on the item type. Open
 * picks the layout, clears the previous readings, shows placeholder texts and starts the fetch,
 * then returns without waiting. The response callback moves to the UI thread, drops responses for
 * items no longer open, and fills the level description and parameter rows through the sensor
 * helper. The helper then writes the footer, and empty borders are hidden again.
 */
using MibeFen.Config;
using System;
using System.Linq;
using MibeFen.Logging;
using System.Windows;
using System.Windows.Controls;
using CalraRa.Utils;
using MibeFen.GiosApi;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using CalraRa.Surface.Helpers;
using System.Globalization;
using MibeFen.OpenWeatherMap;

namespace CalraRa.Surface
{
    /// <summary>
    /// Interaction logic for AirQualityVerticalSurface.xaml
    /// </summary>
    public partial class AirQualityVerticalSurface : UserControl, ISurface
    {
        /// <summary>
        /// Wraps the grid; the constructor registers the city text as title and every other text as
        /// description, so Prepare and HideEmptyBorders act on them.
        /// </summary>
        private SurfaceWithTextHelper surfaceHelper;
        bool isFinished = false;
        int region;
        /// <summary>
        /// Built for the vertical layout; the constructor hands it seven parameter slots, each a
        /// code, value and description text, a border and three row elements.
        /// </summary>
        readonly AirSensorHelper sensorHelper = new AirSensorHelper(ParamAirQuality.VerticalLayout);
        private TextSurfaceLayoutData layoutData;

        public AirQualityVerticalSurface(int region)
        {
            InitializeComponent();
            this.region = region;
            surfaceHelper = new SurfaceWithTextHelper(grid);
            surfaceHelper.AddTitleTextBox(textCity);
            surfaceHelper.AddDescTextBoxAllNotTitle();
            sensorHelper.SetTextBlocks(textPMCode, textPM, textPMDesc, borderParam1, par1row1, par1row2, par1row3);
            sensorHelper.SetTextBlocks(textSO2Code, textSO2, textSO2Desc, borderParam2, par2row1, par2row2, par2row3);
            sensorHelper.SetTextBlocks(textNO2Code, textNO2, textNO2Desc, borderParam3, par3row1, par3row2, par3row3);
            sensorHelper.SetTextBlocks(textCOCode, textCO, textCODesc, borderParam4, par4row1, par4row2, par4row3);
            sensorHelper.SetTextBlocks(textC6H6Code, textC6H6, textC6H6Desc, borderParam5, par5row1, par5row2, par5row3);
            sensorHelper.SetTextBlocks(textO3Code, textO3, textO3Desc, borderParam6, par6row1, par6row2, par6row3);
            sensorHelper.SetTextBlocks(textP7Code, textParam7, textParam7Desc, borderParam7, par7row1, par7row2, par7row3);
        }

        /// <summary>
        /// Empty because this surface plays no media files.
        /// </summary>
        static readonly string[] supExtensions = new string[] { };


        /// <summary>
        /// Accepts both air-quality item types, but only when the type parameter selects the
        /// vertical layout; an item with another layout parameter is left for a different surface.
        /// </summary>
        public bool IsSupported(PlaylistItem playlistItem)
        {
            return (playlistItem.PlaylistItemType == PlaylistItemType.AirQualityGios || playlistItem.PlaylistItemType == PlaylistItemType.AirQuality) && playlistItem.PlaylistItemTypeParam == (int)ParamAirQuality.VerticalLayout;
        }

        public string[] SupportedExtensions()
        {
            return supExtensions;
        }

        string filesPath = "";
        /// <summary>
        /// Set by Open; the response callbacks compare against it to tell whether their item is
        /// still the open one.
        /// </summary>
        PlaylistItem playlistItem;

        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            this.filesPath = filesPath;
            this.playlistItem = playlistItem;
            LogWriter.Instance.Msg(region, this, "Open: " + playlistItem.Title);
            // The region's default layout is used unless the item carries its own layout flagged
            // to replace the defaults.
            layoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);
            if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
                layoutData = playlistItem.textSurfaceLayoutData;

            surfaceHelper.Prepare(layoutData, TextAlignment.Left);
            // Parameter borders are fully opaque on a plain background and become 0.7 when a
            // background image is found, so the image shows through.
            sensorHelper.borderOpacity = 1;
            string backPath = ConfigManager.Instance.GetBackgroundFileName(playlistItem.FileName, region, filesPath);
            if (!string.IsNullOrEmpty(backPath))
            {
                surfaceHelper.SetImageAsBackground(backPath, filesPath, region, layoutData);
                sensorHelper.borderOpacity = 0.7;
            }
            // Clearing before the fetch keeps the previous item's readings from showing while the
            // new data downloads.
            sensorHelper.Clear();
            textDesc.Text = "";
            textFooterTime.Text = "";
            try
            {
                textCity.Text = string.IsNullOrWhiteSpace(playlistItem.Title) ? Translator.Instance.Translate("AirQuality") : playlistItem.Title;
                textStreet.Text = Translator.Instance.Translate("Downloading");
                surfaceHelper.HideEmptyBorders();
                if (playlistItem.PlaylistItemType == PlaylistItemType.AirQualityGios)
                {
                    // The station id is the text after the last '-', so "abc-123" gives 123; with
                    // no '-' LastIndexOf returns -1 and the whole string is parsed. A non-numeric
                    // or null value throws, is caught below, and Open returns false.
                    int stationId = int.Parse(playlistItem.ExtraDataString.Substring(playlistItem.ExtraDataString.LastIndexOf("-") + 1));
                    // The task is discarded; the data arrives only through the callback, so Open
                    // returns true before any reading is shown.
                    _ = AirQualityData.Instance.GetStationDataAsync(stationId, response => OnResponseNotSafeGios(response, playlistItem));
                }
                else
                {
                    _ = OpenWeatherApi.Instance.GetAirPollutionAsync(playlistItem.ExtraDataString, response => OnResponseNotSafeOpenWeather(response, playlistItem));
                }
                return true;
            }
            catch (Exception) { }
            return false;
        }

        private void OnResponseNotSafeOpenWeather(OWAirPollution response, PlaylistItem requestedItem)
        {
            // The callback may run off the UI thread, so all control updates are marshalled
            // through the Dispatcher; touching the text blocks directly would throw a cross-thread
            // exception. A response for an item that is no longer the open one is dropped.
            Dispatcher.Invoke(() => { if (requestedItem == playlistItem) FillStationDataOpenWeather(response); });
        }

        /// <summary>
        /// Same pattern as the OpenWeather callback: marshalled to the UI thread and dropped if
        /// another item has been opened since.
        /// </summary>
        private void OnResponseNotSafeGios(LocalStation response, PlaylistItem requestedItem)
        {
            Dispatcher.Invoke(() => { if (requestedItem == playlistItem) FillStationDataGios(response); });
        }

        private void FillStationDataOpenWeather(OWAirPollution owAirPollution)
        {
            // Only the first list entry is used, and only when the response succeeded and that
            // entry exists.
            if (owAirPollution != null && owAirPollution.Success && owAirPollution.Data != null && owAirPollution.Data.list != null && owAirPollution.Data.list.Count > 0)
            {
                textStreet.Text = string.IsNullOrEmpty(playlistItem.Description) ? Translator.Instance.Translate("AirQuality") : playlistItem.Description;
                // The API's index is converted to the six-step scale before use, so the
                // background, the level name and the level description all share one scale.
                string backPath = ConfigManager.Instance.AirBackImageFromLevel(sensorHelper.AirIndexTrnsTo6scale(owAirPollution.Data.list[0].main.aqi), region);
                if (!string.IsNullOrEmpty(backPath))
                {
                    // The level background is applied with the layout chosen in Open, the item's
                    // own when it replaces the region default.
                    surfaceHelper.SetImageAsBackground(backPath, filesPath, region, layoutData);
                }
                string levelDesc = LangUtils.GetAirQualityIndexName(sensorHelper.AirIndexTrnsTo6scale(owAirPollution.Data.list[0].main.aqi));
                sensorHelper.SetLevelDesc(sensorHelper.AirIndexTrnsTo6scale(owAirPollution.Data.list[0].main.aqi), levelDesc, textDesc, borderDesc);
                sensorHelper.SetParam4ColumnEmpty();
                // The entry time is Unix seconds; for example dt = 86400 gives midnight UTC one
                // day after the epoch, then converted to local time for display.
                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
                dt = dt.AddSeconds(owAirPollution.Data.list[0].dt).ToLocalTime();
                // Six parameters are written by code; the seventh slot gets no value from this
                // source.
                sensorHelper.SetParamValue("PM10", owAirPollution.Data.list[0].components.pm10, dt);
                sensorHelper.SetParamValue("PM2.5", owAirPollution.Data.list[0].components.pm2_5, dt);
                sensorHelper.SetParamValue("SO2", owAirPollution.Data.list[0].components.so2, dt);
                sensorHelper.SetParamValue("NO2", owAirPollution.Data.list[0].components.no2, dt);
                sensorHelper.SetParamValue("CO", owAirPollution.Data.list[0].components.co, dt);
                sensorHelper.SetParamValue("O3", owAirPollution.Data.list[0].components.o3, dt);
                sensorHelper.CommitData(textFooterTime);
            }
            else
            {
                // On any failed or empty response the street line reports no data, and the rows
                // cleared in Open stay empty.
                textStreet.Text = Translator.Instance.Translate("AirQualityNotAvailable");
            }
            // Run again because the texts have just changed since Open hid the empty borders.
            surfaceHelper.HideEmptyBorders();
        }

        private void FillStationDataGios(LocalStation localStation)
        {
            if (localStation != null && localStation.success)
            {
                // Without an item description, the street line is built from the station's city
                // and street, e.g. "City, Street".
                textStreet.Text = string.IsNullOrWhiteSpace(playlistItem.Description) ? localStation.station.city.name + ", " + localStation.station.addressStreet : playlistItem.Description;
                string backPath = ConfigManager.Instance.AirBackImageFromLevel(localStation.stIndex.stIndexLevel.id, region);
                if (!string.IsNullOrEmpty(backPath))
                {
                    surfaceHelper.SetImageAsBackground(backPath, filesPath, region, layoutData);
                }
                sensorHelper.SetLevelDesc(localStation.stIndex.stIndexLevel.id, localStation.stIndex.stIndexLevel.indexLevelName, textDesc, borderDesc);
                // With fewer than seven sensors the fourth-column call is made, as for the
                // six-parameter OpenWeather data.
                if (localStation.sensors.Count < 7)
                    sensorHelper.SetParam4ColumnEmpty();
                foreach (LocalSensor localSensor in localStation.sensors)
                {
                    // Only the first measurement in list order that has a value is shown for each
                    // sensor; the break skips the rest.
                    foreach (MibeFen.GiosApi.Model.SensorDataValue measurement in localSensor.sensorData.values)
                    {
                        if (measurement.value.HasValue)
                        {
                            // If the date is not in the exact "yyyy-MM-dd HH:mm:ss" form, parsing
                            // throws and the current time is kept instead.
                            DateTime dt = DateTime.Now;
                            try
                            {
                                dt = DateTime.ParseExact(measurement.date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                            }
                            catch (Exception) { }
                            sensorHelper.SetParamValue(localSensor.sensor.param.paramCode, measurement.value.Value, dt);
                            break;
                        }
                    }
                }
                // Unlike the OpenWeather path, a source label is passed along for the footer.
                sensorHelper.CommitData(textFooterTime, null, null, Translator.Instance.Translate("Source") + ": GIOŚ");
            }
            else
            {
                textStreet.Text = Translator.Instance.Translate("AirQualityNotAvailable");
            }
            surfaceHelper.HideEmptyBorders();
        }



        /// <summary>
        /// Start only resets the finished flag that IsFinished reports; the data itself was
        /// requested in Open.
        /// </summary>
        public void Start()
        {
            LogWriter.Instance.Msg(region, this, "Start");
            isFinished = false;
        }

        public void Stop()
        {

        }

        public void WasHidden()
        {
        }

        public bool HasDuration { get { return false; } }

        public bool HasError { get { return false; } }

        /// <summary>
        /// Speech reads the level description, which is empty until a successful response fills it.
        /// </summary>
        public string GetSpeechText { get { return textDesc.Text; } }

        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            return isFinished;
        }

        public bool HasAudio { get { return false; } }

        public bool IsStatic { get { return false; } }
        public bool AnimationSupported { get { return true; } }
    }
}
