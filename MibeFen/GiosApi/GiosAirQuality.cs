/*
 * Wraps four GET requests to the air-quality service at the configured address: all stations, a
 * station's sensors, a sensor's readings and a station's index. Each method appends a path, with
 * an id where one is needed, to the base address. It reads the body as text and deserializes it
 * with Json.NET. Each of the four returns null on a non-success status or on any exception, so
 * callers must treat null as failure.
 */
using MibeFen.Config;
using MibeFen.GiosApi.Model;
using MibeFen.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace MibeFen.GiosApi
{
    public class GiosAirQuality
    {
        public GiosAirQuality()
        {
        }

        /// <summary>
        /// Each call creates and disposes its own HttpClient. The full URL is the BaseAddress, and
        /// the empty relative path requested resolves to that same URL.
        /// </summary>
        public async Task<IEnumerable<Station>> GetStations()
        {
            try
            {
                string url = RegistrySettings.GiosAddress + "station/findAll";
                using HttpClient httpClient = new HttpClient()
                {
                    BaseAddress = new Uri(url)
                };
                using HttpResponseMessage res = httpClient.GetAsync("").Result;
                // A non-success status returns null without a log entry; only thrown exceptions
                // are logged.
                if (res.IsSuccessStatusCode)
                {
                    var json = await res.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<IEnumerable<Station>>(json);
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including JSON parse errors, are logged and then turned into a null
                // result.
                LogWriter.Instance.ExceptionLog("GiosAirQuality GetStations", ex);
            }
            return null;
        }

        public async Task<IEnumerable<Sensor>> GetSensors(int stationId)
        {
            try
            {
                // For example, station id 114 gives the path station/sensors/114 after the base
                // address.
                string url = RegistrySettings.GiosAddress + String.Format("station/sensors/{0}", stationId);
                using HttpClient httpClient = new HttpClient()
                {
                    BaseAddress = new Uri(url)
                };
                using HttpResponseMessage res = httpClient.GetAsync("").Result;
                if (res.IsSuccessStatusCode)
                {
                    var json = await res.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<IEnumerable<Sensor>>(json);
                }
            }
            catch (Exception ex)
            {
                LogWriter.Instance.ExceptionLog("GiosAirQuality GetSensors", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns one SensorData: the key string and the series of dated values for that sensor.
        /// </summary>
        public async Task<SensorData> GetData(int sensorId)
        {
            try
            {
                string url = RegistrySettings.GiosAddress + String.Format("data/getData/{0}", sensorId);
                using HttpClient httpClient = new HttpClient()
                {
                    BaseAddress = new Uri(url)
                };
                using HttpResponseMessage res = httpClient.GetAsync("").Result;
                if (res.IsSuccessStatusCode)
                {
                    var json = await res.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<SensorData>(json);
                }
            }
            catch (Exception ex)
            {
                LogWriter.Instance.ExceptionLog("GiosAirQuality GetData", ex);
            }
            return null;
        }

        /// <summary>
        /// AirQualityData stores the result on the station without a null check, so a failed
        /// request leaves stIndex null.
        /// </summary>
        public async Task<StIndex> GetIndex(int stationId)
        {
            try
            {
                string url = RegistrySettings.GiosAddress + String.Format("aqindex/getIndex/{0}", stationId);           
                using HttpClient httpClient = new HttpClient()
                {
                    BaseAddress = new Uri(url)
                };
                using HttpResponseMessage res = httpClient.GetAsync("").Result;
                if (res.IsSuccessStatusCode)
                {
                    var json = await res.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<StIndex>(json);
                }
            }
            catch (Exception ex)
            {
                LogWriter.Instance.ExceptionLog("GiosAirQuality GetIndex", ex);
            }
            return null;
        }
    }
}
