using System;

namespace LandaRen.Core.Utilities
{
    public static class DateUtilities
    {
        public static DateTime GetStartOfMonth(int month, int year)
        {
            return new DateTime(year, month, 1);
        }

        /// <summary>
        /// Midnight at the start of the given day; the kind of the date is kept.
        /// </summary>
        public static DateTime GetStartOfDay(this DateTime date)
        {
            return date.Date;
        }

        /// <summary>
        /// Midnight of the first day of the quarter that holds today.
        /// </summary>
        public static DateTime GetStartOfCurrentQuarter()
        {
            var today = DateTime.Today;
            var quarter = (QuartersEnum)((today.Month - 1) / 3 + 1);
            return new DateTime(today.Year, ((int)quarter - 1) * 3 + 1, 1);
        }

        /// <summary>
        /// The moment the current quarter ends, which is midnight of the first day of the next
        /// quarter; a range that stops here is read as "before this date".
        /// </summary>
        public static DateTime GetEndOfCurrentQuarter()
        {
            return GetStartOfCurrentQuarter().AddMonths(3);
        }

        /// <summary>
        /// A span of whole days, as in <c>30.Days().Ago()</c>.
        /// </summary>
        public static TimeSpan Days(this int days)
        {
            return TimeSpan.FromDays(days);
        }

        /// <summary>
        /// The local time that lies the span before now.
        /// </summary>
        public static DateTime Ago(this TimeSpan span)
        {
            return DateTime.Now - span;
        }
    }
}
