/*
 * Kinds of event action parameter, numbered 1 to 7, from custom fields to transaction subtypes.
 */
namespace Trace.Common.EventActions
{
    public enum EventActionParameterType
    {
        CustomField = 1,
        CustomFieldValue = 2,
        TrackingNumber = 3,
        Integer = 4,
        TimeUnit = 5,
        TransactionType = 6,
        TransactionSubType = 7

        
    }
}
