using System;
using eDocument.Core.Model;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Instance
{
    /// <summary>
    /// The attachments a posted model carries with it: "attachments": { attachment id: base64 }; a field's is the
    /// one its value names.
    /// </summary>
    public class MapAttachmentRepository : IAttachmentRepository
    {
        private readonly JObject _json;

        public MapAttachmentRepository(JObject json)
        {
            _json = json;
        }

        public byte[] GetBinary(Guid instanceId, string fieldId)
        {
            string attachmentId = (string)_json?["fields"]?[fieldId]?["value"]?["v"];
            string base64 = string.IsNullOrEmpty(attachmentId) ? null : (string)_json["attachments"]?[attachmentId];
            return base64 == null ? null : Convert.FromBase64String(base64);
        }
    }
}
