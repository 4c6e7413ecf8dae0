using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using eDocument.Api.Common;
using eDocument.Core.Applicative;
using eDocument.Core.Web.Util;

namespace eDocument.Api.Core.Handlers.Resources
{
    /// <summary>
    /// The texts of a template version: the designer writes one .resx per culture to the resource folder, named
    /// "{template id}#{version id}_{culture}.resx".
    /// </summary>
    public class GetResourcesHandler : IApiService
    {
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IFileSystem _fileSystem;

        public GetResourcesHandler(IConfigurationSettings configurationSettings, IFileSystem fileSystem)
        {
            _configurationSettings = configurationSettings;
            _fileSystem = fileSystem;
        }

        public List<CultureResource> Get(Guid templateVersionId)
        {
            var resources = new List<CultureResource>();
            string folder = _configurationSettings.ResourceFolder;
            if (!_fileSystem.Directory.Exists(folder)) return resources;

            string marker = "#" + templateVersionId + "_";
            foreach (string file in _fileSystem.Directory.GetFiles(folder, "*" + marker + "*.resx").OrderBy(f => f, StringComparer.Ordinal))
            {
                string name = _fileSystem.Path.GetFileNameWithoutExtension(file);
                string culture = name.Substring(name.IndexOf(marker, StringComparison.OrdinalIgnoreCase) + marker.Length);
                using (Stream stream = _fileSystem.File.OpenRead(file))
                    resources.Add(new CultureResource(culture, ResxFile.Read(stream)));
            }
            return resources;
        }
    }
}
