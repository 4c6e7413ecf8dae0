/*
 * Stores one user's saved configuration text for one widget, with its own numeric id.
 */
namespace Trace.Clients.Tracker.Dashboard
{
    public class DashboardConfiguration
    {
        public int DashboardConfigId { get; set; }
        public string WidgetId { get; set; }
        public string UserId { get; set; }
        public string ConfigurationData { get; set; }
    }
}
