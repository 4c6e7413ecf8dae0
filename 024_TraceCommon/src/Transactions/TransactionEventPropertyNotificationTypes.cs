/*
 * Notification target: User, 0, or SecGroup, 1.
 */
namespace Trace.Common.Transactions
{
    public enum TransactionEventPropertyNotificationTypes
    {
        User = 0,
        SecGroup = 1
    }
}
