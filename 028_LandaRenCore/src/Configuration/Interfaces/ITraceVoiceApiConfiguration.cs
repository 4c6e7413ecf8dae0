/*
 * Voice API settings; like the client API configuration, it exposes LDAP both as JSON text and as
 * a settable typed object.
 */
using LandaRen.Core.Configuration.Models.Authentication;


namespace LandaRen.Core.Configuration.Interfaces
{
	public interface ITraceVoiceApiConfiguration
	{
		string DebugReceiveFolderPath { get; }
		LdapConfig GlobalLdapConfig { get; set; }
		string GlobalLdapConfigJson { get; }
		bool IsPatientSearchEnforceMinimumFields { get; }
		string UploadFolder { get; }
	}
}
