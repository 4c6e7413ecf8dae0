namespace Trace.Common.CustomFields.Models
{
    /// <summary>
    /// An option chosen for a team's own dropdown list.
    /// </summary>
    public class CustomFieldCustomItem
    {
        public int SelectValueItemId { get; set; }
    }
}
