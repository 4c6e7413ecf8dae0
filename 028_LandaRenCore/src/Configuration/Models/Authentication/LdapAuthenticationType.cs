/*
 * Members start at 1, so a zero default matches no named type.
 */
namespace LandaRen.Core.Configuration.Models.Authentication
{
	public enum LdapAuthenticationType
	{
		SecureSSL = 1,
		CleartextSSL = 2,
		CleartextDefault = 3,
		SslTls = 4,
		Negotiate = 5,
		None = 6
	}
}
