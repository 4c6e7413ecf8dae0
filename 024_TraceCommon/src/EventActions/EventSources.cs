/*
 * Defines SOURCE_ALL as the one named event source, spelled with a leading exclamation mark.
 */
namespace Trace.Common.EventActions
{
    public static class EventSources
    {
        public const string SOURCE_ALL = "!ALL";
    }
}
