/*
 * Auto-forward target given as a DNIS, 0, or as a fax number, 1.
 */
namespace Trace.Common.Transactions
{
    public enum TransactionEventPropertyAutoForwardFaxTypes
    {
        DNIS = 0,
        FaxNumber = 1
    }
}
