using System;
using System.IO;
using System.IO.Abstractions;
using eDocument.Api.Common;
using eDocument.Core.Model;
using eDocument.Integration.DifiSignering;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Instance
{
    /// <summary>
    /// The attachments of the stored instances, as the upload providers keep them. A field's attachment is the one
    /// its value names; it is read encrypted when the model's meta "encryptAttachments" is "true", with the key of
    /// its meta "encryptionKey".
    /// </summary>
    public class AttachmentRepository : IAttachmentRepository, IApiService
    {
        public const string EncryptAttachmentsMeta = "encryptAttachments";
        public const string EncryptionKeyMeta = "encryptionKey";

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
            CoreModel model = _coreModelRepository.GetCoreModelAsObject(instanceId, ApplyTasks.True);
            string attachmentId = model?.GetValue(fieldId);
            if (string.IsNullOrEmpty(attachmentId)) return null;

            string path = _configurationSettings.AttachmentRepositoryFolder + "/" + LocalFilenameMultipartFormDataStreamProvider.GetFileName(instanceId, attachmentId);
            if (!_fileSystem.File.Exists(path)) return null;
            byte[] data = _fileSystem.File.ReadAllBytes(path);

            model.Meta.TryGetValue(EncryptAttachmentsMeta, out string encrypted);
            model.Meta.TryGetValue(EncryptionKeyMeta, out string key);
            if (encrypted != "true") return data;
            if (string.IsNullOrWhiteSpace(key)) throw new Exception("Encryption enabled, but no encryptionKey found in model.");
            using (var output = new MemoryStream())
            {
                using (Stream decrypted = ApiUtilities.GetDecryptStream(new MemoryStream(data), instanceId, key))
                    decrypted.CopyTo(output);
                return output.ToArray();
            }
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
