/*
 * Assignment target: a user, 0, or a team, 1.
 */
namespace Trace.Common.Transactions
{
    public enum TransactionEventPropertyAssignmentTypes
    {
        User = 0,
        Team = 1
    }
}
