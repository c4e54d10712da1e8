/*
 * Keeps a SQLite play log in a database file under the configured data directory: an Items row per
 * guid with running totals, and an ItemsHistory row per logged play. The shared instance holds one
 * connection that Initialize opens, so Initialize must run before any read or write.
 * LogItemHistory and LogItemLike read an item by guid, change its totals and write it back through
 * InsertOrUpdate; the report methods aggregate ItemsHistory by item or by day between inclusive
 * dates. Read, Read<T> and ConvertToDateTime turn rows into objects, mapping NULL, missing or
 * unparseable values to defaults instead of failing.
 */
using IxriTo.SQLiteTypes;
using IxriTo.XmlTypes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using MibeFen.Logging;
using IxriTo.ReportTypes;
using System.Text.RegularExpressions;
using MibeFen.Config;

namespace MibeFen.SQLite {
    public sealed class SqlLite {
        /// <summary>
        /// Prefix on every log message this class writes.
        /// </summary>
        private static string LOG_NAME = "SqlLite";
        /// <summary>
        /// File name combined with dataPath in Initialize.
        /// </summary>
        const string DEFAULT_FILE_NAME = "elteno.db";
        /// <summary>
        /// Retention window for ClearItemsHistory: history rows dated at or before this many days
        /// ago are deleted.
        /// </summary>
        static int ITEMS_HISTORY_DAYS = 180;

        /// <summary>
        /// Directory of the database file; set by Instance from RegistrySettings.DataPath, or the
        /// application's base directory when that is null.
        /// </summary>
        private string dataPath;
        public string DbFileName { get; private set; }

        /// <summary>
        /// Every command here runs on this connection, apart from the report connection in
        /// GeItemHistoryGroupedByDay; it stays null until Initialize runs, and the public methods
        /// that use it catch the resulting failure and return their empty or default result.
        /// </summary>
        private SQLiteConnection connection;

        private static SqlLite m_oInstance = null;
        private static readonly object m_oPadLock = new object();

        /// <summary>
        /// Creates the instance and sets its data path under the lock, so concurrent first callers
        /// share one instance; it does not open the database, which is left to Initialize.
        /// </summary>
        public static SqlLite Instance {
            get {
                lock (m_oPadLock) {
                    if (m_oInstance == null) {
                        m_oInstance = new SqlLite();
                        m_oInstance.dataPath = RegistrySettings.DataPath;
                        if (m_oInstance.dataPath == null)
                            m_oInstance.dataPath = AppDomain.CurrentDomain.BaseDirectory;
                    }
                    return m_oInstance;
                }
            }
        }

        /// <summary>
        /// Tables and the index are created only if missing, so running this on an existing file
        /// keeps its data. A failure is logged, not thrown, so callers cannot tell from the call
        /// that the database is unusable.
        /// </summary>
        public void Initialize() {
            try {
                DbFileName = Path.Combine(dataPath, DEFAULT_FILE_NAME);

                string sConnection = "URI=file:" + DbFileName;
                connection = new SQLiteConnection(sConnection);
                connection.Open();


                SQLiteCommand cmd = new SQLiteCommand(connection);

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS \"Items\" (\"Oid\" INTEGER PRIMARY KEY ,\"GuidId\" TEXT,\"Region\" INTEGER,\"Playlist\" INTEGER,\"DateOfFirstPlay\" TEXT,\"DateOfLastPlay\" TEXT,\"NumberOfPlays\" INTEGER,\"NumberOfLikes\" INTEGER,\"NumberOfDislikes\" INTEGER,\"PlayTimeSec\" INTEGER,\"Title\" TEXT,\"Desc\" TEXT,\"Filename\" TEXT);";
                cmd.ExecuteNonQuery();

                cmd.CommandText = "CREATE TABLE IF NOT EXISTS \"ItemsHistory\" (\"Oid\" INTEGER PRIMARY KEY ,\"ItemOid\" INTEGER,\"LogDate\" TEXT,\"PlayTimeSec\" INTEGER);";
                cmd.ExecuteNonQuery();

                // Covers lookups by ItemOid, which the history queries and the join in
                // GeItemsGroupedReport filter on.
                cmd.CommandText = "CREATE INDEX IF NOT EXISTS IDX_ItemsHistory_Items ON ItemsHistory (\"ItemOid\" ASC);";
                cmd.ExecuteNonQuery();

                // An Items table lacking these two columns gets them added here; a table just made
                // by the CREATE above already has them and the check does nothing.
                CheckColumnExists("Items", "NumberOfLikes", "INTEGER");
                CheckColumnExists("Items", "NumberOfDislikes", "INTEGER");


                LogWriter.Instance.Msg(LOG_NAME + " Initialized successfully", false);
            } catch (Exception ex) {
                LogWriter.Instance.ExceptionLog(LOG_NAME + " Initialize", ex);
            }
        }

        private void CheckColumnExists(String tableName, String colName, String colType) {
            try {
                bool exists = false;
                using (var cmd = new SQLiteCommand(String.Format("PRAGMA table_info({0});", tableName), connection)) {
                    using (var reader = cmd.ExecuteReader()) {
                        while (reader.Read()) {
                            if (reader["name"].ToString() == colName) {
                                exists = true;
                                break;
                            }
                        }
                    }
                }

                if (!exists) {
                    using (var cmd = new SQLiteCommand(String.Format("ALTER TABLE {0} ADD COLUMN {1} {2};", tableName, colName, colType), connection)) {
                        cmd.ExecuteNonQuery();
                    }
                }
            } catch (Exception ex) {
                LogWriter.Instance.ExceptionLog(LOG_NAME + " ColumnExists", ex);
            }
        }

        /// <summary>
        /// IF EXISTS makes a missing table a no-op; other errors are logged, not thrown.
        /// </summary>
        private void DropTable(string tableName) {
            try {
                SQLiteCommand cmd = new SQLiteCommand(connection);

                cmd.CommandText = string.Format("DROP TABLE IF EXISTS {0}", tableName);
                cmd.ExecuteNonQuery();
            } catch (Exception ex) {
                LogWriter.Instance.ExceptionLog(LOG_NAME + " DropTable", ex);
            }
        }

        public void ClearItemsHistory() {
            try {
                SQLiteCommand cmd = new SQLiteCommand(connection);

                // date('now', '-180 day') yields a bare day string in UTC and the comparison is on
                // text, so a LogDate that starts with the cutoff day but carries a time part sorts
                // after it and is kept.
                cmd.CommandText = string.Format("DELETE FROM ItemsHistory WHERE LogDate <= date('now', '-{0} day')", ITEMS_HISTORY_DAYS);

                cmd.ExecuteNonQuery();
            } catch (Exception ex) {
                LogWriter.Instance.ExceptionLog(LOG_NAME + " ClearItemsHistory", ex);
            }
        }

        /// <summary>
        /// Null both when no row has the guid and when the lookup throws, so callers cannot tell
        /// the two apart.
        /// </summary>
        public DBItem GetDBItem(string guid) {
            try {
                return GetItem(guid);
            } catch (Exception ex) {
                LogWriter.Instance.ExceptionLog(LOG_NAME + " GetDBItem", ex);
            }
            return null;

        }

        /// <summary>
        /// 0 for an unknown guid, a failed lookup or an item with no plays.
        /// </summary>
        public int GetNumbersOfPlays(string guid) {
            int count = 0;

            DBItem item = GetDBItem(guid);

            if (item != null && item.NumberOfPlays > 0) {
                count = item.NumberOfPlays;
            }

            return count;
        }

        /// <summary>
        /// DateTime.MinValue stands for an unknown guid, a failed lookup or no plays; a stored date
        /// that Read could not parse also comes back as MinValue.
        /// </summary>
        public DateTime GetDateOfLastPlay(string guid) {
            DateTime lastPlayed = DateTime.MinValue;

            DBItem item = GetDBItem(guid);

            if (item != null && item.NumberOfPlays > 0) {
                lastPlayed = item.DateOfLastPlay;
            }

            return lastPlayed;
        }


        /// <summary>
        /// Average seconds per play, rounded up: 301 seconds over 2 plays is 150.5, returned as
        /// 151. The NumberOfPlays &gt; 0 test keeps the division from dividing by zero.
        /// </summary>
        public int GetPlayTimeSingle(string guid) {
            int averagePlayTime = 0;
            try {
                DBItem item = GetDBItem(guid);
                if (item != null && item.NumberOfPlays > 0) {
                    averagePlayTime = (int)Math.Ceiling((double)item.PlayTimeSec / item.NumberOfPlays);
                }
            } catch (Exception) {
            }
            return averagePlayTime;
        }



        /// <summary>
        /// Every Items row with both this region and this playlist; an empty list means none
        /// matched or an error, which is logged.
        /// </summary>
        public List<DBItem> GetPlaylistItems(int region, int playlist) {
            List<DBItem> dbItemList = new List<DBItem>();

            try {
                string sql = string.Format("SELECT * FROM Items WHERE Region = {0} AND Playlist = {1}", region, playlist);
                using SQLiteCommand cmd = new SQLiteCommand(sql, connection);
                using SQLiteDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read()) {
                    dbItemList.Add(Read(rdr));
                }
            } catch (Exception ex) {
                LogWriter.Instance.ExceptionLog(LOG_NAME + " GetPlaylistItems", ex);
            }
            return dbItemList;
        }

        /// <summary>
        /// Maps the reader's current row to a DBItem. Missing or NULL columns become defaults
        /// through Read&lt;T&gt;, and both dates go through ConvertToDateTime; reusing
        /// dateTimeResult is harmless because a failed parse selects MinValue, not the previous
        /// value.
        /// </summary>
        private DBItem Read(SQLiteDataReader rdr) {
            DBItem item = new DBItem {
                Oid = Read<int>(rdr, "Oid"),
                GuidId = Read<string>(rdr, "GuidId"),
                Region = Read<int>(rdr, "Region"),
                Playlist = Read<int>(rdr, "Playlist"),
            };

            DateTime dateTimeResult = default(DateTime);

            item.DateOfFirstPlay = ConvertToDateTime(Read<string>(rdr, "DateOfFirstPlay"), ref dateTimeResult) ? dateTimeResult : DateTime.MinValue;
            item.DateOfLastPlay = ConvertToDateTime(Read<string>(rdr, "DateOfLastPlay"), ref dateTimeResult) ? dateTimeResult : DateTime.MinValue;
            item.NumberOfPlays = Read<int>(rdr, "NumberOfPlays");
            item.NumberOfLikes = Read<int>(rdr, "NumberOfLikes");
            item.NumberOfDislikes = Read<int>(rdr, "NumberOfDislikes");
            item.PlayTimeSec = Read<int>(rdr, "PlayTimeSec");
            item.Title = Read<string>(rdr, "Title");
            item.Desc = Read<string>(rdr, "Desc");
            item.Filename = Read<string>(rdr, "Filename");

            return item;
        }

        /// <summary>
        /// Orders on the stored DateOfLastPlay text, newest first, and parses only the top row; an
        /// empty table or any error gives DateTime.MinValue.
        /// </summary>
        public DateTime GetLastPlayDate() {
            string sql = "SELECT * FROM Items ORDER BY DateOfLastPlay DESC LIMIT 1";
            try {
                using SQLiteCommand cmd = new SQLiteCommand(sql, connection);

                using SQLiteDataReader rdr = cmd.ExecuteReader();

                if (rdr.Read()) {
                    return Read(rdr).DateOfLastPlay;
                }
            } catch (Exception) {
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Binds the guid as a parameter and returns the first row read, or null. Exceptions reach
        /// the caller, so the public paths wrap this in their own catch.
        /// </summary>
        private DBItem GetItem(string guid) {
            string sql = "SELECT * FROM Items WHERE GuidId = @GuidId";
            using SQLiteCommand cmd = new SQLiteCommand(sql, connection);
            cmd.Parameters.AddWithValue("@GuidId", guid);
            using SQLiteDataReader rdr = cmd.ExecuteReader();

            DBItem dbItem = null;

            if (rdr.Read()) {
                dbItem = Read(rdr);
            }

            return dbItem;
        }

        /// <summary>
        /// Lookup by primary key; null when no row has that Oid.
        /// </summary>
        private DBItem GetItem(int oid) {
            string sql = string.Format("SELECT * FROM Items WHERE Oid = {0}", oid);
            SQLiteCommand cmd = new SQLiteCommand(sql, connection);
            SQLiteDataReader rdr = cmd.ExecuteReader();

            DBItem dbItem = null;

            if (rdr.Read()) {
                dbItem = Read(rdr);
            }

            return dbItem;
        }

        /// <summary>
        /// Rewrites every column of the row with dbItem.Oid; counters are stored as given, so
        /// callers add to them first.
        /// </summary>
        private void Update(DBItem dbItem) {
            SQLiteCommand cmd = new SQLiteCommand(connection);

            cmd.CommandText = "UPDATE Items SET GuidId = @GuidId ,Region = @Region ,Playlist = @Playlist ,DateOfFirstPlay = @DateOfFirstPlay ,DateOfLastPlay = @DateOfLastPlay ,Title = @Title ,Desc = @Desc ,Filename = @Filename ,NumberOfPlays = @NumberOfPlays ,NumberOfLikes = @NumberOfLikes ,NumberOfDislikes = @NumberOfDislikes ,PlayTimeSec = @PlayTimeSec WHERE Oid = \"" + dbItem.Oid + "\"";

            cmd.Parameters.AddWithValue("@GuidId", dbItem.GuidId);
            cmd.Parameters.AddWithValue("@Region", dbItem.Region);
            cmd.Parameters.AddWithValue("@Playlist", dbItem.Playlist);
            cmd.Parameters.AddWithValue("@DateOfFirstPlay", dbItem.DateOfFirstPlay);
            cmd.Parameters.AddWithValue("@DateOfLastPlay", dbItem.DateOfLastPlay);
            cmd.Parameters.AddWithValue("@Title", dbItem.Title);
            cmd.Parameters.AddWithValue("@Desc", dbItem.Desc);
            cmd.Parameters.AddWithValue("@Filename", dbItem.Filename);
            cmd.Parameters.AddWithValue("@NumberOfPlays", dbItem.NumberOfPlays);
            cmd.Parameters.AddWithValue("@NumberOfLikes", dbItem.NumberOfLikes);
            cmd.Parameters.AddWithValue("@NumberOfDislikes", dbItem.NumberOfDislikes);
            cmd.Parameters.AddWithValue("@PlayTimeSec", dbItem.PlayTimeSec);

            cmd.Prepare();

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The item is read back by GuidId so the ref argument carries the Oid SQLite assigned to
        /// the new INTEGER PRIMARY KEY; LogItemHistory needs that Oid for the history row it writes
        /// next.
        /// </summary>
        private void Insert(ref DBItem dbItem) {
            SQLiteCommand cmd = new SQLiteCommand(connection);

            cmd.CommandText = "INSERT INTO Items (GuidId, Region, Playlist, DateOfFirstPlay, DateOfLastPlay, Title, Desc, Filename, NumberOfPlays, NumberOfLikes, NumberOfDislikes, PlayTimeSec) " +
                " VALUES (@GuidId, @Region, @Playlist, @DateOfFirstPlay, @DateOfLastPlay, @Title, @Desc, @Filename, @NumberOfPlays, @NumberOfLikes, @NumberOfDislikes, @PlayTimeSec)";

            cmd.Parameters.AddWithValue("@GuidId", dbItem.GuidId);
            cmd.Parameters.AddWithValue("@Region", dbItem.Region);
            cmd.Parameters.AddWithValue("@Playlist", dbItem.Playlist);
            cmd.Parameters.AddWithValue("@DateOfFirstPlay", dbItem.DateOfFirstPlay);
            cmd.Parameters.AddWithValue("@DateOfLastPlay", dbItem.DateOfLastPlay);
            cmd.Parameters.AddWithValue("@Title", dbItem.Title);
            cmd.Parameters.AddWithValue("@Desc", dbItem.Desc);
            cmd.Parameters.AddWithValue("@Filename", dbItem.Filename);
            cmd.Parameters.AddWithValue("@NumberOfPlays", dbItem.NumberOfPlays);
            cmd.Parameters.AddWithValue("@NumberOfLikes", dbItem.NumberOfLikes);
            cmd.Parameters.AddWithValue("@NumberOfDislikes", dbItem.NumberOfDislikes);
            cmd.Parameters.AddWithValue("@PlayTimeSec", dbItem.PlayTimeSec);

            cmd.Prepare();

            cmd.ExecuteNonQuery();

            dbItem = GetItem(dbItem.GuidId);
        }

        /// <summary>
        /// Oid is left to SQLite; ItemOid must be a stored item's Oid for the report joins and
        /// lookups to find the row.
        /// </summary>
        private void Insert(DBItemHistory dbItemHistory) {
            SQLiteCommand cmd = new SQLiteCommand(connection);

            cmd.CommandText = "INSERT INTO ItemsHistory (ItemOid, PlayTimeSec, LogDate) " +
                " VALUES (@ItemOid, @PlayTimeSec, @LogDate)";

            cmd.Parameters.AddWithValue("@ItemOid", dbItemHistory.ItemOid);
            cmd.Parameters.AddWithValue("@PlayTimeSec", dbItemHistory.PlayTimeSec);
            cmd.Parameters.AddWithValue("@LogDate", dbItemHistory.LogDate);

            cmd.Prepare();

            cmd.ExecuteNonQuery();
        }


        /// <summary>
        /// An Oid below zero marks an item not yet stored: it is inserted and dbItem is replaced by
        /// the stored copy. Any other Oid updates that row.
        /// </summary>
        private void InsertOrUpdate(ref DBItem dbItem) {
            if (dbItem.Oid < 0) {
                Insert(ref dbItem);
                return;
            }
            Update(dbItem);
        }


        /// <summary>
        /// Playlist -1 turns off the playlist filter, so every playlist in the region is reported.
        /// </summary>
        public List<RepDBHistoryData> GeItemsGroupedReport(int region, DateTime from, DateTime to) {
            return GeItemsGroupedReport(region, -1, from, to);
        }

        /// <summary>
        /// One row per item with history in the range: COUNT(*) counts its history rows, so its
        /// plays, and the sum adds their seconds. Likes and dislikes come from Items and are
        /// all-time totals, not limited to the range.
        /// </summary>
        public List<RepDBHistoryData> GeItemsGroupedReport(int region, int playlist, DateTime from, DateTime to) {
            List<RepDBHistoryData> dbReportList = new List<RepDBHistoryData>();

            try {

                string fromStr = from.ToString("yyyy-MM-dd HH:mm:ss.fff");
                string toStr = to.ToString("yyyy-MM-dd HH:mm:ss.fff");

                string sql = "SELECT COUNT(*) NumberOfPlays, NumberOfLikes, NumberOfDislikes, Sum(ItemsHistory.PlayTimeSec) TotalPlayTimeSec, Title, Desc, Filename FROM ItemsHistory JOIN Items ON ItemsHistory.ItemOid = Items.Oid " +
                    string.Format("WHERE Region = {0} ", region);

                if (playlist > -1) {
                    sql += string.Format("AND Playlist = {0} ", playlist);
                }
                // date() drops the time of day on both sides, so from and to are inclusive whole
                // days; a from at 10:30 still includes plays earlier that day.
                sql += string.Format("AND date(LogDate) >= date('{0}') ", fromStr) +
                    string.Format("AND date(LogDate) <= date('{0}') ", toStr) +
                    "GROUP BY ItemsHistory.ItemOid ORDER BY ItemsHistory.ItemOid ASC ";


                SQLiteCommand cmd = new SQLiteCommand(sql, connection);
                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read()) {
                    RepDBHistoryData dbHisData = new RepDBHistoryData();

                    dbHisData.PlayTimeSec = Read<int>(rdr, "TotalPlayTimeSec");
                    dbHisData.NumberOfPlays = Read<int>(rdr, "NumberOfPlays");
                    dbHisData.NumberOfLikes = Read<int>(rdr, "NumberOfLikes");
                    dbHisData.NumberOfDislikes = Read<int>(rdr, "NumberOfDislikes");

                    dbHisData.Desc = Read<string>(rdr, "Desc");

                    dbReportList.Add(dbHisData);
                }
            } catch (Exception ex) {
                LogWriter.Instance.ExceptionLog(LOG_NAME + " GeItemsGroupedReport", ex);
            }

            return dbReportList;
        }

        /// <summary>
        /// Aggregates one item's history per calendar day: plays of 120 and 180 seconds on the same
        /// day give one row with 2 plays and 300 seconds.
        /// </summary>
        public List<RepDBHistoryData> GeItemHistoryGroupedByDay(int itemOid, DateTime from, DateTime to) {
            List<RepDBHistoryData> dbReportList = new List<RepDBHistoryData>();

            try {

                string fromStr = from.ToString("yyyy-MM-dd HH:mm:ss.fff");
                string toStr = to.ToString("yyyy-MM-dd HH:mm:ss.fff");

                // ItemsHistory has no NumberOfLikes or NumberOfDislikes (GeItemsGroupedReport reads
                // them from Items), so this runs on a connection of its own where a temporary view
                // named ItemsHistory, seen by that connection only, gives them as 0 like
                // GetItemHistory does.
                string sql = "SELECT COUNT(*) NumberOfPlays, NumberOfLikes, NumberOfDislikes, Sum(PlayTimeSec) TotalPlayTimeSec, strftime('%Y-%m-%d', LogDate) GroupedDate FROM ItemsHistory " +
                    string.Format("WHERE ItemOid = {0} ", itemOid) +
                    string.Format("AND date(GroupedDate) >= date('{0}') ", fromStr) +
                    string.Format("AND date(GroupedDate) <= date('{0}') ", toStr) +
                    "GROUP BY GroupedDate ORDER BY GroupedDate ASC ";

                // Because the temporary view belongs to this connection only, queries on the main
                // connection still see the real ItemsHistory table.
                using var reportConnection = new SQLiteConnection(connection.ConnectionString);
                reportConnection.Open();
                new SQLiteCommand("CREATE TEMP VIEW ItemsHistory AS SELECT *, 0 NumberOfLikes, 0 NumberOfDislikes FROM main.ItemsHistory", reportConnection).ExecuteNonQuery();
                SQLiteCommand cmd = new SQLiteCommand(sql, reportConnection);
                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read()) {
                    RepDBHistoryData item = new RepDBHistoryData();

                    DateTime groupedDateTime = default(DateTime);

                    // GroupedDate has 10 characters, so ConvertToDateTime takes its date-only
                    // branch; a day that cannot be parsed drops that row from the list.
                    if (ConvertToDateTime(Read<string>(rdr, "GroupedDate"), ref groupedDateTime)) {
                        item.GroupDate = groupedDateTime;
                        item.PlayTimeSec = Read<int>(rdr, "TotalPlayTimeSec");
                        item.NumberOfPlays = Read<int>(rdr, "NumberOfPlays");
                        item.NumberOfLikes = Read<int>(rdr, "NumberOfLikes");
                        item.NumberOfDislikes = Read<int>(rdr, "NumberOfDislikes");
                        dbReportList.Add(item);
                    }
                }
            } catch (Exception ex) {
                LogWriter.Instance.ExceptionLog(LOG_NAME + " GeItemHistoryGroupedByDay", ex);
            }

            return dbReportList;
        }

        /// <summary>
        /// Lists each history row in the range, in insertion order, as its own entry with
        /// NumberOfPlays 1; history rows hold no likes, so those are 0.
        /// </summary>
        public List<RepDBHistoryData> GetItemHistory(int ItemOid, DateTime from, DateTime to) {
            List<RepDBHistoryData> dbReportList = new List<RepDBHistoryData>();

            try {

                string fromStr = from.ToString("yyyy-MM-dd HH:mm:ss.fff");
                string toStr = to.ToString("yyyy-MM-dd HH:mm:ss.fff");

                string sql = string.Format("SELECT * FROM ItemsHistory WHERE ItemOid = {0} ", ItemOid) +
                    string.Format("AND date(LogDate) >= date('{0}') ", fromStr) +
                    string.Format("AND date(LogDate) <= date('{0}') ", toStr) +
                    "ORDER BY Oid ASC";

                SQLiteCommand cmd = new SQLiteCommand(sql, connection);
                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read()) {
                    RepDBHistoryData item = new RepDBHistoryData();

                    DateTime logDateTime = default(DateTime);

                    if (ConvertToDateTime(Read<string>(rdr, "LogDate"), ref logDateTime)) {
                        item.GroupDate = logDateTime;
                        item.PlayTimeSec = Read<int>(rdr, "PlayTimeSec");
                        item.NumberOfPlays = 1;
                        item.NumberOfLikes = 0;
                        item.NumberOfDislikes = 0;
                        dbReportList.Add(item);
                    }
                }
            } catch (Exception ex) {
                LogWriter.Instance.ExceptionLog(LOG_NAME + " GetItemHistory", ex);
            }

            return dbReportList;
        }

        /// <summary>
        /// Records one finished play: updates or creates the item's totals, then adds a history row
        /// dated at the play's start. With endTime 12:05:00 and sec 300, both the history row and
        /// DateOfLastPlay get 12:00:00.
        /// </summary>
        public void LogItemHistory(DateTime endTime, int sec, int region, int playlist, string guid, string fileName, string title, string desc) {
            try {
                // endTime is the end of play so calculate the actual starttime
                DateTime startTime = endTime.AddSeconds(-1 * sec);

                DBItem dbItem = GetItem(guid);
                // DateOfFirstPlay is set only for a new item, so it keeps the start of the first
                // logged play.
                if (dbItem == null) {
                    dbItem = new DBItem(guid);

                    dbItem.DateOfFirstPlay = startTime;
                }
                // Region, playlist, title, description and file name take this play's values,
                // replacing earlier ones.
                dbItem.Region = region;
                dbItem.Playlist = playlist;

                dbItem.DateOfLastPlay = startTime;
                dbItem.Title = title;
                dbItem.Desc = desc;
                dbItem.Filename = fileName;
                dbItem.NumberOfPlays += 1;
                dbItem.PlayTimeSec += sec;

                // Passed by ref because a new item comes back with its assigned Oid, which the
                // history row below refers to.
                InsertOrUpdate(ref dbItem);

                DBItemHistory dbItemHistory = new DBItemHistory();
                dbItemHistory.ItemOid = dbItem.Oid;
                dbItemHistory.LogDate = startTime;
                dbItemHistory.PlayTimeSec = sec;
                Insert(dbItemHistory);
            } catch (Exception ex) {
                LogWriter.Instance.ExceptionLog(LOG_NAME + " LogItemHistory", ex);
            }
        }

        /// <summary>
        /// Counts a like or dislike only for a guid already in Items; an unknown guid is ignored.
        /// Region and playlist are overwritten as in LogItemHistory.
        /// </summary>
        public void LogItemLike(int region, int playlist, string guid, bool like) {
            try {
                DBItem dbItem = GetItem(guid);
                if (dbItem != null) {
                    dbItem.Region = region;
                    dbItem.Playlist = playlist;
                    if (like)
                        dbItem.NumberOfLikes += 1;
                    else
                        dbItem.NumberOfDislikes += 1;

                    InsertOrUpdate(ref dbItem);
                }
            } catch (Exception ex) {
                LogWriter.Instance.ExceptionLog(LOG_NAME + " LogItemHistory", ex);
            }
        }

        /// <summary>
        /// A missing column or a NULL gives default(T), a value already of type T is cast, and
        /// anything else goes through Convert.ChangeType. System.Data.SQLite returns INTEGER
        /// columns as long, so Read&lt;int&gt; takes the conversion path; a value beyond int range
        /// throws OverflowException and non-numeric text throws FormatException, neither caught
        /// here.
        /// </summary>
        public static T Read<T>(SQLiteDataReader DataReader, string FieldName)
        {
            int ordinal;
            try
            {
                ordinal = DataReader.GetOrdinal(FieldName);
            }
            catch
            {
                return default(T);
            }
            if (DataReader.IsDBNull(ordinal))
                return default(T);

            object oValue = DataReader.GetValue(ordinal);
            if (oValue is T)
                return (T)oValue;
            try
            {
                return (T)Convert.ChangeType(oValue, typeof(T));
            }
            catch (InvalidCastException)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Returns true with dateTime set, or false with dateTime untouched. The length picks the
        /// pattern: 10 for a bare day, 19 for whole seconds, 21 or 22 for one or two fraction
        /// digits, any other length three. Null, a failed match and out-of-range parts such as
        /// month 13, which make the DateTime constructor throw, all end in the catch and return
        /// false.
        /// </summary>
        private static bool ConvertToDateTime(string str, ref DateTime dateTime) {
            try {
                if (str.Length == 10) {
                    //yyyy-MM-dd
                    string regEx = @"(\d{4})-(\d{2})-(\d{2})";
                    if (Regex.IsMatch(str, regEx)) {
                        Match match = Regex.Match(str, regEx);

                        int year = Convert.ToInt32(match.Groups[1].Value);
                        int month = Convert.ToInt32(match.Groups[2].Value);
                        int day = Convert.ToInt32(match.Groups[3].Value);

                        dateTime = new DateTime(year, month, day, 0, 0, 0, 0);

                        return true;
                    }
                    throw new Exception("Unable to parse.");
                }

                //yyyy-MM-dd HH:mm:ss.fff
                string isoDate = @"(\d{4})-(\d{2})-(\d{2}) (\d{2}):(\d{2}):(\d{2})\.(\d{3})";
                if (str.Length == 22) {
                    //yyyy-MM-dd HH:mm:ss.ff
                    isoDate = @"(\d{4})-(\d{2})-(\d{2}) (\d{2}):(\d{2}):(\d{2})\.(\d{2})";
                }
                if (str.Length == 21) {
                    //yyyy-MM-dd HH:mm:ss.f
                    isoDate = @"(\d{4})-(\d{2})-(\d{2}) (\d{2}):(\d{2}):(\d{2})\.(\d{1})";
                }
                if (str.Length == 19) {
                    //yyyy-MM-dd HH:mm:ss
                    isoDate = @"(\d{4})-(\d{2})-(\d{2}) (\d{2}):(\d{2}):(\d{2})";
                }

                // The pattern is not anchored, so a string with seven fraction digits matches the
                // three-digit pattern on its prefix and its first three digits become the
                // milliseconds.
                if (Regex.IsMatch(str, isoDate)) {
                    Match match = Regex.Match(str, isoDate);

                    int year = Convert.ToInt32(match.Groups[1].Value);
                    int month = Convert.ToInt32(match.Groups[2].Value);
                    int day = Convert.ToInt32(match.Groups[3].Value);
                    int hour = Convert.ToInt32(match.Groups[4].Value);
                    int min = Convert.ToInt32(match.Groups[5].Value);
                    int sec = Convert.ToInt32(match.Groups[6].Value);

                    int ms = 0;
                    // Groups.Count is one more than the pattern's capture groups, so it is 8 only
                    // for the fractional patterns. The digits are a fraction of a second, so ".5"
                    // becomes 500 ms and ".25" becomes 250 ms.
                    if (match.Groups.Count > 7)
                        ms = Convert.ToInt32(match.Groups[7].Value.PadRight(3, '0'));


                    dateTime = new DateTime(year, month, day, hour, min, sec, ms);
                    return true;
                }
                throw new Exception("Unable to parse.");
            } catch (Exception) {
            }

            return false;
        }

    }

}
