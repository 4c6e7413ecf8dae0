/*
 * Properties an event can carry, numbered 1 to 6, including the previous and current values.
 */
namespace Trace.Common.EventActions
{
    public enum EventProperty
    {
        TrackingNumber = 1,
        PatientNumber = 2,
        PreviousValue = 3,
        CurrentValue = 4,
        CustomFieldId = 5,
        CustomFieldValue = 6
    }

}
