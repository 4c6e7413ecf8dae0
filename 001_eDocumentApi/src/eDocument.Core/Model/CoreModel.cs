using System;
using System.Security.Cryptography;
using eDocument.Core.Web;
using Newtonsoft.Json.Linq;

namespace eDocument.Core.Model
{
    /// <summary>The model of a form instance.</summary>
    public class CoreModel
    {
        public static string GetRefIdFromJsonModel(JObject json)
        {
            throw new NotImplementedException();
        }

        public static void VerifySubmitToken(Guid instanceId, JObject model, out ApiUser apiUser, RSACryptoServiceProvider key, string submitToken, DateTime now)
        {
            throw new NotImplementedException();
        }
    }
}
