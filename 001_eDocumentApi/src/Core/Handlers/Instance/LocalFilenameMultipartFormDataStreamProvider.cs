using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using eDocument.Integration.DifiSignering;

namespace eDocument.Api.Core.Handlers.Instance
{
    /// <summary>
    /// Writes the file of an upload to the attachment folder as "{instance id}_{attachment id}" (the attachment id
    /// escaped for a file name), so the files of an instance are found by its id.
    /// </summary>
    public class LocalFilenameMultipartFormDataStreamProvider : MultipartFormDataStreamProvider
    {
        public LocalFilenameMultipartFormDataStreamProvider(string rootPath, int bufferSize, Guid instanceId, string attachmentId)
            : base(rootPath, bufferSize)
        {
            InstanceId = instanceId;
            AttachmentId = attachmentId;
        }

        public Guid InstanceId { get; }
        public string AttachmentId { get; }

        /// <summary>The name the file had on the user's machine, or null.</summary>
        public string OriginalFileName => FileData.FirstOrDefault()?.Headers.ContentDisposition?.FileName?.Trim('"');

        public override string GetLocalFileName(HttpContentHeaders headers)
        {
            return GetFileName();
        }

        public string GetFileName()
        {
            return GetFileName(InstanceId, AttachmentId);
        }

        public static string GetFileName(Guid instanceId, string attachmentId)
        {
            return instanceId + "_" + Uri.EscapeDataString(attachmentId);
        }
    }

    /// <summary>Writes the file of an upload encrypted as the documents of a signing job are (<see cref="ApiUtilities.GetCryptoStream"/>).</summary>
    public class EncryptedLocalFilenameMultipartFormDataStreamProvider : LocalFilenameMultipartFormDataStreamProvider
    {
        private readonly string _encryptionKey;

        public EncryptedLocalFilenameMultipartFormDataStreamProvider(string encryptionKey, string rootPath, int bufferSize, Guid instanceId, string attachmentId)
            : base(rootPath, bufferSize, instanceId, attachmentId)
        {
            _encryptionKey = encryptionKey;
        }

        public override Stream GetStream(HttpContent parent, HttpContentHeaders headers)
        {
            Stream stream = base.GetStream(parent, headers);
            // Only the file parts go to a file; the other form fields are kept in memory.
            return stream is FileStream ? ApiUtilities.GetCryptoStream(stream, InstanceId, _encryptionKey) : stream;
        }
    }
}
