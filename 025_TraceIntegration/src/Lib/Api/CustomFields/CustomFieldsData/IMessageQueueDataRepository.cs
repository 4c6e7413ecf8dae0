using System.Collections.Generic;
using System.Threading.Tasks;

namespace Trace.Integration.Lib.Api.CustomFields.CustomFieldsData
{
    public interface IMessageQueueDataRepository
    {
        Task<Dictionary<int, string>> GetQueueNames();
        Task<string> GetNextMessage(string messageQueueName);
    }
}
