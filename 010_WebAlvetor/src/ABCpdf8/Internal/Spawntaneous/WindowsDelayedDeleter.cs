/*
 * Deletes a file or directory after a delay by starting a hidden cmd process that waits and then
 * runs del or rd. The method returns without waiting; disposing the Process only releases the
 * handle.
 */
using System.Diagnostics;
using System.IO;
using System.Globalization;

namespace WebAlvetor.ABCpdf8.Internal.Spawntaneous
{
	static class WindowsDelayedDeleter
	{
		public static void Delete(string filename, int numSeconds)
		{
			string arguments;
			if (File.Exists(filename) == true) arguments = "del /q";
			else if (Directory.Exists(filename) == true) arguments = "rd /s /q";
			else throw new FileNotFoundException(filename + " is not a valid file or directory.");

			// The ping sends N echo requests to loopback about a second apart, which delays the
			// delete command that follows.
			string commandline = string.Format(CultureInfo.InvariantCulture, "/c ping 127.0.0.1 -n {0} -w 1000 & {1} \"{2}\"", numSeconds, arguments, filename);

			using (Process process = new Process())
			{
				process.StartInfo.FileName = "cmd";
				process.StartInfo.Arguments = commandline;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.CreateNoWindow = true;
				process.Start();
			}
		}
	}
}
