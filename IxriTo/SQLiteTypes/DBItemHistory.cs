using System;

namespace IxriTo.SQLiteTypes
{
    /// <summary>
    /// One play of an item (a row of the ItemsHistory table).
    /// </summary>
    [Serializable()]
    public class DBItemHistory
    {
        public int ItemOid { get; set; }
        public DateTime LogDate { get; set; }
        public int PlayTimeSec { get; set; }
    }
}
