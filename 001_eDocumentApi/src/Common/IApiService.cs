namespace eDocument.Api.Common
{
    /// <summary>
    /// Marks a class the API container registers by itself (as itself and as its interfaces).
    /// </summary>
    public interface IApiService
    {
    }
}
