using System;
using eDocument.Server.Model.Responses;

namespace eDocument.Core.Web
{
    /// <summary>The JSON body of a failed answer.</summary>
    public class JsonStatusResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }

        public static JsonStatusResponse FromException(Exception exception)
        {
            return new JsonStatusResponse { IsSuccess = false, Message = exception.Message };
        }

        public static JsonStatusResponse FromResponse(IResponse response)
        {
            return new JsonStatusResponse { IsSuccess = response.IsSuccess, Message = response.Message };
        }
    }
}
