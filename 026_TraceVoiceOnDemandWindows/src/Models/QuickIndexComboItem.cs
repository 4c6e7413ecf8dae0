/*
 * Pairs an integer id with a text value for one list entry.
 */
namespace Trace.VoiceOnDemand.Windows.Models
{
    public class QuickIndexComboItem
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }
}
