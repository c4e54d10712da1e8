/*
 * Shows air-quality readings for one playlist item in a horizontal layout, taken either from the
 * GIOŚ station service or from OpenWeather depending on the item type. Open resets the controls,
 * applies layout and background, shows a downloading note and starts an asynchronous request, then
 * returns at once. The reply comes back through a callback that moves onto the UI thread and fills
 * the controls only if that item is still the open one. Both fill paths pick a background and a
 * level description from the air index, pass each pollutant value to the shared AirSensorHelper,
 * then commit the footer and hide empty borders.
 */
using IxriTo.Enums;
using MibeFen.Logging;
using MibeFen.Utils;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using CalraRa.Surface.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using CalraRa.Utils;
using MibeFen.GiosApi;
using MibeFen.OpenWeatherMap;

namespace CalraRa.Surface
{
  /// <summary>
  /// Interaction logic for AirQualityHorizontakSurface.xaml
  /// </summary>
  public partial class AirQualityHorizontakSurface : UserControl, ISurface
  {
    /// <summary>
    /// Created once in the constructor and reused by every Open for layout, background images and
    /// hiding empty borders.
    /// </summary>
    private SurfaceWithTextHelper surfaceHelper = null;    
    private bool isFinished = false;

    private int region;
	/// <summary>
	/// Stays empty, so SupportedExtensions reports no extensions; whether an item fits is decided
	/// by IsSupported from the item type.
	/// </summary>
	private static string[] supExtensions = { };
	/// <summary>
	/// Built for the horizontal layout; it holds the seven parameter rows registered in the
	/// constructor and the values set during a fill.
	/// </summary>
	private AirSensorHelper sensorHelper = new AirSensorHelper(ParamAirQuality.HorizontalLayout);

    private TextSurfaceLayoutData layoutData;

    private PlaylistItem playlistItem;
    private string filesPath = "";

    public AirQualityHorizontakSurface(int region)
    {
      InitializeComponent();

      this.region = region;

      surfaceHelper = new SurfaceWithTextHelper(grid);
      surfaceHelper.AddTitleTextBox(textCity);
      surfaceHelper.AddDescTextBoxAllNotTitle();
      

	  // Each call registers one parameter slot as code, value and description text blocks plus its
	  // border and column; the slots are registered in display order.
	  sensorHelper.SetTextBlocks(textPMCode, textPM, textPMDesc, borderParam1, par1col);
      sensorHelper.SetTextBlocks(textSO2Code, textSO2, textSO2Desc, borderParam2, par2col);
      sensorHelper.SetTextBlocks(textNO2Code, textNO2, textNO2Desc, borderParam3, par3col);
      sensorHelper.SetTextBlocks(textCOCode, textCO, textCODesc, borderParam4, par4col);
      sensorHelper.SetTextBlocks(textC6H6Code, textC6H6, textC6H6Desc, borderParam5, par5col);
      sensorHelper.SetTextBlocks(textO3Code, textO3, textO3Desc, borderParam6, par6col);
      sensorHelper.SetTextBlocks(textP7Code, textParam7, textParam7Desc, borderParam7, par7col);

    }

    #region MediaControl interface

    public bool IsSupported(PlaylistItem playlistItem)
    {
		// Both air sources are accepted, but only when the type param selects the horizontal
		// layout.
		if ((playlistItem.PlaylistItemType == PlaylistItemType.AirQualityGios || playlistItem.PlaylistItemType == PlaylistItemType.AirQuality) && playlistItem.PlaylistItemTypeParam == (int)ParamAirQuality.HorizontalLayout)
        return true;
		

      return false;
    }

    public string[] SupportedExtensions()
    {
      return supExtensions;
    }

    public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
    {
      this.filesPath = filesPath;

      this.playlistItem = playlistItem;

      LogWriter.Instance.Msg(region, this, "Open: " + playlistItem.Title, false);

      // Region defaults apply unless the item carries its own layout data marked
      // UseThisInsteadDefaults.
      layoutData = MibeFen.Config.ConfigManager.Instance.GetTextSurfaceLayoutData(this.region);
      if (playlistItem.textSurfaceLayoutData != null)
      {
        if (playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
        {
          layoutData = playlistItem.textSurfaceLayoutData;
        }
      }

      surfaceHelper.Prepare(layoutData);

      // Borders are fully opaque by default and drop to 0.7 only when a background image was found
      // for the item.
      sensorHelper.borderOpacity = 1;
      string backgroundImage = MibeFen.Config.ConfigManager.Instance.GetBackgroundFileName(playlistItem.FileName, this.region, filesPath);
      if (!String.IsNullOrEmpty(backgroundImage))
      {
        surfaceHelper.SetImageAsBackground(backgroundImage, filesPath, region, layoutData);
        sensorHelper.borderOpacity = 0.7;
      }

      // The controls are reused across Open calls, so the previous item's values are cleared
      // before the new request is made.
      sensorHelper.Clear();

      textDesc.Text = "";
      textFooterTime.Text = "";

      try
      {
        textCity.Text = String.IsNullOrWhiteSpace(playlistItem.Title) ? Translator.Instance.Translate("AirQuality") : playlistItem.Title;
        textStreet.Text = Translator.Instance.Translate("Downloading");        
        surfaceHelper.HideEmptyBorders();

        // The station id is the text after the last dash, e.g. "abc-123" gives 123; with no dash,
        // LastIndexOf returns -1 and the whole string is parsed.
        if (playlistItem.PlaylistItemType == PlaylistItemType.AirQualityGios)
        {
          var stationId = int.Parse(playlistItem.ExtraDataString.Substring(playlistItem.ExtraDataString.LastIndexOf("-") + 1));

          // The callback captures this item so that a late reply for an earlier item can be
          // recognised and dropped.
          AirQualityData.Instance.GetStationDataAsync(stationId, response => OnResponseNotSafeGios(response, playlistItem));
        }
        else
        {
          OpenWeatherApi.Instance.GetAirPollutionAsync(playlistItem.ExtraDataString, response => OnResponseNotSafeOpenWeather(response, playlistItem));
        }

        // True means only that the request was issued; the readings arrive later through the
        // callback.
        return true;
      }
      catch (Exception)
      {
        // A station id that int.Parse rejects ends up here and Open reports failure.
        return false;
      }
    }

    /// <summary>
    /// The callback may arrive off the UI thread, so filling the controls is marshalled through the
    /// Dispatcher; a response for an item that is no longer the open one is dropped.
    /// </summary>
    private void OnResponseNotSafeOpenWeather(OWAirPollution response, PlaylistItem requestedItem)
    {
      this.Dispatcher.Invoke(() =>
      {
        if (requestedItem == playlistItem)
          FillStationDataOpenWeather(response);
      });
    }

    private void OnResponseNotSafeGios(LocalStation response, PlaylistItem requestedItem)
    {
      this.Dispatcher.Invoke(() =>
      {
        if (requestedItem == playlistItem)
          FillStationDataGios(response);
      });
    }

    private void FillStationDataOpenWeather(OWAirPollution owAirPollution)
    {
      // Only the first entry of the list is used; a failed, null or empty reply shows the
      // not-available message instead.
      if (owAirPollution != null && owAirPollution.Success && owAirPollution.Data != null && owAirPollution.Data.list != null
        && owAirPollution.Data.list.Count > 0)
      {
        textStreet.Text = String.IsNullOrEmpty(playlistItem.Description) ? Translator.Instance.Translate("AirQuality") : playlistItem.Description;

        // The OpenWeather index goes through AirIndexTrnsTo6scale before being used for the
        // background, level name and level colour; if no image is configured for that level, the
        // current background stays.
        var backImagePath = MibeFen.Config.ConfigManager.Instance.AirBackImageFromLevel(sensorHelper.AirIndexTrnsTo6scale(owAirPollution.Data.list[0].main.aqi), region);
        if (!String.IsNullOrEmpty(backImagePath))
        {
          surfaceHelper.SetImageAsBackground(backImagePath, filesPath, region, layoutData);
        }


        string levelName = CalraRa.Utils.LangUtils.GetAirQualityIndexName(sensorHelper.AirIndexTrnsTo6scale(owAirPollution.Data.list[0].main.aqi));
        sensorHelper.SetLevelDesc(sensorHelper.AirIndexTrnsTo6scale(owAirPollution.Data.list[0].main.aqi), levelName, textDesc, borderDesc);


        sensorHelper.SetParam4ColumnEmpty();   // Param7 has no value in case source is OpenWeather

        // dt counts seconds from the Unix epoch in UTC; it is converted to local time and shared
        // by all six components.
        DateTime measTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        measTime = measTime.AddSeconds(owAirPollution.Data.list[0].dt).ToLocalTime();       

        sensorHelper.SetParamValue("PM10", owAirPollution.Data.list[0].components.pm10, measTime);
        sensorHelper.SetParamValue("PM2.5", owAirPollution.Data.list[0].components.pm2_5, measTime);
        sensorHelper.SetParamValue("SO2", owAirPollution.Data.list[0].components.so2, measTime);
        sensorHelper.SetParamValue("NO2", owAirPollution.Data.list[0].components.no2, measTime);
        sensorHelper.SetParamValue("CO", owAirPollution.Data.list[0].components.co, measTime);
        sensorHelper.SetParamValue("O3", owAirPollution.Data.list[0].components.o3, measTime);
                  
        sensorHelper.CommitData(textFooterTime); 
      }
      else
      {
        textStreet.Text = Translator.Instance.Translate("AirQualityNotAvailable");
      }

      // Runs after either branch, so rows that stayed empty after the fill are hidden.
      surfaceHelper.HideEmptyBorders();
    }

    private void FillStationDataGios(LocalStation localStation)
    {
      // Needs the success flag and a station index; otherwise the not-available message is shown.
      if (localStation != null && localStation.stIndex != null && localStation.success)
      {
        // Without an item description, the street line is built as "city, street" from the station
        // record.
        textStreet.Text = String.IsNullOrWhiteSpace(playlistItem.Description) ? localStation.station.city.name + ", " + localStation.station.addressStreet : playlistItem.Description;        

        var backImagePath = MibeFen.Config.ConfigManager.Instance.AirBackImageFromLevel(localStation.stIndex.stIndexLevel.id, region);
        if (!String.IsNullOrEmpty(backImagePath))
        {
          surfaceHelper.SetImageAsBackground(backImagePath, filesPath, region, layoutData);
        }

        sensorHelper.SetLevelDesc(localStation.stIndex.stIndexLevel.id, localStation.stIndex.stIndexLevel.indexLevelName, textDesc, borderDesc);

        // With fewer than seven sensors there is nothing for the last slot, so its column is
        // cleared.
        if (localStation.sensors.Count < 7)
        {
          sensorHelper.SetParam4ColumnEmpty();
        }

        foreach (var sensor in localStation.sensors)
        {
          // A sensor without data values gets an empty list, so it sets nothing and its slot keeps
          // the state left by Clear.
          var datas = sensor.sensorData?.values == null ? new List<MibeFen.GiosApi.Model.SensorDataValue>() : sensor.sensorData.values;
          foreach (var aData in datas)
          {
            if (aData.value != null)
            {
              // If the date text does not match the expected format, the reading is stamped with
              // the current time.
              DateTime dt = DateTime.Now;
              try
              {
                dt = DateTime.ParseExact(aData.date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
              }
              catch (Exception)
              { }

              sensorHelper.SetParamValue(sensor.sensor.param.paramCode, (double)aData.value, dt);
              break;   // first not null value from newest to oldest
            }
          }
        }

        // The footer gets a source line in addition to the measurement time.
        sensorHelper.CommitData(textFooterTime, null, null, Translator.Instance.Translate("Source") + ": GIOŚ");        
      }
      else
      {
        textStreet.Text = Translator.Instance.Translate("AirQualityNotAvailable");
      }

      surfaceHelper.HideEmptyBorders();
    }


    public void Start()
    {
      LogWriter.Instance.Msg(region, this, "Start", false);
      // Start only resets the flag; the content is already filled by Open and its callback.
      isFinished = false;

    }

    public void Stop()
    {
      
    }

    public void WasHidden()
    {
    }

    public bool HasDuration
    {
      get
      {
        return false;
      }
    }

    public string GetSpeechText
    {
      get
      {
        return this.textDesc.Text;
      }
    }

    public bool HasError
    {
      get
      {
        return false;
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

    public bool IsStatic
    {
      get { return false; }
    }

    public bool AnimationSupported
    {
      get
      {
        return true;
      }
    }

    #endregion



  }
}
