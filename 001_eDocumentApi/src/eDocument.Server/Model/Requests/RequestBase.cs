namespace eDocument.Server.Model.Requests
{
    /// <summary>A request to <see cref="CoreService"/>.</summary>
    public abstract class RequestBase
    {
        public string RequestID { get; set; }
        public Credentials Credentials { get; set; }
    }
}
