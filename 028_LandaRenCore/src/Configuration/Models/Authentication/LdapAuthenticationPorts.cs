/*
 * Default is 389 and TLS is 636, the standard LDAP and LDAPS ports.
 */
namespace LandaRen.Core.Configuration.Models.Authentication
{
	public enum LdapAuthenticationPorts
	{
		Default = 389,
		TLS = 636
	}
}
