/*
 * Holds a name and description for an event action output.
 */
namespace Trace.Common.EventActions
{
    public class EventActionOutput
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
