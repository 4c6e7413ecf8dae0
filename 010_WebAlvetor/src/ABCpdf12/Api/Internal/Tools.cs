using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using WebAlvetor.ABCpdf6.Internal;

namespace WebAlvetor.ABCpdf12.Internal
{
	/// <summary>
	/// Runs the programs that do the page rendering (pdftoppm of poppler-utils) and the HTML layout
	/// (wkhtmltopdf) in a temporary folder of their own.
	/// </summary>
	internal static class Tools
	{
		internal static string NewTempFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "WebAlvetor-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		internal static void DeleteFolder(string dir)
		{
			try { Directory.Delete(dir, true); }
			catch (IOException) { }
			catch (UnauthorizedAccessException) { }
		}

		/// <summary>
		/// Runs the program and waits for it; fails when it cannot start, or when it ends with an
		/// error and leaves no output file behind.
		/// </summary>
		internal static void Run(string program, string package, string arguments, string outputFile)
		{
			ProcessStartInfo psi = new ProcessStartInfo(program, arguments)
			{
				UseShellExecute = false,
				RedirectStandardError = true,
				RedirectStandardOutput = true,
				CreateNoWindow = true
			};
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("QT_QPA_PLATFORM")))
				psi.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
			string error;
			int exitCode;
			try
			{
				using (Process p = Process.Start(psi))
				{
					p.OutputDataReceived += (s, e) => { };
					p.BeginOutputReadLine();
					error = p.StandardError.ReadToEnd();
					p.WaitForExit();
					exitCode = p.ExitCode;
				}
			}
			catch (Win32Exception ex)
			{
				throw PDFException.Create(program + " could not be started (Debian package " + package + "): " + ex.Message, ex);
			}
			if (!File.Exists(outputFile))
				throw PDFException.Create(program + " failed with exit code " + exitCode + ": " + error.Trim());
		}

		internal static string Quote(string arg)
		{
			return "\"" + arg.Replace("\"", "\\\"") + "\"";
		}
	}
}
