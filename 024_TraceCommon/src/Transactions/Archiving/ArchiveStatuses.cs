/*
 * Archive states of a transaction, from NotArchived, value 0, to Hold, NoFiles and Error.
 */
namespace Trace.Common.Transactions.Archiving
{
    public enum ArchiveStatuses
    {
        NotArchived = 0,
        Archived = 1,
        Hold = 2,
        NoFiles = 3,
        Error = 4
    }
}
