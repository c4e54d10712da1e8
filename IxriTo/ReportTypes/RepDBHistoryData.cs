using System;

namespace IxriTo.ReportTypes
{
    /// <summary>
    /// One line of a play-history report: a single play, a day or an item, as the report groups it.
    /// </summary>
    [Serializable()]
    public class RepDBHistoryData
    {
        public DateTime GroupDate { get; set; }
        public string Desc { get; set; }
        public int NumberOfPlays { get; set; }
        public int NumberOfLikes { get; set; }
        public int NumberOfDislikes { get; set; }
        public int PlayTimeSec { get; set; }
    }
}
