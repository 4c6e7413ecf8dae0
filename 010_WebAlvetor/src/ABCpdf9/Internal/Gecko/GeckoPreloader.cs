namespace WebAlvetor.ABCpdf9.Internal.Gecko {
	using System;
	using System.IO;
	using System.Reflection;

	/// <summary>
	/// This class allows native libraries in subdirectories to be loaded from a managed assembly launched from a current working directory that isn't the library dir.
	/// </summary>
	internal sealed class GeckoPreloader {
		public static readonly GeckoPreloader Instance = new GeckoPreloader();

		private IntPtr Handle = IntPtr.Zero;

		private GeckoPreloader() { }

		/// <summary>
		/// The handle is freed only when the single instance is collected, which is normally at
		/// process exit.
		/// </summary>
		~GeckoPreloader() {
			lock (this) {
				if (Handle != IntPtr.Zero) {
					SafePInvoke.FreeLibrary(Handle);
				}
				Handle = IntPtr.Zero;
			}
		}

		private static string CurrentLocation {
			get {
				var assemblyL = Assembly.GetAssembly(typeof(GeckoPreloader));
				var uriL = new Uri(assemblyL.CodeBase);
				// CodeBase can point somewhere else when the assembly is shadow-copied; Location
				// is used when that path has no file.
				if (File.Exists(uriL.LocalPath)) {
					return Path.GetDirectoryName(uriL.LocalPath);
				}
				return Path.GetDirectoryName(assemblyL.Location);
			}
		}

		public void TryPreload(string installDir) {
			lock (this) {
				// Once a library is loaded, later calls do nothing, even with a different
				// installDir.
				if (Handle != IntPtr.Zero) {
					return;
				}
				// Searched in this order: the assembly's own folder, the install subfolder, then
				// the working directory. The first folder holding the file wins.
				var locations = new[] {
					CurrentLocation, //bin\Debug\, etc.
					string.IsNullOrEmpty(installDir) ? null : Path.Combine(installDir, "ABCGecko"), //installDir\ABCGecko
					Environment.CurrentDirectory, //. (that is, host dir)
				};
				foreach (var loc in locations) {
					if (!string.IsNullOrEmpty(loc)) {
						var dll = Path.Combine(loc, "ABCGecko.dll");
						if (FileUtils.FileExists(dll)) {
							// If LoadLibrary fails, the search still stops here and Handle stays
							// zero, so a later call tries again.
							Handle = SafePInvoke.LoadLibrary(dll);
							break;
						}
					}
				}
			}
		}
	}
}
