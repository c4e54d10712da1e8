/*
 * Level of a station index. Its name is what GetStationAirIndexLevelName returns.
 */
namespace MibeFen.GiosApi.Model
{
    public class StIndexLevel
    {
        public int id { get; set; }
        public string indexLevelName { get; set; }
    }
}
