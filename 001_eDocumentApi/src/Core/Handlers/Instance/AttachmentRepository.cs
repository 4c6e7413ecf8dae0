using System;
using System.IO.Abstractions;
using eDocument.Api.Common;
using eDocument.Core.Model;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Instance
{
    /// <summary>
    /// The attachments of the stored instances: "{AttachmentRepositoryFolder}/{instance id}_{attachment id}"; a
    /// field's attachment is the one its value names.
    /// </summary>
    public class AttachmentRepository : IAttachmentRepository, IApiService
    {
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IFileSystem _fileSystem;
        private readonly ICoreModelRepository _coreModelRepository;

        public AttachmentRepository(IConfigurationSettings configurationSettings, IFileSystem fileSystem, ICoreModelRepository coreModelRepository)
        {
            _configurationSettings = configurationSettings;
            _fileSystem = fileSystem;
            _coreModelRepository = coreModelRepository;
        }

        /// <summary>The attachment of the field, or null when it has none.</summary>
        public byte[] GetBinary(Guid instanceId, string fieldId)
        {
            string attachmentId = _coreModelRepository.GetCoreModelAsObject(instanceId, ApplyTasks.True)?.GetValue(fieldId);
            if (string.IsNullOrEmpty(attachmentId)) return null;
            string path = _configurationSettings.AttachmentRepositoryFolder + "/" + instanceId + "_" + Uri.EscapeDataString(attachmentId);
            return _fileSystem.File.Exists(path) ? _fileSystem.File.ReadAllBytes(path) : null;
        }
    }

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
