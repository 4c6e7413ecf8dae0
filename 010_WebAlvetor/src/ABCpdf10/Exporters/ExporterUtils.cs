/*
 * Stateless helpers for the exporters: a scale from rendering resolution, a title with fallback,
 * output-folder preparation, derivation of side-file locations from the output stream, and
 * rectangle normalisation that drops degenerate rects.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.IO;
using WebAlvetor.ABCpdf10.Atoms;
using WebAlvetor.ABCpdf10.Internal;

namespace WebAlvetor.ABCpdf10.Exporters
{
	//
	// ExporterUtils (internal)
	//
	internal static class ExporterUtils
	{
		//
		// Calculate image scale factors
		//
		public static void CalculateDocScale(Doc doc, out double scaleX, out double scaleY)
		{
			// Scale is 72 divided by the dpi, so 144 dpi gives 0.5. The guards skip the division
			// when the quotient would overflow (tiny dpi) or fall below machine epsilon (huge
			// dpi). A zero or negative dpi fails the first guard and leaves the scale at 1.
			scaleX = scaleY = 1.0;
			double dpiX = doc.Rendering.DotsPerInchX;
			if (dpiX != 72.0) if (dpiX < 1.0 ? (dpiX * double.MaxValue > 72.0) : (dpiX * DBL_EPSILON < 72.0)) scaleX = 72.0 / dpiX;
			double dpiY = doc.Rendering.DotsPerInchY;
			if (dpiY != 72.0) if (dpiY < 1.0 ? (dpiY * double.MaxValue > 72.0) : (dpiY * DBL_EPSILON < 72.0)) scaleY = 72.0 / dpiY;
		}

		//
		// Get the document title
		//
		public static bool GetDocumentTitle(Doc inDoc, out string title)
		{
			// An absent or empty Title yields "Unnamed" and false, so callers can tell a real
			// title from the fallback.
			title = inDoc.GetInfo(0, "Title");
			if (title == null || title.Length == 0)
			{
				title = TITLE_UNNAMED;
				return false;
			}
			return true;
		}

		//
		// Creates a folder at the given path if it does not exists. Does nothing if the path is the working directory.
		//
		[SecuritySafeCriticalAttribute]
		[FileIOPermission(SecurityAction.Assert, AllFiles = FileIOPermissionAccess.PathDiscovery)]
		public static void CheckCreateFolder(string folderPath, bool clearIfExists)
		{
			// Comparing full paths keeps the working directory from being created or emptied;
			// clearing removes subfolders recursively, then files.
			if (XPath.GetFullPath(folderPath) != XPath.GetFullPath(Directory.GetCurrentDirectory()))
			{
				if (!Directory.Exists(folderPath))
				{
					Directory.CreateDirectory(folderPath);
				}
				else if (clearIfExists)
				{
					DirectoryInfo dirInfo = new DirectoryInfo(folderPath);
					foreach (DirectoryInfo subdir in dirInfo.GetDirectories()) subdir.Delete(true);
					foreach (FileInfo file in dirInfo.GetFiles()) file.Delete();
				}
			}
		}

		//
		// Determines the absolute and relative save paths, returns the output file path if any
		//
		public static string GetRelativeAndAbsoluteSavePath(Doc inDoc, Stream outputStream, out string absPath, out string relPath)
		{
			// try to extract stream file name
			string streamFilePath = null;
			// With a FileStream on an existing C:\out\report.html and no Folder option, absPath is
			// C:\out\report and relPath is ./report/. A relative Folder img\ gives C:\out\img and
			// ./img/, and a rooted Folder gives a file URI. A non-file stream without Folder gives
			// the working directory and ./. The stream path is returned only if that file exists.
			FileStream fileStream = outputStream as FileStream;
			if (fileStream != null)
			{
				streamFilePath = fileStream.Name;
				if (streamFilePath.Length == 0 || !File.Exists(streamFilePath)) streamFilePath = null;
			}
			// extract folder option and determine absolute path
			string folder = inDoc.SaveOptions.Folder != null && inDoc.SaveOptions.Folder.Length > 0 ? inDoc.SaveOptions.Folder : null;
			if (folder != null && Path.IsPathRooted(folder))
			{
				absPath = folder.TrimEnd('/', '\\');
			}
			else
			{
				absPath = Path.Combine((streamFilePath != null ? Path.GetDirectoryName(streamFilePath) : Directory.GetCurrentDirectory()), (folder != null ? folder.TrimEnd('/', '\\') : (streamFilePath != null ? Path.GetFileNameWithoutExtension(streamFilePath) : "")));
			}
			// determine relative path
			if (folder != null)
			{
				if (Path.IsPathRooted(folder)) relPath = new Uri(absPath).ToString() + "/"; else relPath = "./" + HttpUtils.UrlPathEncode(folder.Replace('\\', '/')) + '/';
			}
			else
				relPath = streamFilePath != null ? "./" + HttpUtils.UrlPathEncode(Path.GetFileNameWithoutExtension(streamFilePath)) + '/' : "./";
			// returned
			return streamFilePath;
		}

		//
		// Check rect
		//
		public static XRect CheckRect(XRect rect)
		{
			// Rects with a negative extent are rebuilt from their sides; null, or thinner than
			// 0.00001 either way, returns null.
			if (rect != null) if (rect.Width < 0 || rect.Height < 0) rect = XRect.FromSides(rect.Left, rect.Top, rect.Right, rect.Bottom);
			if (rect != null) if (rect.Width < 0.00001 || rect.Height < 0.00001) rect = null;
			return rect;
		}
		public static XRect CheckRectEx(XRect rect, out double dX, out double dY)
		{
			// dX and dY report how far CheckRect moved the left and bottom edges.
			double left = rect.Left, bottom = rect.Bottom;
			rect = CheckRect(rect);
			dX = rect.Left - left;
			dY = rect.Bottom - bottom;
			return rect;
		}

		//
		// Constants
		//
		private const string TITLE_UNNAMED    = "Unnamed";
		private const double DBL_EPSILON      = 2.220446049250313e-16;
	}

} // namespace
