/*
 * Tests the SQLite play history and the log writer, both singletons, inside the "env" collection.
 * The history test initializes the database and logs plays and likes for items a, b and c. It then
 * checks per-item totals, single-play queries, grouping by day and the grouped reports over a
 * two-day range. The log test writes a plain line, an exception and a region message, then reads
 * them back.
 */
using System;
using System.Linq;
using MibeFen.Logging;
using MibeFen.SQLite;
using Xunit;

namespace MibeFen.Tests
{
    [Collection("env")]
    public class HistoryAndLogTests
    {
        [Fact]
        public void PlayHistoryRecordsPlaysLikesAndReports()
        {
            var db = SqlLite.Instance;
            db.Initialize();
            var end = new DateTime(2026, 1, 10, 12, 0, 0);
            // Judging by the checks below, the time passed is when the play ended and the next
            // number is its length in seconds, so this play started at 11:59:30.
            db.LogItemHistory(end, 30, 1, 2, "a", "a.jpg", "A", "item A");
            db.LogItemHistory(end.AddHours(1), 20, 1, 2, "a", "a.jpg", "A", "item A");
            db.LogItemHistory(end.AddDays(1), 10, 1, 2, "a", "a.jpg", "A", "item A");
            db.LogItemHistory(end, 5, 1, 3, "b", "b.jpg", "B", "item B");
            // Two likes and one dislike for a; "unknown" has no logged play, and GetDBItem still
            // returns null for it afterwards.
            db.LogItemLike(1, 2, "a", true);
            db.LogItemLike(1, 2, "a", true);
            db.LogItemLike(1, 2, "a", false);
            db.LogItemLike(1, 2, "unknown", true);

            var a = db.GetDBItem("a");
            // The totals for a: three plays and 30 + 20 + 10 = 60 seconds.
            Assert.Equal(3, a.NumberOfPlays);
            Assert.Equal(60, a.PlayTimeSec);
            Assert.Equal(2, a.NumberOfLikes);
            Assert.Equal(1, a.NumberOfDislikes);
            Assert.Equal(end.AddSeconds(-30), a.DateOfFirstPlay);
            Assert.Equal(20, db.GetPlayTimeSingle("a"));
            Assert.Equal("a", Assert.Single(db.GetPlaylistItems(1, 2)).GuidId);
            Assert.Null(db.GetDBItem("unknown"));
            // A play time with a fraction of a second is read back as written (".5" is 500 ms).
            db.LogItemHistory(end.AddMilliseconds(500), 5, 2, 1, "c", "c.jpg", "C", "item C");
            // The play of c ended at 12:00:00.5 and lasted 5 s, so it started at 11:59:55.5, which
            // is end minus 4500 ms.
            Assert.Equal(end.AddMilliseconds(-4500), db.GetDateOfLastPlay("c"));

            DateTime from = end.Date, to = end.Date.AddDays(1);
            // from is midnight on 10 January and to is midnight on 11 January, yet the play at
            // noon on the 11th is included, so the range covers the whole of the end day.
            Assert.Equal(new[] { 30, 20, 10 }, db.GetItemHistory(a.Oid, from, to).Select(r => r.PlayTimeSec));
            // Grouping by day gives 10 January with two plays totalling 50 s and 11 January with
            // one play of 10 s.
            var byDay = db.GeItemHistoryGroupedByDay(a.Oid, from, to);
            Assert.Equal(new[] { from, to }, byDay.Select(r => r.GroupDate));
            Assert.Equal(new[] { 2, 1 }, byDay.Select(r => r.NumberOfPlays));
            Assert.Equal(new[] { 50, 10 }, byDay.Select(r => r.PlayTimeSec));
            // With from and to on the same day, only that day's group is returned.
            Assert.Single(db.GeItemHistoryGroupedByDay(a.Oid, from, from));

            // GeItemsGroupedReport(1, 2, ...) gives one row for item a, with plays and likes
            // totalled; the overload taking only 1 gives rows for items A and B.
            var perPlaylist = Assert.Single(db.GeItemsGroupedReport(1, 2, from, to));
            Assert.Equal(3, perPlaylist.NumberOfPlays);
            Assert.Equal(2, perPlaylist.NumberOfLikes);
            Assert.Equal("item A", perPlaylist.Desc);
            Assert.Equal(new[] { "item A", "item B" }, db.GeItemsGroupedReport(1, from, to).Select(r => r.Desc));

            // An item id with no rows gives empty results instead of null.
            Assert.Empty(db.GetItemHistory(-1, from, to));
            Assert.Empty(db.GeItemHistoryGroupedByDay(-1, from, to));
        }

        [Fact]
        public void LogReturnsLastLinesAndOnlyErrors()
        {
            var log = LogWriter.Instance;
            log.Msg("plain line");
            log.ExceptionLog("Loader", new Exception("broken", new Exception("inner")));
            log.Msg(1, "Clock", "ticked");

            // The two newest lines come newest first; the region message is written as "Region 1 -
            // Clock", and the exception line joins the outer and inner messages after "!".
            var last = log.GetLog(2, false);
            Assert.Equal(2, last.Count);
            Assert.EndsWith(": Region 1 - Clock: ticked", last[0]);
            Assert.EndsWith("! Loader: broken inner", last[1]);

            // With the error flag set, only the exception line is kept, and the plain and region
            // lines are left out.
            var errors = log.GetLog(0, true);
            Assert.Contains(errors, e => e.EndsWith("Loader: broken inner"));
            Assert.DoesNotContain(errors, e => e.Contains("plain line") || e.Contains("ticked"));
        }
    }
}
