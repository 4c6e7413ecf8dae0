/*
 * Security transfer target: User 0, Team 1 or SecGroup 2.
 */
namespace Trace.Common.Transactions
{
    public enum TransactionEventPropertySecurityTransferTypes
    {
        User = 0,
        Team = 1,
        SecGroup = 2
    }
}
