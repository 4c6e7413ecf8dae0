/*
 * How often a report runs: once, daily, on weekdays, on a day of the week, or on a day of the
 * month.
 */
using System;

namespace Trace.Common.Reporting
{
    public enum ReportScheduleTypes
    {
        RunOnce,
        Daily,
        DailyWeekdayOnly,
        DayOfWeek,
        DayOfMonth
    }
}
