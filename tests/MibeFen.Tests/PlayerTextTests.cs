/*
 * Checks two text helpers. The first reads inline tags out of one mixed table cell: whether a tag
 * is present, its string and integer values, defaults, and the text left once tags are stripped.
 * The second steps an RSS channel's round-robin through several display periods. The RSS test uses
 * a single channel, so the result of each GetNextItem call depends on where the calls before it
 * left the cursor.
 */
using System;
using System.Linq;
using IxriTo.Enums;
using MibeFen.Types;
using MibeFen.Utils;
using Xunit;

namespace MibeFen.Tests
{
    public class PlayerTextTests
    {
        [Fact]
        public void WorkScheduleCellTags()
        {
            // The cell mixes three things: value tags written Name<value>, bare tags written
            // <Name>, and text with doubled spaces. Every assertion below reads this same input.
            const string cell = "CC<2> RH<50> RHPX<40> FColor<#FF0000> BR<LT> <B><VATop>  Dr  Smith <BCG>";

            Assert.True(StringUtils.HasTag(cell, "B"));
            Assert.True(StringUtils.HasTag(cell, "VATop"));
            // Lower-case "fcolor" still finds FColor<...>, so the lookup ignores case. "C" and "R"
            // fail below even though CC and RH begin with them, so a name must match the whole
            // tag.
            Assert.True(StringUtils.HasTag(cell, "fcolor"));
            Assert.False(StringUtils.HasTag(cell, "C"));
            Assert.False(StringUtils.HasTag(cell, "R"));
            Assert.False(StringUtils.HasTag(cell, "I"));
            Assert.Equal("#FF0000", StringUtils.GetTagValueStr(cell, "FColor"));
            Assert.Equal("LT", StringUtils.GetTagValueStr(cell, "BR"));
            // BCG appears only as a bare tag, so it has no value and the lookup gives null rather
            // than an empty string.
            Assert.Null(StringUtils.GetTagValueStr(cell, "BCG"));
            Assert.Equal(50, StringUtils.GetTagValue(cell, "RH"));
            Assert.Equal(40, StringUtils.GetTagValue(cell, "RHPX"));
            Assert.Null(StringUtils.GetTagValue(cell, "CW"));
            // FColor's value is not a number, so the integer lookup returns null instead of
            // throwing.
            Assert.Null(StringUtils.GetTagValue(cell, "FColor"));
            // The third argument is a fallback. CC<2> overrides it, while RC is absent and yields
            // the fallback 1.
            Assert.Equal(2, StringUtils.GetTagValue(cell, "CC", 1));
            Assert.Equal(1, StringUtils.GetTagValue(cell, "RC", 1));
            // Stripping tags leaves "  Dr  Smith " and CleanText turns the runs of spaces into
            // single spaces and trims, giving "Dr Smith". A cell made only of tags comes out
            // empty.
            Assert.Equal("Dr Smith", StringUtils.CleanText(StringUtils.StripTags(cell)));
            Assert.Equal("", StringUtils.CleanText(StringUtils.StripTags("<B> CC<3>")));
        }

        [Fact]
        public void RssNextItemGoesRoundWithinTheDisplayPeriod()
        {
            // Dates are built from today, so the day, week and month windows hold whenever the
            // test runs.
            var today = DateTime.Today;
            var data = new RssChannelData { Success = true };
            data.Items.Add(new RssChannelItem { title = "old", pubDate = today.AddYears(-1) });
            data.Items.Add(new RssChannelItem { title = "today", pubDate = today.AddHours(9) });
            data.Items.Add(new RssChannelItem { title = "undated" });

            // With DISPLAY_ALL the cursor visits every item in list order and wraps to the first
            // after the last, so four calls give old, today, undated, old.
            Assert.Equal(new[] { "old", "today", "undated", "old" },
                new[] { 0, 1, 2, 3 }.Select(_ => data.GetNextItem(EduChannelDisplayType.DISPLAY_ALL).title));
            // The cursor is shared across display types. After the wrap it stands at "today",
            // which is within the day. The next call moves on to "undated", which the week filter
            // accepts. The month call then wraps past "old", a year back, and lands on "today"
            // again.
            Assert.Equal("today", data.GetNextItem(EduChannelDisplayType.DISPLAY_THIS_DAY).title);
            Assert.Equal("undated", data.GetNextItem(EduChannelDisplayType.DISPLAY_THIS_WEEK).title);
            Assert.Equal("today", data.GetNextItem(EduChannelDisplayType.DISPLAY_THIS_MONTH).title);

            data.Items.RemoveRange(1, 2);
            // With only "old" left, nothing falls within today, so null is returned. A channel
            // with no items gives null even with DISPLAY_ALL.
            Assert.Null(data.GetNextItem(EduChannelDisplayType.DISPLAY_THIS_DAY));
            Assert.Null(new RssChannelData().GetNextItem(EduChannelDisplayType.DISPLAY_ALL));
        }
    }
}
