/*
 * Credential kinds numbered implicitly: DataRW 0, FTP 1, RemoteAdmin 2.
 */
namespace LandaRen.Core.Servers
{
	public enum CredentialTypeEnum
	{
		DataRW,
		FTP,
		RemoteAdmin
	}
}
