/*
 * Mark-as-completed target: a user, 0, or a team, 1.
 */
namespace Trace.Common.Transactions
{
    public enum TransactionEventPropertyMarkAsCompletedTypes
    {
        User = 0,
        Team = 1
    }
}
