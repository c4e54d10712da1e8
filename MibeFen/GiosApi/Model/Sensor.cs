/*
 * One sensor of a station, with the parameter it measures, returned by the sensors request.
 */
namespace MibeFen.GiosApi.Model
{
    public class Sensor
    {
        public int id { get; set; }
        public int stationId { get; set; }
        public SensorParam param { get; set; }
    }
}
