using System;
using System.Security;
using System.Security.Permissions;
using System.IO;

namespace WebAlvetor.ABCpdf14.Internal
{
	/// <summary>
	/// Wrapper for the .NET <see cref="T:System.IO.Path"/> class to avoid complications
	/// caused by security checking or the path being too long.
	/// </summary>
	internal static class XPath
	{
		#region DemandWrite/DemandRead

		/// <summary>Makes an absolute path suitable for demanding enhanced save security.</summary>
		/// <param name="path">Path to make absolute.</param>
		/// <returns>Absolute path suitable for demanding enhanced save security.</returns>
		/// <remarks>Actually turns the path into a full path.</remarks>
		[SecuritySafeCritical]
		[FileIOPermission(SecurityAction.Assert, AllFiles = FileIOPermissionAccess.PathDiscovery)]
		public static string GetFullPath(string path)
		{
			try
			{
				// The assert grants PathDiscovery only inside this method, so callers without it
				// can still get an absolute path to demand on.
				return Path.GetFullPath(path);
			}
			// for simplicity, we'll interpret a security exception as saying you don't have
			// sufficient system permissions to read the current directory, therefore any relative
			// paths (without full path info) can't proceed, therefore return without path.
			catch (SecurityException) { }
			// this is also ultimately a security issue, since without full path info the security
			// demand is meaningless, therefore return without path.
			catch (PathTooLongException) { }
			// On failure the input comes back unchanged, so the later demand is made on that
			// string as it stands.
			return path;
		}

		/// <summary>Demands read access to <paramref name="path"/>.</summary>
		/// <param name="path">Path to demand read permissions over.</param>
		public static void DemandRead(ref string path)
		{
			Demand(FileIOPermissionAccess.Read, ref path);
		}

		/// <summary>Demands write access to <paramref name="path"/>.</summary>
		/// <param name="path">Path to demand write permissions over.</param>
		public static void DemandWrite(ref string path)
		{
			Demand(FileIOPermissionAccess.Write, ref path);
		}

		#endregion

		#region Demand

		/// <summary>Requests that access requirements are demanded on
		/// <paramref name="path"/> when it's finished being converted to absolute.</summary>
		/// <param name="access">Permissions the <paramref name="path"/> should support.</param>
		/// <param name="path">Path to convert to absolute and demand <paramref name="access"/>
		/// permissions over.</param>
		/// <remarks>Relative paths are converted to absolute with this method.</remarks>
		public static void Demand(FileIOPermissionAccess access, ref string path)
		{
			string abs = GetFullPath(path);
			// NoAccess only normalises the path; no demand is made.
			if (access != FileIOPermissionAccess.NoAccess)
			{
				new FileIOPermission(access, abs).Demand();
			}
			// The path is replaced only after the demand returns, so a failed demand leaves the
			// caller's string as it was.
			path = abs;
		}

		#endregion

		#region DemandSpecial

		private static bool DemandSpecial(FileIOPermissionAccess a, ref string p, bool conv)
		{
			// we're duplicating a little bit of functionality that should really be available
			// in the .Net framework, being able to demand on resource paths of the syntax
			// resource://protocol/Example. To do this we need to get the portion of the string
			// that definitely shouldn't be converted to a path (the leadup `type:/') so we can
			// work with directory traversal etc. in the main body of the path.
			int n3 = p.LastIndexOfAny(new char[] {':','\\'});
			if ((n3<=2) || (p[n3]!=':'))
			{
				// With conv set, an ordinary path is only made absolute and no permission is
				// demanded; DemandSpecial still demands.
				if (conv) p = GetFullPath(p);
				else Demand(a, ref p);
				return false;
			}
			// For "abc:/x", n3 is 3, so pp is "abc" and the remainder ":/x" is kept untouched.
			string pp = p.Substring(0, n3);
			Demand(a, ref pp);
			// Make sure we don't unnecessarily alter the Uri - i.e. put a lowercase hostname.
			if (string.CompareOrdinal(pp, 0, p, 0, n3)!=0)
				p = pp + p.Substring(n3);
			return true;
		}

		/// <summary>Demands given access over <paramref name="path"/> and recognises
		/// it as having a special protocol type.</summary>
		/// <param name="access">Permissions the <paramref name="path"/> should support.</param>
		/// <param name="path">Path to demand over.</param>
		/// <returns>True if <paramref name="path"/> was recognised as having a
		/// special protocol, false otherwise. Can ignore this return value, since
		/// <paramref name="access"/> is demanded in either case.</returns>
		/// <remarks>Converts relative paths into absolute with <see cref="M:GetFullPath"/>.</remarks>
		public static bool DemandSpecial(FileIOPermissionAccess access, ref string path)
		{
			return DemandSpecial(access, ref path, false);
		}

		/// <summary>Demands given access over <paramref name="path"/> if it's a <see cref="Uri"/>
		/// with a protocol type different to 'file://'.</summary>
		/// <param name="access">Permissions the <paramref name="path"/> should support.</param>
		/// <param name="path">Path to conditionally demand access over.</param>
		/// <returns>True if <paramref name="path"/> was recognised as having a
		/// special protocol, false otherwise.</returns>
		public static bool DemandIfSpecial(FileIOPermissionAccess access, ref string path)
		{
			return DemandSpecial(access, ref path, true);
		}

		/// <summary>Analogous to <see cref="M:DemandIfSpecial(FileIOPermissionAccess, ref string path)"/>,
		/// except you can specify a <see cref="T:FileMode"/> and <see cref="T:System.IO.FileAccess"/>
		/// instead.</summary>
		public static bool DemandIfSpecial(FileMode mode, FileAccess access, ref string path)
		{
			// we duplicate DemandSpecial here so we can set the demand outside of our method.
			int n3 = path.LastIndexOfAny(new char[] {':','\\'});
			if ((n3<=2)||(path[n3]!=':'))
			{
				path = GetFullPath(path);
				return false;
			}
			// A FileMode outside the cases below leaves NoAccess, and Demand then skips the demand
			// and only makes the prefix absolute.
			FileIOPermissionAccess fa = FileIOPermissionAccess.NoAccess;
			switch (mode)
			{
				// all these modes will cause the file to be truncated to -zero-.
				case FileMode.CreateNew:
				case FileMode.Create:
				case FileMode.Truncate:
					// Every truncating mode needs write; read is added unless the caller asked for
					// write only.
					fa = FileIOPermissionAccess.Write;
					// in this case, use write access it if we don't need to read,
					// otherwise we use read/write.
					if (access != FileAccess.Write)
						fa |= FileIOPermissionAccess.Read;
					break;
				// in these modes we use what access has been asked for.
				case FileMode.Open:
				case FileMode.OpenOrCreate:
					// if access is, say, FileAccess.Write (just like if you need to
					// edit a file but don't care about reading past data), then we
					// don't also demand read permissions. The spec. does
					// not imply this at all, but it's logical assumption.
					switch (access)
					{
						case FileAccess.Read:
							fa = FileIOPermissionAccess.Read;
							break;
						case FileAccess.Write:
							fa = FileIOPermissionAccess.Write;
							break;
						default:
							fa = FileIOPermissionAccess.Read | FileIOPermissionAccess.Write;
							break;
					}
					break;
				// Append demands only append rights, so a caller may extend a file it cannot read
				// or overwrite.
				case FileMode.Append:
					fa = FileIOPermissionAccess.Append;
					break;
			}
			string pp = path.Substring(0, n3);
			Demand(fa, ref pp);
			// Make sure we don't unnecessarily alter the Uri - i.e. put a lowercase hostname.
			if (string.CompareOrdinal(pp, 0, path, 0, n3)!=0)
				path = pp + path.Substring(n3);
			return true;
		}

		#endregion
	}
}
