using System;
using System.IO;
using System.IO.Abstractions;
using System.Net;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Instance;
using eDocument.Api.Core.Handlers.Vapour;
using eDocument.Model;

namespace eDocument.Api.Core.Handlers.Vault
{
    /// <summary>An attachment of a pending process, for its Vapour agent, as it is stored.</summary>
    public class DownloadAttachmentHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IFileSystem _fileSystem;

        public DownloadAttachmentHandler(IDbFactory dbFactory, IConfigurationSettings configurationSettings, IFileSystem fileSystem)
        {
            _dbFactory = dbFactory;
            _configurationSettings = configurationSettings;
            _fileSystem = fileSystem;
        }

        /// <summary>The file "{instance id}_{attachment id}" of the attachment folder; 404 when there is none.</summary>
        public Stream DownloadAttachment(string pendingProcessId, string attachmentId, string apiToken)
        {
            Guid instanceId;
            using (EdocContext db = _dbFactory.CreateDbContext())
                instanceId = Delivery.Load(db, new Guid(pendingProcessId), apiToken).Instance.Id;
            string path = _configurationSettings.AttachmentRepositoryFolder + "/" + LocalFilenameMultipartFormDataStreamProvider.GetFileName(instanceId, attachmentId);
            if (!_fileSystem.File.Exists(path))
                throw new ApiException(HttpStatusCode.NotFound, $"Fant ikke vedlegget {attachmentId}.");
            return _fileSystem.File.OpenRead(path);
        }
    }
}
