using System.Collections.Generic;
using System.Linq;
using eDocument.Core.Applicative;
using eDocument.DOM;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Resources
{
    /// <summary>The texts of a form in a culture; without resources for that culture, those of the form's first culture.</summary>
    public class GetTemplateResourceHandler
    {
        public JObject Get(string culture, IEnumerable<CultureResource> resources, eDoc form)
        {
            List<CultureResource> list = resources?.ToList() ?? new List<CultureResource>();
            CultureResource resource = CultureResource.Find(list, culture) ?? list.FirstOrDefault();
            return new ConvertToJsonHandler().Convert(resource, form);
        }
    }
}
