/*
 * A station from the list request. Coordinates stay as strings as received, and id is the key that
 * AirQualityData uses for every lookup.
 */
namespace MibeFen.GiosApi.Model
{
    public class Station
    {
        public int id { get; set; }
        public string stationName { get; set; }
        public string gegrLat { get; set; }
        public string gegrLon { get; set; }
        public string addressStreet { get; set; }
        public City city { get; set; }        
    }
}
