/*
 * Shows an air-quality table for one playlist item in a display region. Open applies the layout
 * and optional background, clears the sensor cells and shows a downloading message. It then starts
 * an async fetch from either GIOŚ station data or the OpenWeather air-pollution service. Each
 * callback moves to the UI thread and ignores responses for an item that is no longer open.
 * Otherwise it fills in the index level, a level-based background image, the per-parameter values
 * and the footer. The remaining members answer the ISurface queries with fixed values or the
 * isFinished flag that Start resets.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MibeFen.Config;
using MibeFen.Logging;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using CalraRa.Surface.Helpers;
using CalraRa.Utils;
using MibeFen.OpenWeatherMap;
using CalraRa.Animations;
using MibeFen.GiosApi;

namespace CalraRa.Surface
{
	/// <summary>
	/// Interaction logic for AirQualitySurface.xaml
	/// </summary>
	public partial class AirQualitySurface : UserControl, ISurface
	{
		/// <summary>
		/// Built with the TableLayout variant, the same parameter value IsSupported requires of a
		/// playlist item.
		/// </summary>
		private AirSensorHelper sensorHelper = new AirSensorHelper(ParamAirQuality.TableLayout);
		private SurfaceWithTextHelper surfaceHelper;
		private BackImageAnimator backImageAnimator;
		private bool isFinished = false;
		private int region = 0;
		private string filesPath = "";
		private TextSurfaceLayoutData layoutData;
		private PlaylistItem playlistItem;

		/// <summary>
		/// Empty array, so SupportedExtensions returns no extensions, and every call gets the same
		/// instance.
		/// </summary>
		private static String[] supExtensions = { };

		public AirQualitySurface(int region)
		{
			InitializeComponent();

			this.region = region;

			surfaceHelper = new SurfaceWithTextHelper(grid);

			surfaceHelper.AddTitleTextBox(textCity);
			surfaceHelper.AddDescTextBoxAllNotTitle();

			// Seven parameter slots are registered in this order: the first four share the par1
			// row elements, the last three the par2 rows, and the fourth also gets par7col.
			sensorHelper.SetTextBlocks(textPMCode, textPM, textPMDesc, borderParam1, par1row1, par1row2, par1row3);
			sensorHelper.SetTextBlocks(textSO2Code, textSO2, textSO2Desc, borderParam2, par1row1, par1row2, par1row3);
			sensorHelper.SetTextBlocks(textNO2Code, textNO2, textNO2Desc, borderParam3, par1row1, par1row2, par1row3);
			sensorHelper.SetTextBlocks(textCOCode, textCO, textCODesc, borderParam4, par1row1, par1row2, par1row3, par7col);
			sensorHelper.SetTextBlocks(textC6H6Code, textC6H6, textC6H6Desc, borderParam5, par2row1, par2row2, par2row3);
			sensorHelper.SetTextBlocks(textO3Code, textO3, textO3Desc, borderParam6, par2row1, par2row2, par2row3);
			sensorHelper.SetTextBlocks(par7code, par7val, par7desc, borderParam7, par2row1, par2row2, par2row3);

			backImageAnimator = new BackImageAnimator(image);
		}

		public bool IsSupported(PlaylistItem playlistItem)
		{
			// Both data sources are accepted, but only with the TableLayout parameter.
			if ((playlistItem.PlaylistItemType == PlaylistItemType.AirQualityGios || 
				playlistItem.PlaylistItemType == PlaylistItemType.AirQuality) &&
				playlistItem.PlaylistItemTypeParam == (int)ParamAirQuality.TableLayout)
			{
				return true;
			}

			return false;
		}

		public string[] SupportedExtensions()
		{
			return supExtensions;
		}

		private void mainCanv_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			grid.Width = mainCanv.ActualWidth;
			// Grid width follows the canvas, while its height and position are left to the helper
			// using the region and canvas height.
			surfaceHelper.SetGridWithMenuDistance(region, grid, mainCanv.ActualHeight);

			image.Width = mainCanv.ActualWidth;
			image.Height = mainCanv.ActualHeight;
		}

		public bool Open(PlaylistItem playlistItem, String filesPath, int defaultStaticDisplayTimeSec)
		{
			this.filesPath = filesPath;
			this.playlistItem = playlistItem;

			LogWriter.Instance.Msg(region, this, "Open: " + playlistItem.Title);
			// The region default layout is replaced by the item's own layout only when that layout
			// exists and UseThisInsteadDefaults is set.
			layoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);
			if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
			{
				layoutData = playlistItem.textSurfaceLayoutData;
			}

			surfaceHelper.Prepare(layoutData, TextAlignment.Left, mainCanv);

			// Borders are fully opaque without a background photo and drop to 0.7 when one is
			// found, letting the image show through.
			sensorHelper.borderOpacity = 1;
			String photoName = ConfigManager.Instance.GetBackgroundFileName(playlistItem.FileName, region, filesPath, true);
			if (!String.IsNullOrEmpty(photoName))
			{
				surfaceHelper.SetImageAsBackground(photoName, filesPath, region, layoutData, false, mainCanv);
				sensorHelper.borderOpacity = 0.7;
			}

			// Cleared before the fetch so values from the previously shown item do not remain
			// while the new request is pending.
			sensorHelper.Clear();

			textDesc.Text = "";
			textFooterTime.Text = "";
			textFooterSource.Text = "";
			try
			{
				textCity.Text = (String.IsNullOrWhiteSpace(playlistItem.Title) ? Translator.Instance.Translate("AirQuality") : playlistItem.Title);
				textStreet.Text = Translator.Instance.Translate("Downloading");

				surfaceHelper.HideEmptyBorders();

				if (playlistItem.PlaylistItemType == PlaylistItemType.AirQualityGios)
				{
					// The station id is the text after the last '-', so "abc-123" gives 123; with
					// no '-' LastIndexOf returns -1 and the whole string is parsed. A non-numeric
					// id throws and Open returns false.
					int idStation = int.Parse(playlistItem.ExtraDataString.Substring(playlistItem.ExtraDataString.LastIndexOf("-") + 1));
					// The lambda captures the requested item, which the callback later compares
					// with the current playlistItem field to discard stale responses.
					AirQualityData.Instance.GetStationDataAsync(idStation, response => OnResponseNotSafeGios(response, playlistItem));
				}
				else
				{
					OpenWeatherApi.Instance.GetAirPollutionAsync(playlistItem.ExtraDataString, response => OnResponseNotSafeOpenWeather(response, playlistItem));
				}

				// True only means the request was started; the table is filled later by the
				// callback.
				return true;
			}
			catch (Exception) { }

			// Reached when any step in the try block throws, such as a bad station id.
			return false;
		}


		/// <summary>
		/// Invoked from the async fetch, possibly off the UI thread, so every control update is
		/// marshalled through the Dispatcher before touching textStreet, borders or the image. A
		/// response for an item that is no longer the open one is dropped.
		/// </summary>
		private void OnResponseNotSafeOpenWeather(OWAirPollution response, PlaylistItem requestedItem)
		{
			this.Dispatcher.Invoke(() =>
			{
				if (requestedItem == playlistItem)
					FillStationDataOpenWeather(response);
			});
		}

		/// <summary>
		/// GIOŚ counterpart of the OpenWeather callback, with the same stale-response check done on
		/// the UI thread.
		/// </summary>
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
			// Only the first entry of the returned list is used for the index, time and component
			// values.
			if (owAirPollution != null && owAirPollution.Success && 
				owAirPollution.Data != null && owAirPollution.Data.list != null
				&& owAirPollution.Data.list.Count > 0)
			{
				textStreet.Text = (String.IsNullOrEmpty(playlistItem.Description) ? Translator.Instance.Translate("AirQuality") : playlistItem.Description);

				#region background image from level
				// The service's aqi is converted with AirIndexTrnsTo6scale before use here, for
				// the level name and for the description, so all three use the same scale.
				String photoName = ConfigManager.Instance.AirBackImageFromLevel(sensorHelper.AirIndexTrnsTo6scale(owAirPollution.Data.list[0].main.aqi), region);
				if (!String.IsNullOrEmpty(photoName))
				{
					String photoPath = ConfigManager.Instance.FindFilePathOrRepo(photoName, region, filesPath);
					if (backImageAnimator.OpenImage(photoPath, AspectRatioType.FILL, layoutData.AutoBackground, mainCanv,
						layoutData.BackgroundOpacity, Stretch.UniformToFill))
					{
						// Zoom runs only when the image opened successfully and the layout enables
						// animations.
						if (layoutData.ImageAnimations) backImageAnimator.ZoomIn();
					}
				}
				#endregion

				String levelName = LangUtils.GetAirQualityIndexName(sensorHelper.AirIndexTrnsTo6scale(owAirPollution.Data.list[0].main.aqi));
				sensorHelper.SetLevelDesc(sensorHelper.AirIndexTrnsTo6scale(owAirPollution.Data.list[0].main.aqi),
					levelName, textDesc, borderDesc);

				// Called unconditionally here, whereas the GIOŚ path calls it only when the
				// station reports fewer than seven sensors.
				sensorHelper.SetParam4ColumnEmpty();

				DateTime measTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				// dt is read as seconds since the Unix epoch in UTC and converted to local time
				// for the footer.
				measTime = measTime.AddSeconds(owAirPollution.Data.list[0].dt).ToLocalTime();

				sensorHelper.SetParamValue("PM10", owAirPollution.Data.list[0].components.pm10, measTime);
				sensorHelper.SetParamValue("PM2.5", owAirPollution.Data.list[0].components.pm2_5, measTime);
				sensorHelper.SetParamValue("SO2", owAirPollution.Data.list[0].components.so2, measTime);
				sensorHelper.SetParamValue("NO2", owAirPollution.Data.list[0].components.no2, measTime);
				sensorHelper.SetParamValue("CO", owAirPollution.Data.list[0].components.co, measTime);
				sensorHelper.SetParamValue("O3", owAirPollution.Data.list[0].components.o3, measTime);

				// Writes the collected values and the footer text; the second target is passed as
				// null.
				sensorHelper.CommitData(textFooterTime, null, textFooterSource);
			}
			else
			{
				textStreet.Text = Translator.Instance.Translate("AirQualityNotAvailable");
			}

			// Runs after both the success and not-available branches so borders left empty are
			// hidden either way.
			surfaceHelper.HideEmptyBorders();
		}

		private void FillStationDataGios(LocalStation localStation)
		{
			if (localStation != null && localStation.success)
			{
				// Without an item description the street line becomes "city, street" from the
				// station record.
				textStreet.Text = (String.IsNullOrWhiteSpace(playlistItem.Description) ? localStation.station.city.name + ", " + localStation.station.addressStreet : playlistItem.Description);

				#region background image from level
				// The GIOŚ index level id is passed directly, without the six-level conversion
				// used for OpenWeather.
				String photoName = ConfigManager.Instance.AirBackImageFromLevel(localStation.stIndex.stIndexLevel.id, region);
				if (!String.IsNullOrEmpty(photoName))
				{
					String photoPath = ConfigManager.Instance.FindFilePathOrRepo(photoName, region, filesPath);
					if (backImageAnimator.OpenImage(photoPath, AspectRatioType.FILL, layoutData.AutoBackground, mainCanv, 
						layoutData.BackgroundOpacity, Stretch.UniformToFill))
					{
						if (layoutData.ImageAnimations) backImageAnimator.ZoomIn();
					}
				}
				#endregion

				sensorHelper.SetLevelDesc(localStation.stIndex.stIndexLevel.id,
					localStation.stIndex.stIndexLevel.indexLevelName, textDesc, borderDesc);


				if (localStation.sensors.Count < 7)
				{
					sensorHelper.SetParam4ColumnEmpty();
				}

				// For each sensor only the first value that has a number is used; the break stops
				// at it, and entries without a value are skipped.
				foreach (LocalSensor sen in localStation.sensors)
				{
					foreach (MibeFen.GiosApi.Model.SensorDataValue val in sen.sensorData.values)
					{
						if (val.value.HasValue)
						{
							DateTime dateObtained = DateTime.Now;
							try
							{
								// If the date text does not match this exact format, dateObtained
								// keeps the current local time.
								dateObtained = DateTime.ParseExact(val.date, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
							}
							catch (Exception) { }

							sensorHelper.SetParamValue(sen.sensor.param.paramCode, val.value.Value, dateObtained);
							break;
						}
					}
				}
				// Unlike the OpenWeather path, an explicit source label is passed for the footer.
				sensorHelper.CommitData(textFooterTime, null, textFooterSource, Translator.Instance.Translate("Source") + ": GIOŚ");
			}
			else
			{
				textStreet.Text = Translator.Instance.Translate("AirQualityNotAvailable");
			}

			surfaceHelper.HideEmptyBorders();
		}

		public void Start()
		{
			LogWriter.Instance.Msg(region, this, "Start");
			// Resets the flag that IsFinished reports.
			isFinished = false;
		}

		public void Stop()
		{
			try
			{
				// Exceptions from stopping the animator are swallowed so Stop never throws from
				// here.
				backImageAnimator.Stop();
			}
			catch (Exception) { };
		}

		public void WasHidden()
		{
			backImageAnimator.WasHidden();
		}

		public bool HasDuration
		{
			get { return false; }
		}
		public String GetSpeechText
		{
			// Speech reads the index level description shown in textDesc.
			get { return textDesc.Text; }
		}
		public bool HasError
		{
			get { return false; }
		}
		public bool IsFinished(UInt64 lastPlayTC, UInt64 currentTC)
		{
			// The timecodes are ignored; the result depends only on the isFinished flag.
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
			get { return true; }
		}

	}
}
