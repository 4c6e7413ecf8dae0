using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Newtonsoft.Json;
using Trace.Common.EventActions;
using Trace.Common.Queues.Messages;
using Trace.Common.Transactions.Queues.Models.Query;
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
        public void QueueHistoryMadeByTheSystemHasNoUser()
        {
            // Rows as WorkflowTransactionQueueHistory_Retrieve returns them: a user's move and a system's.
            var table = new DataTable();
            table.Columns.Add("CreatedByTraceSystem", typeof(bool));
            table.Columns.Add("CreatedByTraceUserId", typeof(int));
            table.Rows.Add(false, 7);
            table.Rows.Add(true, DBNull.Value);

            var history = table.CreateDataReader().Parse<WorkflowTransactionHistoryQuery>().ToList();

            Assert.Equal(7, history[0].CreatedByTraceUserId);
            Assert.Null(history[1].CreatedByTraceUserId);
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
