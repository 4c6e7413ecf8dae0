using System.Collections.Generic;
using Newtonsoft.Json;
using Trace.Common.EventActions;
using Trace.Common.Queues.Messages;
using Xunit;

namespace Trace.Common.Tests
{
    public class QueueMessageTests
    {
        [Fact]
        public void SystemEventMessageKeepsItsPropertiesByName()
        {
            // The shape EventActionEngine queues for a changed custom field.
            var message = new EventMessage
            {
                Trigger = EventTrigger.CustomFieldValueChanged,
                Properties = new Dictionary<EventProperty, string>
                {
                    { EventProperty.TrackingNumber, "4711" },
                    { EventProperty.CustomFieldId, "12" },
                    { EventProperty.CurrentValue, "Urgent" }
                }
            };

            var json = JsonConvert.SerializeObject(message);
            var read = JsonConvert.DeserializeObject<EventMessage>(json);

            Assert.Contains(@"""CustomFieldId"":""12""", json);
            Assert.Equal(EventTrigger.CustomFieldValueChanged, read.Trigger);
            Assert.Equal("Urgent", read.Properties[EventProperty.CurrentValue]);
        }

        [Fact]
        public void EmailMessageBodyListsTheCoversheet()
        {
            var message = new EmailMessage { Coversheet = new EmailMessageBody { IsMessageSelected = true, To = "Ward 3", Subject = "Results", Notes = null } };
            var read = JsonConvert.DeserializeObject<EmailMessage>(JsonConvert.SerializeObject(message));

            var body = read.GetMessageBody();
            Assert.Contains("To: Ward 3", body);
            Assert.Contains("Subject: Results", body);
            Assert.Contains("Notes: " + System.Environment.NewLine, body);

            read.Coversheet.IsMessageSelected = false;
            Assert.Equal(string.Empty, read.GetMessageBody());
        }
    }
}
