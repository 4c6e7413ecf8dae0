namespace Trace.Common.Clients
{
    /// <summary>
    /// Raised with the result of one finished upload.
    /// </summary>
    public delegate void FileUploadCompletedEventHandler(FileUploadResult uploadResult);

    /// <summary>
    /// The server's answer to a file upload, read from the JSON it returns.
    /// </summary>
    public class FileUploadResult
    {
        public System.Guid DocumentId { get; set; }
        public bool Success { get; set; }
    }
}
