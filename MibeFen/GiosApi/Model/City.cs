/*
 * A station's city, with its commune, filled by Json.NET from the station list.
 */
namespace MibeFen.GiosApi.Model
{
    public class City
    {
        public int id { get; set; }
        public string name { get; set; }
        public Commune commune { get; set; }
    }
}
