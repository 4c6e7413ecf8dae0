namespace eDocument.Core.Web.Filters
{
    /// <summary>Where the API is reached.</summary>
    public interface IEnvironment
    {
        /// <summary>The API's address for the customer.</summary>
        string GetApiUrl(string customerUsername);
    }
}
