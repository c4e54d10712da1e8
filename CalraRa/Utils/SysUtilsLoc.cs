using System;
using System.Globalization;

namespace CalraRa.Utils
{
    public static class SysUtilsLoc
    {
        /// <summary>
        /// The BuildDate resource (yyyy-MM-dd), or fallback when it is empty or not a date.
        /// </summary>
        public static DateTime GetBuildDate(DateTime fallback)
        {
            DateTime date;
            return DateTime.TryParseExact(Properties.Resources.BuildDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : fallback;
        }
    }
}
