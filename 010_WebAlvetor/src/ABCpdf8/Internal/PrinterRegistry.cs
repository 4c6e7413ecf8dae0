/*
 * Makes sure the current user's registry lists printers and a default Device, copying them from
 * the .DEFAULT user hive when either is missing, and returns false if any step throws.
 */
using System;
using Microsoft.Win32;
using WebAlvetor.ABCpdf8.Internal.MSOfficeDetails;

namespace WebAlvetor.ABCpdf8.Internal
{
	internal static class PrinterRegistry
	{
        public static bool MakeSureRegistryHasPrinters()
		{
			try
			{
				using (RegistryKey userDevices = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\Devices"),
								   userWindows = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\Windows"))
				{
					// Printers count as present only when the Devices key has at least one value
					// and the Windows key has a non-empty Device string.
					bool hasPrinterAssociated = (userDevices != null) && (userDevices.GetValueNames().Length > 0);
					hasPrinterAssociated = hasPrinterAssociated && (userWindows != null) && !string.IsNullOrEmpty((string)userWindows.GetValue("Device"));
					if (hasPrinterAssociated) return true;
				}
				// Both current-user keys are created if absent, while the .DEFAULT keys are opened
				// read-only.
				using (var userDevices = Helpers.CreateOrOpenForWriting(Registry.CurrentUser, @"Software\Microsoft\Windows NT\CurrentVersion\Devices"))
				using (var userWindows = Helpers.CreateOrOpenForWriting(Registry.CurrentUser, @"Software\Microsoft\Windows NT\CurrentVersion\Windows"))
				using (var defaultDeviceUsers = Registry.Users.OpenSubKey(@".DEFAULT\Software\Microsoft\Windows NT\CurrentVersion\Devices"))
				using (var defaultDeviceWindows = Registry.Users.OpenSubKey(@".DEFAULT\Software\Microsoft\Windows NT\CurrentVersion\Windows"))
				{
					foreach (var deviceValueName in defaultDeviceUsers.GetValueNames())
					{
						// Each copied value keeps its original registry kind.
						userDevices.SetValue(deviceValueName, defaultDeviceUsers.GetValue(deviceValueName), defaultDeviceUsers.GetValueKind(deviceValueName));
					}
					userWindows.SetValue("Device", defaultDeviceWindows.GetValue("Device"));
				}
			}
			catch (Exception)
			{
				// Any failure yields false, including a missing .DEFAULT key, and values that were
				// already copied stay written.
				return false;
			}
			return true;
		}
	}
}
