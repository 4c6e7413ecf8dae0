/*
 * Describes a dashboard widget: its identifier, display name, type, extra data, grid filter,
 * client configuration, and whether it appears in lists.
 */
namespace Trace.Clients.Tracker.Dashboard
{
    public class Widget
    {
        public string Identifier { get; set; }
        public string DisplayName { get; set; }
        public string Type { get; set; }
        public string ExtraData { get; set; }
        public string GridFilter { get; set; }
        public string ClientConfiguration { get; set; }
        public bool ShowInList { get; set; }
    }
}
