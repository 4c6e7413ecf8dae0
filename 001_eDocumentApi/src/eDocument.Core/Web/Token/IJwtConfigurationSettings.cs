namespace eDocument.Core.Web.Token
{
    /// <summary>The cookie that carries the JWT token.</summary>
    public interface IJwtConfigurationSettings
    {
        string JwtCookieName { get; }
        string JwtCookieDomain { get; }
    }
}
