/*
 * Holds one downloaded resource: its bytes, detected encoding, relative save path, content type
 * and download attempt count.
 */
using System.Text;

namespace WebAlvetor.ABCpdf10.Internal {
    internal sealed class WebFile {
        public byte[] ResponseBytes;
        public Encoding DetectedEncoding;
        public string LocalPath = "";
        public string ContentType = "";
        public short DownloadAttempts = 1;

        public WebFile(string path) { LocalPath = path; }
        public WebFile() : this("") { }
    }
}
