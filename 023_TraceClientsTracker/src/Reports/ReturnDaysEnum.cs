namespace Trace.Clients.Tracker.Reports
{
    /// <summary>
    /// Report time frames. A time frame below Year is a number of days back; Year and the members
    /// after it select whole periods.
    /// </summary>
    public enum ReturnDaysEnum
    {
        Year = 365,
        OnePreviousQuarter,
        TwoPreviousQuarter
    }
}
