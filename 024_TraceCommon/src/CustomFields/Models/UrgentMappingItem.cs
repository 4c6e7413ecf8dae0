namespace Trace.Common.CustomFields.Models
{
    /// <summary>
    /// A field value that marks a record urgent, with the hours allowed before it is late.
    /// </summary>
    public class UrgentMappingItem
    {
        public int FieldID { get; set; }
        public string FieldValue { get; set; }
        public int? AllowedHours { get; set; }
    }

    /// <summary>
    /// An urgent mapping as set for one team.
    /// </summary>
    public class UrgentMappingTeamItem
    {
        public string TeamID { get; set; }
        public int FieldID { get; set; }
        public string FieldValue { get; set; }
        public int? AllowedHours { get; set; }
    }
}
