/*
 * Reports whether the current process runs in session zero and whether its user profile is a real
 * profile rather than the system profile.
 */
using System;
using System.Diagnostics;
namespace WebAlvetor.ABCpdf8.Internal.MSOfficeDetails
{
	internal static class EnvironmentDiagnostics
	{
		public static bool IsInSessionZero
		{
			get
			{
				return Process.GetCurrentProcess().SessionId == 0;
			}
		}

		public static bool HasLoadUserProfile
		{
			get
			{
                // Any UserProfile path containing SYSTEMPROFILE, in any letter case, counts as no
                // loaded profile.
                return Environment.GetEnvironmentVariable("UserProfile").ToUpperInvariant().Contains("SYSTEMPROFILE") != true;
			}
		}
	}
}
