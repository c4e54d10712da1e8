using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace IxriTo.Utils
{
    /// <summary>
    /// Expands the markup tokens of shown and spoken texts. The clock is the local time moved by
    /// hoursShift whole hours. Tokens (case ignored):
    /// &lt;time&gt; - the time as HH:mm;
    /// &lt;dateformat(fmt)&gt; - the date and time in the .NET format fmt;
    /// &lt;countdowntime(date)&gt; - the time left until date (or a time of today), as "hh:mm:ss",
    /// with "Nd " in front while a day or more is left, "00:00:00" once it has passed;
    /// &lt;randomnumber(max)&gt; or &lt;randomnumber(min-max)&gt; - a whole number from 1 (or min) to max,
    /// drawn once a day, so every tick and every screen shows the same number that day;
    /// &lt;text&gt; - the text the surface shows (speech only).
    /// A token that is unknown or whose argument can't be read is left as it is.
    /// </summary>
    public static class TextMarkupUtil
    {
        private static readonly Regex Token = new Regex(@"<(time|text)>|<(dateformat|countdowntime|randomnumber)\((.*?)\)>", RegexOptions.IgnoreCase);

        public static string ReplaceText(string text, int hoursShift)
        {
            return ReplaceText(text, hoursShift, null);
        }

        public static string ReplaceText(string text, int hoursShift, string speechText)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            DateTime now = DateTime.Now.AddHours(hoursShift);
            return Token.Replace(text, m =>
            {
                try
                {
                    string arg = m.Groups[3].Value;
                    switch ((m.Groups[1].Value + m.Groups[2].Value).ToLowerInvariant())
                    {
                        case "time":
                            return now.ToString("HH:mm");
                        case "text":
                            return speechText ?? m.Value;
                        case "dateformat":
                            return now.ToString(arg);
                        case "countdowntime":
                            DateTime end;
                            if (!DateTime.TryParse(arg, CultureInfo.CurrentCulture, DateTimeStyles.None, out end)
                                && !DateTime.TryParse(arg, CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
                                return m.Value;
                            TimeSpan left = end > now ? end - now : TimeSpan.Zero;
                            return (left.Days > 0 ? left.Days + "d " : "") + left.ToString(@"hh\:mm\:ss");
                        case "randomnumber":
                            int[] range = Regex.Matches(arg, @"\d+").Cast<Match>().Select(n => int.Parse(n.Value)).ToArray();
                            if (range.Length == 0 || range.Length > 2)
                                return m.Value;
                            int min = range.Length == 2 ? range[0] : 1, max = range[range.Length - 1];
                            if (min > max)
                                return m.Value;
                            return new Random(now.Year * 1000 + now.DayOfYear).Next(min, max + 1).ToString();
                    }
                }
                catch (Exception)
                {
                }
                return m.Value;
            });
        }
    }
}
