using System;

namespace eDocument.Api.Core.Handlers.Resources
{
    public class ResourceHandler
    {
        public static string NormalizeCulture(string culture)
        {
            throw new NotImplementedException();
        }
    }
}
