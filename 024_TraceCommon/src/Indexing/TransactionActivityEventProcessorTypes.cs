/*
 * Who or what performed a transaction activity event, from a user or HL7 to export, numbered 1 to
 * 8.
 */
namespace Trace.Common.Indexing
{
    public enum TransactionActivityEventProcessorTypes
    {
        TraceUser = 1,
        AutoIndex = 2,
        CopyFromTransaction = 3,
        TraceSystem = 4,
        HL7 = 5,
        Background = 6,
        CustomProcessing = 7,
        Export = 8
    }
}
