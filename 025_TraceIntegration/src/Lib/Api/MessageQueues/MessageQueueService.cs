/*
 * Passes calls straight to the message queue repository: listing queue id/name pairs and taking
 * the next message as JSON. Adds no checks, so repository nulls and exceptions reach callers
 * unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Trace.Common.CustomFields;
using Trace.Common.CustomFields.Models;

namespace Trace.Integration.Lib.Api.MessageQueues
{
    public class MessageQueueService
    {
        private CustomFields.CustomFieldsData.IMessageQueueDataRepository _repository { get; set; }

        public MessageQueueService(CustomFields.CustomFieldsData.IMessageQueueDataRepository repository)
        {
            _repository = repository;
        }
        
        public async Task<Dictionary<int, string>> GetMessageQueues()
        {
            return await _repository.GetQueueNames();
        }
        
        public async Task<string> GetNextMessage(string messageQueueName)
        {
            return await _repository.GetNextMessage(messageQueueName);
        }
    }
}
