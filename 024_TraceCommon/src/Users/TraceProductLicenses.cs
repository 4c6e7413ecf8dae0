/*
 * Product licenses numbered from 0 in the order listed, with Tracker first.
 */
namespace Trace.Common.Users
{
    public enum TraceProductLicenses
    {
        Tracker = 0,
        TQA,
        GaltaTec,
        TVAR,
        TVOD,
        F2F,
        ScreenRecording
    }
}
