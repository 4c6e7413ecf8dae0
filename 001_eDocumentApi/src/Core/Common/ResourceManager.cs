using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using eDocument.Core.Web.Util;

namespace eDocument.Api.Core.Common
{
    /// <summary>
    /// The application's global resources of one name: App_GlobalResources/{name}.resx for the neutral culture and
    /// {name}.{culture}.resx for the others.
    /// </summary>
    public class ResourceManager
    {
        public ResourceManager(string name)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_GlobalResources");
            if (!Directory.Exists(folder)) return;

            var resources = new Dictionary<CultureInfo, ResourceSet>();
            foreach (string file in Directory.GetFiles(folder, name + "*.resx"))
            {
                string cultureName = Path.GetFileNameWithoutExtension(file).Substring(name.Length);
                if (cultureName.Length > 0 && cultureName[0] != '.') continue;
                resources[CultureInfo.GetCultureInfo(cultureName.TrimStart('.'))] = new ResourceSet(new ResxReader(file));
            }
            if (resources.Count > 0) Resources = resources;
        }

        /// <summary>Null when there are no resources of this name.</summary>
        public Dictionary<CultureInfo, ResourceSet> Resources { get; }

        /// <summary>The text for the culture, else for its parent cultures, else null.</summary>
        public string Get(string key, CultureInfo culture)
        {
            if (Resources == null) return null;
            for (CultureInfo c = culture; c != null; c = c.Equals(CultureInfo.InvariantCulture) ? null : c.Parent)
            {
                if (Resources.TryGetValue(c, out ResourceSet set) && set.GetString(key) is string value) return value;
            }
            return null;
        }

        private sealed class ResxReader : IResourceReader
        {
            private readonly Hashtable _entries;

            public ResxReader(string file)
            {
                using (Stream stream = File.OpenRead(file))
                    _entries = new Hashtable(ResxFile.Read(stream));
            }

            public IDictionaryEnumerator GetEnumerator() => _entries.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            public void Close()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
