/*
 * Queue message pairing an event trigger with property values keyed by EventProperty.
 */
using System.Collections.Generic;
using Trace.Common.EventActions;

namespace Trace.Common.Queues.Messages
{
    public class EventMessage
    {
        public EventTrigger Trigger { get; set; }

        public Dictionary<EventProperty, string> Properties { get; set; }
    }
}
