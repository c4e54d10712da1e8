using System;

namespace IxriTo.SQLiteTypes
{
    /// <summary>
    /// One played item with its running totals (a row of the Items table). Oid stays -1 until the
    /// item is stored.
    /// </summary>
    [Serializable()]
    public class DBItem
    {
        public DBItem()
        {
            Oid = -1;
        }

        public DBItem(string guidId) : this()
        {
            GuidId = guidId;
        }

        public int Oid { get; set; }
        public string GuidId { get; set; }
        public int Region { get; set; }
        public int Playlist { get; set; }
        public DateTime DateOfFirstPlay { get; set; }
        public DateTime DateOfLastPlay { get; set; }
        public int NumberOfPlays { get; set; }
        public int NumberOfLikes { get; set; }
        public int NumberOfDislikes { get; set; }
        public int PlayTimeSec { get; set; }
        public string Title { get; set; }
        public string Desc { get; set; }
        public string Filename { get; set; }
    }
}
