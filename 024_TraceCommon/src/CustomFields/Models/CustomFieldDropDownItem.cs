namespace Trace.Common.CustomFields.Models
{
    /// <summary>
    /// One option of a dropdown or large list field (a row of Custom.SelectValueItems).
    /// </summary>
    public class CustomFieldDropDownItem
    {
        public int SelectValueItemId { get; set; }
        public int FieldID { get; set; }
        public string SelectValue { get; set; }
        public bool IsHidden { get; set; }
    }
}
