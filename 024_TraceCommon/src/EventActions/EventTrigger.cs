/*
 * Event triggers; a custom field value change, value 1, is the only one.
 */
namespace Trace.Common.EventActions
{
    public enum EventTrigger
    {
        CustomFieldValueChanged = 1
    }
}
