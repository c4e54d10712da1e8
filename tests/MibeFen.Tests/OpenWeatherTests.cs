using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MibeFen.Config;
using MibeFen.OpenWeatherMap;
using Xunit;

namespace MibeFen.Tests
{
    [Collection("env")]
    public class OpenWeatherTests
    {
        /// <summary>
        /// One air pollution entry; the same answer serves both the city and the coordinate
        /// request.
        /// </summary>
        private const string Pollution = "{\"coord\":{\"lon\":21.01,\"lat\":52.23},\"list\":[{\"main\":{\"aqi\":3},\"components\":{\"co\":230.3,\"no2\":12.5,\"o3\":61,\"so2\":3.1,\"pm2_5\":17.2,\"pm10\":24.8},\"dt\":1767614400}]}";

        [Fact]
        public async Task ForecastAndAirPollutionAreRead()
        {
            // The comma in "Warsaw,PL" must be escaped as %2C, only the forecast asks for metric
            // units, and the key goes in as appid; the city air request can succeed only through
            // the /weather answer, whose coord gives lat and lon.
            using (var http = new LocalHttp(new Dictionary<string, string>
            {
                ["/forecast?q=Warsaw%2CPL&units=metric&appid=k1"] = "{\"cod\":\"200\",\"list\":[" +
                    "{\"dt\":1767614400,\"main\":{\"temp\":-2.5,\"humidity\":81},\"weather\":[{\"description\":\"light snow\",\"icon\":\"13d\"}],\"wind\":{\"speed\":4.1}}," +
                    "{\"dt\":1767625200,\"main\":{\"temp\":1},\"weather\":[]}]}",
                ["/weather?q=Warsaw%2CPL&appid=k1"] = "{\"coord\":{\"lon\":21.01,\"lat\":52.23},\"name\":\"Warsaw\"}",
                ["/air_pollution?lat=52.23&lon=21.01&appid=k1"] = Pollution,
            }))
            {
                RegistrySettings.OpenWeatherMapAddress = http.Address;
                RegistrySettings.OpenWeatherMapApiKey = "k1";

                // In Warsaw's time zone the noon slot (2026-01-05 12:00:00 as the service writes it)
                // must stay at 12:00, where the weather table looks for it.
                string tz = Environment.GetEnvironmentVariable("TZ");
                // Setting TZ and clearing the cached zone data makes TimeZoneInfo.Local use
                // Warsaw's zone; the old value is restored in finally.
                Environment.SetEnvironmentVariable("TZ", "Europe/Warsaw");
                TimeZoneInfo.ClearCachedData();
                CityForecastData forecast = null;
                try
                {
                    // Guards that the zone really changed, since with a zero offset the check of
                    // 12:00 below would prove nothing.
                    Assert.NotEqual(TimeSpan.Zero, TimeZoneInfo.Local.GetUtcOffset(new DateTime(2026, 1, 5)));
                    await OpenWeatherApi.Instance.GetForecastAsync("Warsaw,PL", f => forecast = f);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("TZ", tz);
                    TimeZoneInfo.ClearCachedData();
                }
                Assert.True(forecast.Success);
                var items = forecast.Items.ToList();
                Assert.Equal(2, items.Count);
                Assert.Equal(new DateTime(2026, 1, 5, 12, 0, 0), items[0].Date);
                // The humidity 81 must come back as the double 81.0, since boxed values of
                // different types don't compare equal.
                Assert.Equal(new object[] { -2.5, 81.0, 4.1, "light snow", "13d" }, new object[] { items[0].Temp, items[0].Humidity, items[0].WindSpeed, items[0].Description, items[0].Icon });
                Assert.Equal(1.0, items[1].Temp);
                // The second slot has no humidity, no wind and an empty weather array, which
                // leaves Icon null.
                Assert.Null(items[1].Icon);

                // Air pollution is asked for by city name and by "lat,lon", and both must reach
                // the same air pollution path and answer.
                foreach (string place in new[] { "Warsaw,PL", "52.23,21.01" })
                {
                    OWAirPollution air = null;
                    await OpenWeatherApi.Instance.GetAirPollutionAsync(place, a => air = a);
                    Assert.True(air.Success, place);
                    var item = Assert.Single(air.Data.list);
                    Assert.Equal(3, item.main.aqi);
                    Assert.Equal(1767614400, item.dt);
                    Assert.Equal(new[] { 230.3, 12.5, 61, 3.1, 17.2, 24.8 }, new[] { item.components.co, item.components.no2, item.components.o3, item.components.so2, item.components.pm2_5, item.components.pm10 });
                }
            }
        }

        [Fact]
        public async Task FailedCallsGiveNoSuccess()
        {
            // The forecast answer has cod "200" but no list, the air pollution answer is not JSON,
            // and each "Unknown" path gets 404.
            using (var http = new LocalHttp(new Dictionary<string, string>
            {
                ["/forecast?q=Nowhere&units=metric&appid="] = "{\"cod\":\"200\"}",
                ["/air_pollution?lat=1&lon=2&appid="] = "not json",
            }))
            {
                RegistrySettings.OpenWeatherMapAddress = http.Address;
                // An empty API key leaves appid empty, matching the paths above.
                RegistrySettings.OpenWeatherMapApiKey = "";

                var answers = new List<bool>();
                await OpenWeatherApi.Instance.GetForecastAsync("Nowhere", f => answers.Add(f.Success));
                await OpenWeatherApi.Instance.GetForecastAsync("Unknown", f => answers.Add(f.Success));
                await OpenWeatherApi.Instance.GetAirPollutionAsync("1,2", a => answers.Add(a.Success));
                await OpenWeatherApi.Instance.GetAirPollutionAsync("Unknown", a => answers.Add(a.Success));
                // The callback runs once for each failed call too, so four results are collected,
                // all false.
                Assert.Equal(new[] { false, false, false, false }, answers);
            }
        }
    }
}
