using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MibeFen.Config;
using Newtonsoft.Json.Linq;
using WeatherNet.Model;

namespace MibeFen.OpenWeatherMap
{
    /// <summary>
    /// Client of the OpenWeatherMap web API (address and key: RegistrySettings.OpenWeatherMapAddress
    /// and OpenWeatherMapApiKey). Each call answers through its callback on a worker thread; a
    /// failed call answers with Success false. Forecast slots keep the service's own clock (UTC,
    /// as its dt_txt writes them), so the noon slots stay at 12:00.
    /// </summary>
    public class OpenWeatherApi
    {
        public static OpenWeatherApi Instance { get; } = new OpenWeatherApi();

        private static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// The 5-day forecast for a place, e.g. "Warsaw,PL".
        /// </summary>
        public Task GetForecastAsync(string query, Action<CityForecastData> callback)
        {
            return Task.Run(async () =>
            {
                var result = new CityForecastData();
                try
                {
                    JObject json = await Get("forecast?q=" + Uri.EscapeDataString(query ?? "") + "&units=metric");
                    result.Items = json["list"].Select(i => new FiveDaysForecastResult
                    {
                        Date = DateTimeOffset.FromUnixTimeSeconds((long)i["dt"]).UtcDateTime,
                        Temp = (double?)i.SelectToken("main.temp") ?? 0,
                        Humidity = (double?)i.SelectToken("main.humidity") ?? 0,
                        WindSpeed = (double?)i.SelectToken("wind.speed") ?? 0,
                        Description = (string)i.SelectToken("weather[0].description"),
                        Icon = (string)i.SelectToken("weather[0].icon"),
                    }).ToList();
                    result.Success = true;
                }
                catch (Exception)
                {
                }
                callback(result);
            });
        }

        /// <summary>
        /// The current air pollution at a place given as "latitude,longitude" or by name (e.g.
        /// "Warsaw,PL", whose coordinates are asked first).
        /// </summary>
        public Task GetAirPollutionAsync(string query, Action<OWAirPollution> callback)
        {
            return Task.Run(async () =>
            {
                var result = new OWAirPollution();
                try
                {
                    string[] parts = (query ?? "").Split(',');
                    double lat, lon;
                    if (parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                        || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lon))
                    {
                        JToken coord = (await Get("weather?q=" + Uri.EscapeDataString(query ?? "")))["coord"];
                        lat = (double)coord["lat"];
                        lon = (double)coord["lon"];
                    }
                    JObject json = await Get(string.Format(CultureInfo.InvariantCulture, "air_pollution?lat={0}&lon={1}", lat, lon));
                    result.Data = json.ToObject<OWAirPollutionData>();
                    result.Success = result.Data?.list != null;
                }
                catch (Exception)
                {
                }
                callback(result);
            });
        }

        private static async Task<JObject> Get(string request)
        {
            string url = RegistrySettings.OpenWeatherMapAddress + request + "&appid=" + Uri.EscapeDataString(RegistrySettings.OpenWeatherMapApiKey ?? "");
            return JObject.Parse(await httpClient.GetStringAsync(url));
        }
    }
}
