/*
 * Holds one downloaded resource: its bytes, content type, an optional detected encoding that
 * SaveToFile decodes with, its output path (relative or absolute), and the attempt counter
 * UrlExplorer raises on each retry.
 */
using System.Text;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal sealed class WebFile
    {
        internal const string HTM = ".htm";
        internal const string HTML = ".html";
        internal const string TXT = ".txt";
        internal const string MHT = ".mht";

        public byte[] ResponseBytes;
        public System.Text.Encoding DetectedEncoding;
        public string LocalPath = "";
        public string ContentType = "";
        public short DownloadAttempts = 1; // Current download attempt NUMBER

        public WebFile(string path)
        {
            LocalPath = path;
        }


        public WebFile()
            : this("")
        {
        }
    }
}
