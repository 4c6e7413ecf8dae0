/*
 * Mutable holder pairing a local path and content type with an attempt count, response bytes and a
 * detected encoding.
 */
using System.Text;

namespace WebAlvetor.ABCpdf14.Internal
{
    internal sealed class WebFile
    {
        public WebFile() : this(string.Empty) { }
        public WebFile(string path)
            => LocalPath = path;

        public string LocalPath = string.Empty;
        public string ContentType = string.Empty;
        public short DownloadAttempts = 1;

        public byte[] ResponseBytes;
        public Encoding DetectedEncoding;
    }
}
