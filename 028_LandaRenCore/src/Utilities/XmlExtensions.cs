using System.Xml;
using System.Xml.Linq;

namespace LandaRen.Core.Utilities
{
    public static class XmlExtensions
    {
        /// <summary>
        /// The element as an XmlNode of a document of its own, for APIs that take XmlNode.
        /// </summary>
        public static XmlNode GetXmlNode(this XElement element)
        {
            var document = new XmlDocument();
            using (var reader = element.CreateReader())
            {
                document.Load(reader);
            }

            return document.DocumentElement;
        }
    }
}
