/*
 * Declares the one supported operating-system value and a process-handle wrapper that closes its
 * handle with a native CloseHandle call, treating zero and minus one as invalid.
 */
using System;
using System.Security;
using Microsoft.Win32.SafeHandles;
using WebAlvetor.TaskGarden;
using WebAlvetor.TaskGarden.Core;

namespace WebAlvetor.TaskGarden.EnvironmentSpecific
{
	internal enum OperatingSystem
	{
		Windows
	}
}

namespace WebAlvetor.TaskGarden.Windows
{
	[SecurityCritical]
	internal sealed class SafeProcessHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Starts with a zero handle, which counts as invalid, so nothing is closed unless a real
		/// handle is set later.
		/// </summary>
		public SafeProcessHandle()
			: this(IntPtr.Zero, true)
		{
		}

		public SafeProcessHandle(IntPtr handle, bool ownsHandle)
			: base(ownsHandle)
		{
			this.SetHandle(handle);
		}

		[SecurityCritical]
		protected override bool ReleaseHandle()
		{
			return SafePInvoke.CloseHandle(this.handle);
		}
	}
}
