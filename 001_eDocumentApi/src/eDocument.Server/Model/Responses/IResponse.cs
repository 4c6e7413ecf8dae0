namespace eDocument.Server.Model.Responses
{
    /// <summary>The outcome of a server request: success, or the message of the failure.</summary>
    public interface IResponse
    {
        bool IsSuccess { get; }
        string Message { get; }
    }

    public abstract class ResponseBase : IResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }
}
