using System;
using System.IO.Abstractions;
using eDocument.Api.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eDocument.Core.Template
{
    /// <summary>The forms of the template versions, as the designer saves them: "{TemplateVersionFolder}/{version id}.json".</summary>
    public class TemplateRepository : IApiService
    {
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IFileSystem _fileSystem;

        public TemplateRepository(IConfigurationSettings configurationSettings, IFileSystem fileSystem)
        {
            _configurationSettings = configurationSettings;
            _fileSystem = fileSystem;
        }

        /// <summary>The form JSON of the version, or null when there is none.</summary>
        public JObject GetTemplateJson(Guid templateVersionId)
        {
            string path = string.Format("{0}/{1}.json", _configurationSettings.TemplateVersionFolder, templateVersionId);
            if (!_fileSystem.File.Exists(path)) return null;
            return JObject.Parse(_fileSystem.File.ReadAllText(path), new JsonLoadSettings
            {
                LineInfoHandling = LineInfoHandling.Ignore,
                CommentHandling = CommentHandling.Ignore
            });
        }
    }
}
