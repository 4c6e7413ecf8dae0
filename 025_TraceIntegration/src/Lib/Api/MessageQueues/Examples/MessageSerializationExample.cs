/*
 * A console demonstration of how queue messages serialize with Json.NET, using the same settings
 * MessageQueueDataAccess uses: nulls included, ISO dates and camelCase names. It serializes a base
 * Message, then a private subclass, so derived properties appear beside the base ones. It then
 * deserializes the subclass JSON back to show the round trip. Priority has no string-enum
 * converter, so it is written as its number, with High as 3.
 */
using System;
using Newtonsoft.Json;
using Trace.Common.Queues;

namespace Trace.Integration.Lib.Api.MessageQueues.Examples
{
    public static class MessageSerializationExample
    {
        /// <summary>
        /// Writes only to the console and returns nothing. The second message uses DateTime.Now, so
        /// its dates differ on every run.
        /// </summary>
        public static void DemonstrateMessageSerialization()
        {
            // Create a base message
            var baseMessage = new Message
            {
                MessageId = 123,
                MessageQueueId = 456,
                Body = "{\"subject\":\"Test Email\",\"body\":\"This is a test message\",\"isHtml\":false}",
                TimeToLive = 3600,
                DateQueued = new DateTime(2023, 12, 1, 10, 30, 0),
                DateDequeued = new DateTime(2023, 12, 1, 10, 35, 0)
            };

            // Serialize the base message
            var json = JsonConvert.SerializeObject(baseMessage, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Include,
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() // This ensures camelCase
            });

            // The first message's DateQueued prints as "2023-12-01T10:30:00" with no offset,
            // because that DateTime was built without a Kind.
            Console.WriteLine("Base Message serialization:");
            Console.WriteLine(json);
            Console.WriteLine();

            // Create an extended message (simulating EmailMessage)
            var extendedMessage = new ExtendedMessage
            {
                MessageId = 789,
                MessageQueueId = 101,
                Body = "{\"customData\":\"test data\"}",
                TimeToLive = 7200,
                DateQueued = DateTime.Now,
                DateDequeued = DateTime.Now.AddMinutes(5),
                Priority = MessagePriority.High,
                Category = "Email",
                RetryCount = 3
            };

            // Serialize the extended message
            var extendedJson = JsonConvert.SerializeObject(extendedMessage, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Include,
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() // This ensures camelCase
            });

            // Priority, Category and RetryCount appear in this output only because the runtime
            // type being serialized is ExtendedMessage.
            Console.WriteLine("Extended Message serialization (includes base + derived properties):");
            Console.WriteLine(extendedJson);
            Console.WriteLine();

            // Show deserialization
            var deserializedExtended = JsonConvert.DeserializeObject<ExtendedMessage>(extendedJson);
            // Priority is read back from the number 3 and prints here as "High", because string
            // interpolation uses the enum's name.
            Console.WriteLine($"Deserialization successful: MessageId={deserializedExtended.MessageId}, Priority={deserializedExtended.Priority}");
        }

        // Example extended message class
        private class ExtendedMessage : Message
        {
            /// <summary>
            /// Serialized as an integer, so changing the numeric values below would change how
            /// stored JSON reads back.
            /// </summary>
            public MessagePriority Priority { get; set; }
            public string Category { get; set; }
            public int RetryCount { get; set; }
        }

        // Example enum
        private enum MessagePriority
        {
            /// <summary>
            /// Numbering starts at 1, so a JSON object without priority deserializes to 0, which
            /// matches no named member.
            /// </summary>
            Low = 1,
            Normal = 2,
            High = 3
        }
    }
}
