namespace Trace.Common.Clients
{
    /// <summary>
    /// Raised with the result of one finished upload.
    /// </summary>
    public delegate void FileUploadCompletedEventHandler(FileUploadResult uploadResult);
}
