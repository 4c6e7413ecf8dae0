using System;
using System.Threading.Tasks;
using eDocument.Api.Common;
using eDocument.Core.Web;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Instance
{
    public class SubmitInstanceHandler : IApiService
    {
        public Task Submit(string customerId, ApiUser apiUser, JObject model, bool logIn, string viewerUrl, string paymentId, string signJobToken)
        {
            throw new NotImplementedException();
        }
    }
}
