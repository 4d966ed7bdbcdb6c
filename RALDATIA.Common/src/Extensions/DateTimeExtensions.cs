/*
 * Formats dates and times in the current culture and maps weekdays to a Monday-based index.
 */
using System;
using System.Globalization;

namespace RALDATIA.Common.Extensions
{
    public static class DateTimeExtensions
    {
        public static int DayOfWeekFromMonday(this DateTime now)
        {
            // Shifts the Sunday-first numbering so Monday is 0 and Sunday is 6: Sunday gives
            // (0+6)%7 = 6.
            return ((((int)now.DayOfWeek) + 6) % 7);
        }

        public static string ToDateHistoryString(this System.DateTime datetime)
        {
            return datetime.ToString("dd MMMM yyyy", System.Globalization.CultureInfo.CurrentCulture) ?? "";
        }

        /// <summary>
        /// Built on the first call and reused afterward, so it keeps the time pattern of the
        /// culture that was current at that first call.
        /// </summary>
        private static string _longTimePatternFff = string.Empty;
        public static string ToDateTimeMsString(this System.DateTime datetime)
        {
            if (string.IsNullOrEmpty(_longTimePatternFff))
            {
                var culture = CultureInfo.CurrentCulture;
                // Milliseconds go right after the seconds field, so HH:mm:ss becomes HH:mm:ss:fff;
                // a pattern without ss is used unchanged.
                var i = culture.DateTimeFormat.LongTimePattern.IndexOf("ss");
                if (i != -1)
                {
                    _longTimePatternFff = culture.DateTimeFormat.LongTimePattern.Insert(i + 2, ":fff");
                }
                else
                {
                    _longTimePatternFff = culture.DateTimeFormat.LongTimePattern;
                }
            }

            // The date part still follows the short date pattern of the culture current at each
            // call.
            return datetime.ToShortDateString() + " " + datetime.ToString(_longTimePatternFff);
        }

        public static string ToDateTimeString(this System.DateTime datetime)
        {
            return datetime.ToShortDateString() + " " + datetime.ToLongTimeString();
        }

        public static string ToTimeString(this System.DateTime datetime)
        {
            return datetime.ToShortTimeString();
        }

        public static string ToDateString(this System.DateTime datetime)
        {
            return datetime.ToShortDateString();
        }
    }
}
