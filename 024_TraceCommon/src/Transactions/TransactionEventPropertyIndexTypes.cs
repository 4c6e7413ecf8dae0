/*
 * Index property keys with lower-case names: isIndexPatient 0, accessionCustomFieldID 1.
 */
namespace Trace.Common.Transactions
{
    public enum TransactionEventPropertyIndexTypes
    {
        isIndexPatient = 0,
        accessionCustomFieldID = 1
    }
}
