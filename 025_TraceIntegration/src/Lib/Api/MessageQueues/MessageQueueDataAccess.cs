/*
 * Reads the message queue tables for callers of the repository interface. GetNextMessage takes the
 * next message from a named queue, turns it into camelCase JSON and then deletes it from the
 * queue. GetQueueNames lists queue ids with their names through Dapper. GetNextMessage does its
 * work synchronously and hands back an already completed task.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

using Dapper;

using Newtonsoft.Json;

using Trace.Common.CustomFields;
using Trace.Common.CustomFields.Models;
using Trace.Common.Queues;

namespace Trace.Integration.Lib.Api.MessageQueues
{
    public class MessageQueueDataAccess : CustomFields.CustomFieldsData.IMessageQueueDataRepository
    {
        private string _connString { get; set; }

        public MessageQueueDataAccess(string connString)
        {
            _connString = connString;
        }

        /// <summary>
        /// A null result means the queue is empty. An unknown queue name or any failure surfaces as
        /// an Exception that carries the queue name and wraps the original error.
        /// </summary>
        public Task<string> GetNextMessage(string messageQueueName)
        {
            try
            {
                var connectionString = _connString;
                
                var queue = MessageQueue.GetMessageQueue(messageQueueName, connectionString);
                
                if (queue == null)
                {
                    // This throw is caught by the catch below and rewrapped, so the caller sees
                    // "Error retrieving message from queue 'x': Message queue 'x' not found".
                    throw new Exception($"Message queue '{messageQueueName}' not found");
                }
                
                var message = queue.ReceiveMessage();

                if (message == null)
                {
                    return Task.FromResult<string>(null); // No messages available
                }

                // Serialize the message to a JSON string using camelCase
                var jsonString = JsonConvert.SerializeObject(message, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Include,
                    DateFormatHandling = DateFormatHandling.IsoDateFormat,
                    ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() // This ensures camelCase
                });

                // Remove the message from the queue once it's been retrieved
                MessageQueue.DeleteMessage(message.MessageId, connectionString);

                return Task.FromResult(jsonString);
            }
            catch (Exception ex)
            {
                // The original exception is kept as InnerException, so its stack trace is not
                // lost.
                throw new Exception($"Error retrieving message from queue '{messageQueueName}': {ex.Message}", ex);
            }
        }
        
        public async Task<Dictionary<int, string>> GetQueueNames()
        {
            // The database and schema are named in full, so the query reads this table whatever
            // default database the connection string sets.
            var query = @"SELECT [MessageQueueId]
      ,[MessageQueueName]
  FROM [aldavo].[dbo].[TraceMessageQueues]
  ORDER BY MessageQueueId";
            using (var conn = new SqlConnection(_connString))
            {
                // Dapper fills the value tuple by column position, so the SELECT must keep the id
                // first and the name second. A repeated id would make ToDictionary throw.
                var results = await conn.QueryAsync<(int id, string name)>(query);
                return results.ToDictionary(x => x.id, x => x.name);
            }
        }
    }
}
