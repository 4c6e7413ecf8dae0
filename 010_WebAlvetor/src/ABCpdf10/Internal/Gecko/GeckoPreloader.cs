/*
 * Loads the ABCGecko.dll native library through one shared instance and holds its handle until
 * that instance is finalized, when the library is freed. TryPreload looks in three places in
 * order: the folder of this assembly, an ABCGecko subfolder of the given install directory, then
 * the current directory. It keeps the first library it loads. TryPreload and the finalizer both
 * lock on the instance while they read or change Handle.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using WebAlvetor.ABCpdf10;

namespace WebAlvetor.ABCpdf10.Internal.Gecko
{
	internal sealed class GeckoPreloader
	{
		public static readonly GeckoPreloader Instance = new GeckoPreloader();

		private IntPtr Handle;

		private GeckoPreloader()
		{
		}

		~GeckoPreloader()
		{
			object obj;
			Monitor.Enter(obj = this);
			try
			{
				if (this.Handle != IntPtr.Zero)
				{
					SafePInvoke.FreeLibrary(this.Handle);
				}
				this.Handle = IntPtr.Zero;
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		public void TryPreload(string installDir)
		{
			object obj;
			Monitor.Enter(obj = this);
			try
			{
				// Skips the search once a handle is held, so repeated calls do no work.
				if (!(this.Handle != IntPtr.Zero))
				{
					string[] array = new string[]
					{
						GeckoPreloader.CurrentLocation,
						string.IsNullOrEmpty(installDir) ? null : Path.Combine(installDir, "ABCGecko"),
						Environment.CurrentDirectory
					};
					// A null or empty installDir yields a null entry, which is skipped below.
					foreach (string text in array)
					{
						if (!string.IsNullOrEmpty(text))
						{
							string text2 = Path.Combine(text, "ABCGecko.dll");
							if (FileUtils.FileExists(text2))
							{
								this.Handle = SafePInvoke.LoadLibrary(text2);
								break;
							}
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		private static string CurrentLocation
		{
			get
			{
				Assembly assembly = Assembly.GetAssembly(typeof(GeckoPreloader));
				// CodeBase gives the path the assembly was loaded from; Location is the fallback
				// when that path is not a file on disk.
				Uri uri = new Uri(assembly.CodeBase);
				if (File.Exists(uri.LocalPath))
				{
					return Path.GetDirectoryName(uri.LocalPath);
				}
				return Path.GetDirectoryName(assembly.Location);
			}
		}
	}
}
