/*
 * Transaction activity event kinds numbered 1 to 8, covering patient changes, list clearing,
 * removal, copying, reconciling and fax sending.
 */
namespace Trace.Common.Indexing
{
    public enum TransactionActivityEventTypes
    {
        AddPatient = 1,
        UpdatePatient = 2,
        DeletePatient = 3,
        ClearFromList = 4,
        RemoveTransaction = 5,
        CopiedFromTransaction = 6,
        ReconcileTransaction = 7,
        FaxSent = 8
    }
}
