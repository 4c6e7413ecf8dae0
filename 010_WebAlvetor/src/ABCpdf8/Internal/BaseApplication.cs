/*
 * Holds an external application's process ID, which only subclasses may set, and checks or ends
 * that process through Helpers.
 */
using System;
using Microsoft.Win32;

namespace WebAlvetor.ABCpdf8.Internal
{
	internal class BaseApplication
	{
	    private int _pid = -1;

		public int Pid
		{
			get
			{
				return _pid;
			}
			protected set
			{
				_pid = value;
			}
		}

		public bool IsProcessAlive()
		{
			return WebAlvetor.ABCpdf8.Internal.MSOfficeDetails.Helpers.IsProcessExists(_pid);
		}

		public void Kill()
		{
			// Pid stays -1 until a subclass sets it, so Kill throws instead of acting on zero or
			// negative IDs.
			if (_pid > 0)
			{
				WebAlvetor.ABCpdf8.Internal.MSOfficeDetails.Helpers.KillProcessIfExists(_pid);
			}
			else
			{
				throw new Exception("Could not determine correct process ID for external application.");
			}
		}
	}
}
