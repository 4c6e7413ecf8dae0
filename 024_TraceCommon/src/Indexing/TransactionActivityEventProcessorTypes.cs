namespace Trace.Common.Indexing
{
    /// <summary>
    /// Records who or what produced an activity event.
    /// </summary>
    public enum TransactionActivityEventProcessorTypes
    {
        TraceUser = 1,
        AutoIndex = 2,
        CopyFromTransaction = 3,
        TraceSystem = 4
    }
}
