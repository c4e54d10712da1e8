/*
 * Readings of one sensor: a key string and a series of values. Each value pairs a date string with
 * a nullable number, so a JSON null stays null.
 */
using System.Collections.Generic;

namespace MibeFen.GiosApi.Model
{
    public class SensorData
    {
        public string key { get; set; }
        public IEnumerable<SensorDataValue> values { get; set; }
    }

    public class SensorDataValue
    {
        public string date { get; set; }
        public double? value { get; set; }
    }
}
