/*
 * Source of a note: a user, 0, or an admin, 1.
 */
namespace Trace.Common.Transactions.Faxes.Notes
{
    public enum NoteSources
    {
        User = 0,
        Admin = 1
    }

    
}
