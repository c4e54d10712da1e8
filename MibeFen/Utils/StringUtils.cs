using System;
using System.Text.RegularExpressions;

namespace MibeFen.Utils
{
    /// <summary>
    /// Text helpers of the player. The work-schedule cells carry inline tags: a flag is written
    /// &lt;B&gt;, a tag with a value as the name followed by the value in angle brackets, e.g.
    /// "CC&lt;2&gt; FColor&lt;#FF0000&gt; &lt;B&gt;Monday". Tag names are matched whole, ignoring case.
    /// </summary>
    public static class StringUtils
    {
        private static readonly Regex AnyTag = new Regex(@"\w*<[^<>]*>");

        public static string GetEnumDescription(Enum value)
        {
            return IxriTo.Utils.StringUtils.GetEnumDescription(value);
        }

        /// <summary>
        /// The number in the text, or def when it is empty or no whole number.
        /// </summary>
        public static int ToInt32(string value, int def)
        {
            int i;
            return int.TryParse(value?.Trim(), out i) ? i : def;
        }

        /// <summary>
        /// Equal ignoring case (as GUID strings are); two nulls are equal.
        /// </summary>
        public static bool AreEqual(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The part at index of the text split at separator, trimmed; "" when there is none.
        /// "Warsaw,PL" with 0 and ',' gives "Warsaw".
        /// </summary>
        public static string GetPart(string text, int index, char separator)
        {
            string[] parts = (text ?? "").Split(separator);
            return index >= 0 && index < parts.Length ? parts[index].Trim() : "";
        }

        /// <summary>
        /// The text without its tags (&lt;...&gt; and name&lt;value&gt;).
        /// </summary>
        public static string StripTags(string text)
        {
            return text == null ? null : AnyTag.Replace(text, "");
        }

        /// <summary>
        /// The text of the value with runs of spaces and tabs made one space and the ends trimmed.
        /// </summary>
        public static string CleanText(object value)
        {
            return Regex.Replace(value?.ToString() ?? "", @"[ \t]+", " ").Trim();
        }

        public static bool HasTag(string text, string tag)
        {
            return FindTag(text, tag).Success;
        }

        /// <summary>
        /// The value of name&lt;value&gt;, or null when the text has no such tag.
        /// </summary>
        public static string GetTagValueStr(string text, string tag)
        {
            Match m = FindTag(text, tag);
            return m.Groups[1].Success ? m.Groups[1].Value : null;
        }

        /// <summary>
        /// The whole-number value of the tag, or null when it is missing or no number.
        /// </summary>
        public static int? GetTagValue(string text, string tag)
        {
            int i;
            return int.TryParse(GetTagValueStr(text, tag)?.Trim(), out i) ? i : (int?)null;
        }

        public static int GetTagValue(string text, string tag, int def)
        {
            return GetTagValue(text, tag) ?? def;
        }

        private static Match FindTag(string text, string tag)
        {
            string name = Regex.Escape(tag);
            return Regex.Match(text ?? "", @"(?<!\w)(?:<" + name + ">|" + name + "<([^<>]*)>)", RegexOptions.IgnoreCase);
        }
    }
}
