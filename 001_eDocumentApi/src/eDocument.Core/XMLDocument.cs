namespace eDocument.Core
{
    public class XMLDocument
    {
        /// <summary>The version written into XML documents; set at start from the DefaultXmlVersion setting.</summary>
        public static string Version { get; set; }
    }
}
