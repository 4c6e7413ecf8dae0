using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace eDocument.Core.Web.Util
{
    /// <summary>The text entries of a .resx file (data elements without a type), by name.</summary>
    public static class ResxFile
    {
        public static Dictionary<string, string> Read(Stream stream)
        {
            var values = new Dictionary<string, string>();
            foreach (XElement data in XDocument.Load(stream).Root.Elements("data").Where(d => d.Attribute("type") == null))
                values[(string)data.Attribute("name")] = (string)data.Element("value") ?? string.Empty;
            return values;
        }
    }
}
