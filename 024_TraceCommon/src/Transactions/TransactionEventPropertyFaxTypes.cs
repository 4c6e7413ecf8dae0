/*
 * Fax target given as a destination code, 0, or as a fax number, 1.
 */
namespace Trace.Common.Transactions
{
    public enum TransactionEventPropertyFaxTypes
    {
        DestinationCode = 0,
        FaxNumber = 1
    }
}
