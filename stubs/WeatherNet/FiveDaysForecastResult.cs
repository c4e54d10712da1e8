// Stand-in for the WeatherNet forecast model: one entry of a five-day forecast, as plain data.
using System;

namespace WeatherNet.Model
{
    public class FiveDaysForecastResult
    {
        public DateTime Date { get; set; }
        public string Description { get; set; }
        public double Temp { get; set; }
        public string Icon { get; set; }
        public double WindSpeed { get; set; }
        public double Humidity { get; set; }
    }
}
