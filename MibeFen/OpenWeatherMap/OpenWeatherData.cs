using System.Collections.Generic;
using WeatherNet.Model;

namespace MibeFen.OpenWeatherMap
{
    /// <summary>
    /// The forecast for a place in 3-hour steps, oldest first.
    /// </summary>
    public class CityForecastData
    {
        public bool Success { get; set; }
        public IEnumerable<FiveDaysForecastResult> Items { get; set; } = new List<FiveDaysForecastResult>();
    }

    public class OWAirPollution
    {
        public bool Success { get; set; }
        public OWAirPollutionData Data { get; set; }
    }

    // The air_pollution answer of the web API, member names as in its JSON.
    public class OWAirPollutionData
    {
        public List<OWAirPollutionItem> list { get; set; }
    }

    public class OWAirPollutionItem
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public double dt { get; set; }
        public OWAirPollutionMain main { get; set; }
        public OWAirPollutionComponents components { get; set; }
    }

    public class OWAirPollutionMain
    {
        /// <summary>
        /// Air quality index, 1 (good) to 5 (very poor).
        /// </summary>
        public int aqi { get; set; }
    }

    /// <summary>
    /// Concentrations in μg/m3.
    /// </summary>
    public class OWAirPollutionComponents
    {
        public double co { get; set; }
        public double no2 { get; set; }
        public double o3 { get; set; }
        public double so2 { get; set; }
        public double pm2_5 { get; set; }
        public double pm10 { get; set; }
    }
}
