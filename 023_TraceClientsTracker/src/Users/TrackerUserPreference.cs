namespace Trace.Clients.Tracker.Users
{
    /// <summary>
    /// A Tracker user preference; each is stored under its member name.
    /// </summary>
    public enum TrackerUserPreference
    {
    }
}
