/*
 * Runs the air-quality, radio-directory and educational-channel clients against a local HTTP
 * server that answers fixed bodies by path. Each test points the matching static RegistrySettings
 * address at that server, calls the client and checks the parsed result. It then checks what the
 * client returns for a missing or malformed response. Belonging to the "env" collection keeps
 * xUnit from running this class in parallel with other members of that collection, which matters
 * because the addresses are shared static settings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxriTo.Enums;
using MibeFen.Config;
using MibeFen.EduChannel;
using MibeFen.GiosApi;
using Xunit;
using Radio = MibeFen.RadioBrowser.RadioBrowser;

namespace MibeFen.Tests
{
    [Collection("env")]
    public class WebServiceTests
    {
        [Fact]
        public async Task AirQualityReadsStationSensorsDataAndIndex()
        {
            // The dictionary maps each path the client requests to the JSON body sent back for it.
            using (var http = new LocalHttp(new Dictionary<string, string>
            {
                ["/station/findAll"] = "[{\"id\":14,\"stationName\":\"Centre\",\"city\":{\"id\":1,\"name\":\"Town\"}}]",
                ["/station/sensors/14"] = "[{\"id\":92,\"stationId\":14,\"param\":{\"paramCode\":\"PM10\"}}]",
                ["/data/getData/92"] = "{\"key\":\"PM10\",\"values\":[{\"date\":\"2026-01-10 12:00:00\",\"value\":21.5},{\"date\":\"2026-01-10 11:00:00\",\"value\":null}]}",
                ["/aqindex/getIndex/14"] = "{\"id\":14,\"stIndexLevel\":{\"id\":1,\"indexLevelName\":\"Good\"}}",
            }))
            {
                RegistrySettings.GiosAddress = http.Address;
                LocalStation station = null;
                // GetStationDataAsync hands its result to the callback rather than returning it.
                // The station, its sensor list and each sensor's readings come from three separate
                // paths.
                await AirQualityData.Instance.GetStationDataAsync(14, s => station = s);

                Assert.True(station.success);
                Assert.Equal("Town", station.station.city.name);
                var sensor = Assert.Single(station.sensors);
                Assert.Equal("PM10", sensor.sensor.param.paramCode);
                // A JSON null reading stays null in the nullable list instead of becoming 0.
                Assert.Equal(new double?[] { 21.5, null }, sensor.sensorData.values.Select(v => v.value));
                // The index level name comes from the body served at /aqindex/getIndex/14.
                Assert.Equal("Good", AirQualityData.Instance.GetStationAirIndexLevelName(14));

                // Station is reset to a non-null object first, so the null check below proves the
                // callback ran and passed null for station 99, which has no paths served.
                station = new LocalStation();
                await AirQualityData.Instance.GetStationDataAsync(99, s => station = s);
                Assert.Null(station);
            }
        }

        [Fact]
        public async Task RadioStationsByCountryAndSearch()
        {
            using (var http = new LocalHttp(new Dictionary<string, string>
            {
                ["/countries"] = "[{\"name\":\"Poland\",\"iso_3166_1\":\"PL\",\"stationcount\":2}]",
                ["/stations/bycountrycodeexact/PL"] = "[{\"name\":\"One\",\"url\":\"http://127.0.0.1/one\",\"bitrate\":128}]",
                ["/stations/search?countrycode=PL&name=Radio%20Jazz&tag=jazz"] = "[{\"name\":\"Radio Jazz\"}]",
            }))
            {
                RegistrySettings.RadioBrowserAddress = http.Address;
                var radio = new Radio();
                // Each call returns a list, and Single checks that exactly one entry was parsed
                // from each body.
                Assert.Equal("PL", Assert.Single(await radio.GetCountries()).iso_3166_1);
                Assert.Equal(128, Assert.Single(await radio.SearchByCountry("PL")).bitrate);
                // The search key includes its query string, with the space in the name sent as
                // %20.
                Assert.Equal("Radio Jazz", Assert.Single(await radio.Search("PL", "Radio Jazz", "jazz")).name);
                // A search whose path has no served body gives null rather than an empty list.
                Assert.Null(await radio.Search(null, "Other", null));
            }
        }

        [Fact]
        public async Task EduChannelListIsRead()
        {
            using (var http = new LocalHttp(new Dictionary<string, string>
            {
                ["/channels.xml"] = "<rss><channels><channel><title>Math</title><link>http://127.0.0.1/math</link><displaytype>2</displaytype></channel><channel><title>Art</title></channel></channels></rss>",
                ["/bad/channels.xml"] = "<rss><channels>",
            }))
            {
                RegistrySettings.EduChannelsAddress = http.Address;
                var channels = (await new EduChannelApi().GetChannels()).ToList();
                Assert.Equal(new[] { "Math", "Art" }, channels.Select(c => c.title));
                Assert.Equal("http://127.0.0.1/math", channels[0].link);
                // A displaytype of 2 is read as DISPLAY_THIS_WEEK, and a channel without a
                // displaytype element defaults to DISPLAY_ALL.
                Assert.Equal(EduChannelDisplayType.DISPLAY_THIS_WEEK, channels[0].DisplayType);
                Assert.Equal(EduChannelDisplayType.DISPLAY_ALL, channels[1].DisplayType);

                // The truncated XML served under bad/ makes GetChannels return null instead of
                // throwing.
                RegistrySettings.EduChannelsAddress = http.Address + "bad/";
                Assert.Null(await new EduChannelApi().GetChannels());
            }
        }
    }
}
