/*
 * Client application kinds, numbered implicitly from 0 in the order listed.
 */
namespace Trace.Common.Clients
{
    public enum ApplicationTypes
    {
        GaltaTec,
        TVOD,
        ScreenRecording
    }
}
