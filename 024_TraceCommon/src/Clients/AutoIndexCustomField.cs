namespace Trace.Common.Clients
{
    /// <summary>
    /// One custom field value captured with an auto-index event.
    /// </summary>
    public class AutoIndexCustomField
    {
        public int AutoIndexCustomFieldId { get; set; }
        public int AutoIndexEventId { get; set; }
        public int CustomFieldId { get; set; }
        public string CustomFieldValue { get; set; }
    }
}
