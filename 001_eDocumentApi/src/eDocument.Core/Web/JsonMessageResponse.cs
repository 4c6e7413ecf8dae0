namespace eDocument.Core.Web
{
    /// <summary>A message answered to the client as a JSON object ({"Message": ...}) rather than a bare value.</summary>
    public class JsonMessageResponse<T>
    {
        public JsonMessageResponse(T message)
        {
            Message = message;
        }

        public T Message { get; }
    }
}
