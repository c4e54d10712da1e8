/*
 * Administrative area names of a city, filled by Json.NET from the station list.
 */
namespace MibeFen.GiosApi.Model
{
    public class Commune
    {
        public string communeName { get; set; }
        public string districtName { get; set; }
        public string provinceName { get; set; }
    }
}
