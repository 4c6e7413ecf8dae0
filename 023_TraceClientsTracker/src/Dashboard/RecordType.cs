namespace Trace.Clients.Tracker.Dashboard
{
    /// <summary>
    /// Record group counted by the dashboard charts; each maps to a flag column of
    /// TransactionTypeDim.
    /// </summary>
    public enum RecordType
    {
        Fax,
        Voice
    }
}
