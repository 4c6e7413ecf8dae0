/*
 * Groups a settings object, a Timeout defaulting to 5000 and a PreferDCOMLaunch flag for starting
 * an application.
 */
using System.Security;
using WebAlvetor.Helper;

namespace WebAlvetor.ABCpdf10.Internal.MSOfficeDetails
{
	internal sealed class ApplicationBootOptions
	{
		public readonly ISettings Settings;

		public int Timeout;
		public bool PreferDCOMLaunch;

		public ApplicationBootOptions(ISettings settings)
		{
			this.Settings = settings;
			Timeout = 5000;
		}
	}
}
