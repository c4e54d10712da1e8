/*
 * Describes what a sensor measures. All four fields are strings, including idParam.
 */
namespace MibeFen.GiosApi.Model
{
    public class SensorParam
    {
        public string paramName { get; set; }
        public string paramFormula { get; set; }
        public string paramCode { get; set; }
        public string idParam { get; set; }
    }
}
