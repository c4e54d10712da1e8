/*
 * Index result for one station: its id, the calculation time as text, and the level.
 */
namespace MibeFen.GiosApi.Model
{
    public class StIndex
    {
        public int id { get; set; }
        public string stCalcDate { get; set; }
        public StIndexLevel stIndexLevel { get; set; }        
    }
}
