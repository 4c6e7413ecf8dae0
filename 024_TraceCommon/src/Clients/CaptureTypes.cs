/*
 * Ways content was captured, numbered implicitly from 0, with Unknown last.
 */
namespace Trace.Common.Clients
{
    public enum CaptureTypes
    {
        Printed,
        Browse,
        Recording,
        ScreenRegion,
        CopyPaste,
        PrintScreen,
        Unknown
    }
}
