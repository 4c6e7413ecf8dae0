using System.Collections.Generic;
using System.Linq;
using eDocument.Api.Core.Handlers.Resources;

namespace eDocument.Core.Applicative
{
    /// <summary>The texts of a template in one culture, by resource key.</summary>
    public class CultureResource
    {
        public CultureResource(string culture, Dictionary<string, string> values)
        {
            Culture = culture;
            Values = values ?? new Dictionary<string, string>();
        }

        public string Culture { get; }
        public Dictionary<string, string> Values { get; }

        /// <summary>The text of a key, or null.</summary>
        public string Get(string key)
        {
            return key != null && Values.TryGetValue(key, out string value) ? value : null;
        }

        /// <summary>The resources of the culture, else of its language, else null.</summary>
        public static CultureResource Find(IEnumerable<CultureResource> resources, string culture)
        {
            if (resources == null || string.IsNullOrWhiteSpace(culture)) return null;
            string normalized = ResourceHandler.NormalizeCulture(culture);
            List<CultureResource> list = resources.ToList();
            return list.FirstOrDefault(r => ResourceHandler.NormalizeCulture(r.Culture) == normalized)
                ?? list.FirstOrDefault(r => Language(ResourceHandler.NormalizeCulture(r.Culture)) == Language(normalized));
        }

        private static string Language(string culture)
        {
            int dash = culture.IndexOf('-');
            return dash < 0 ? culture : culture.Substring(0, dash);
        }
    }
}
