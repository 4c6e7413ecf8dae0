/*
 * Carries the FTP address, directory and login that FileExporter passes to its upload.
 */
namespace Trace.Integration.Export.Models
{
    public class FtpParameters
    {
        public string FtpAddress { get; set; }
        public string FtpDirectory { get; set; }
        public string FtpUserId { get; set; }
        public string FtpPassword { get; set; }
    }
}
