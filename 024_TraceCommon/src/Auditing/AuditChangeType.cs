namespace Trace.Common.Auditing
{
    /// <summary>
    /// The kind of change an audit row records, stored as its number; keep the numbers when adding
    /// members.
    /// </summary>
    public enum AuditChangeType
    {
        FaxForward = 1,
        AssignmentAdd = 2,
        AssignmentDelete = 3,
        PatientAdd = 4,
        PatientUpdate = 5,
        PatientRemove = 6,
        PatientCopy = 7,
        PatientUpdateCustomFields = 8,
        Exported = 9,
        FaxUpdatedOnFileSystem = 10,
        TransactionDelete = 76,
        IndexPatient = 100,
        FaxSplit = 146
    }
}
