/*
 * Carries a file's extension, name and raw bytes as plain properties.
 */
namespace Trace.Integration.Lib.Api.Media
{
    public class FileInformation
    {
        public string Extension { get; set; }
        public string FileName { get; set; }
        public byte[] FileData { get; set; }
    }
}
