/*
 * Checks TextMarkupUtil.ReplaceText: the time, date-format, countdown, random-number and text
 * tokens, all evaluated with an hour offset. Unknown tokens and bad arguments must be left
 * untouched, and null passes through.
 */
using System;
using System.Text.RegularExpressions;
using IxriTo.Utils;
using Xunit;

namespace IxriTo.Tests
{
    public class TextMarkupTests
    {
        [Fact]
        public void TokensAreReplacedInShiftedTime()
        {
            DateTime before = DateTime.Now.AddHours(-3);
            string time = TextMarkupUtil.ReplaceText("It is <time>.", -3);
            // Two candidate strings are accepted because the minute can change between the test's
            // own read of Now and the one made inside ReplaceText.
            Assert.Contains(time, new[] { "It is " + before.ToString("HH:mm") + ".", "It is " + DateTime.Now.AddHours(-3).ToString("HH:mm") + "." });
            Assert.Equal(DateTime.Now.AddHours(48).ToString("yyyy-MM-dd"), TextMarkupUtil.ReplaceText("<DateFormat(yyyy-MM-dd)>", 48));

            string end = DateTime.Now.AddHours(2).AddDays(2).AddHours(3).ToString("yyyy-MM-dd HH:mm:ss");
            // end is now + 2 h + 2 d + 3 h. With an offset of 2 the shifted now is now + 2 h,
            // which leaves 2 d 3 h: shown as 2d 03:00:00, or 2d 02:59:5x if a few seconds have
            // passed.
            Assert.Matches(@"^Left: 2d 0(2:59:5\d|3:00:00)$", TextMarkupUtil.ReplaceText("Left: <countdowntime(" + end + ")>", 2));
            // A date already past gives 00:00:00.
            Assert.Equal("00:00:00", TextMarkupUtil.ReplaceText("<countdowntime(2000-01-01 10:00)>", 0));

            string number = TextMarkupUtil.ReplaceText("<randomnumber(5-7)>", 0);
            Assert.InRange(int.Parse(number), 5, 7);
            // The same token evaluated a second time must give the same number. With a single
            // argument n, the range is 1 to n.
            Assert.Equal(number, TextMarkupUtil.ReplaceText("<randomnumber(5-7)>", 0));
            Assert.InRange(int.Parse(TextMarkupUtil.ReplaceText("<randomnumber(3)>", 0)), 1, 3);

            Assert.Equal("Weather: sunny", TextMarkupUtil.ReplaceText("Weather: <text>", 0, "sunny"));
        }

        [Fact]
        public void UnknownTokensAndBadArgumentsStay()
        {
            // Every piece of this string must survive unchanged: an unknown tag, <text> with no
            // value supplied, a countdown date that cannot be parsed, empty or reversed ranges, a
            // bad format, and an unclosed tag.
            const string text = "<b><foo> <text> <countdowntime(soon)> <randomnumber()> <randomnumber(9-2)> <dateformat(%)> <time";
            Assert.Equal(text, TextMarkupUtil.ReplaceText(text, 0));
            Assert.Null(TextMarkupUtil.ReplaceText(null, 0));
        }
    }
}
