/*
 * Loads a WordGlue assembly at runtime through reflection and uses its Doc type to render a Word
 * file into a Doc. WordGlueUtils builds one shared instance on first use, which searches for the
 * assembly and keeps it only if its version is new enough. WordGlueDoc resolves the type through
 * that instance and binds Render and Dispose by name, and Read wraps one render in a using block
 * so the document is always disposed.
 */
using System;
using System.Drawing;

using WebAlvetor.ABCpdf10.Atoms;
using System.Reflection;

namespace WebAlvetor.ABCpdf10.Internal
{
	internal sealed class WordGlueDoc : IDisposable
	{
		private readonly object _doc;
		private readonly MethodInfo _Render;
		private readonly MethodInfo _Dispose;

		public WordGlueDoc(String path)
		{
			Type WordGlueDoc = WordGlueUtils.GetWordGlueType("WebAlvetor.WordGlue.Doc");
			// GetWordGlueType throws a PDFException before this point if the assembly or the type
			// cannot be found.
			_doc = Activator.CreateInstance(WordGlueDoc, new Object[] { path });
			_Render = WordGlueDoc.GetMethod("Render", new Type[] { typeof(Object) });
			_Dispose = WordGlueDoc.GetMethod("Dispose", new Type[] { });
		}

		public void Render(Object doc)
		{
			_Render.Invoke(_doc, new Object[] { doc });
		}

		public void Dispose()
		{
			_Dispose.Invoke(_doc, new Object[] { });
		}
	}

	internal sealed class WordGlueUtils
	{
		private const string WordGlueAssemblyName = "WebAlvetor\\WordGlue .NET\\WordGlue.dll";

		private static volatile WordGlueUtils _instance = null;
		private System.Reflection.Assembly _WordGlue;

		public static bool WordGlueInstalled
		{
			// The first call runs the search; a failed search is kept too, so later calls return
			// false without searching again.
			get { return GetWordGlue() != null; }	
		}

		public static bool IsWordGlueExtension(string ext)
		{
			switch (ext)
			{
				case "doc":
				case "docx":
					return true;
			}
			return false;
		}

		public static void Read(Doc doc, string path)
		{
			using (WordGlueDoc wgd = new WordGlueDoc(path))
			{
				wgd.Render(doc);
			}
		}

		private static WordGlueUtils GetInstance()
		{
			// Double-checked locking: the barrier makes the fully built instance visible before it
			// is published through the volatile field.
			WordGlueUtils instance = _instance;
			if (instance == null)
			{
				lock (typeof(WordGlueUtils))
				{
					instance = _instance;
					if (instance == null)
					{
						instance = new WordGlueUtils();
						System.Threading.Thread.MemoryBarrier();
						_instance = instance;
					}
				}
			}
			return instance;
		}

		private WordGlueUtils()
		{
			if (_WordGlue == null)
			{
				string name = NSettings.GetPrefString("WordGlueAssemblyPath");
				if (!String.IsNullOrEmpty(name))
				{
					try
					{
						// The configured path is used only if its file name matches WordGlue.dll,
						// ignoring case; any load error falls through to the next source.
						if (String.Compare(System.IO.Path.GetFileName(name), System.IO.Path.GetFileName(WordGlueAssemblyName), StringComparison.OrdinalIgnoreCase) == 0)
						{
							name = XPath.GetFullPath(name);
							_WordGlue = System.Reflection.Assembly.LoadFrom(name);
						}
					}
					catch { }
				}
			}

			if (_WordGlue == null)
			{
				try
				{
					_WordGlue = System.Reflection.Assembly.Load("WordGlue, PublicKeyToken=64185f48e9c192e4");
				}
				catch { }
			}

			if (_WordGlue == null)
			{
				string pf = SafeUtils.Environment_GetFolderPath(Environment.SpecialFolder.ProgramFiles);
				if (pf != null) pf = System.IO.Path.Combine(pf, WordGlueAssemblyName);
				// If the folder is empty, Combine returns just the relative name, so the length
				// test rejects it.
				if (pf != null && pf.Length > WordGlueAssemblyName.Length)
				{
					_WordGlue = TryLoadAssembly(pf);
				}
			}
			if (_WordGlue == null)
			{
				string pf;
				// A 64-bit process next tries the x86 Program Files folder, and a 32-bit process
				// tries the 64-bit one.
				if (IntPtr.Size > 4)
				{
					pf = SafeUtils.Environment_GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
					if (string.IsNullOrEmpty(pf))
					{
						pf = SafeUtils.GetEnvironmentVariable("ProgramFiles(x86)");
					}
				}
				else
				{
					pf = SafeUtils.GetEnvironmentVariable("ProgramW6432");
				}
				if (pf != null) pf = System.IO.Path.Combine(pf, WordGlueAssemblyName);
				if (pf != null && pf.Length > WordGlueAssemblyName.Length)
				{
					_WordGlue = TryLoadAssembly(pf);
				}
			}

			if (_WordGlue != null)
			{
				Version v = _WordGlue.GetName().Version;
				int version = v.Major * 1000 + v.Minor * 100 + v.Build * 10 + v.Revision;
				if (version < 2001) _WordGlue = null;
			}
		}

		private static System.Reflection.Assembly GetWordGlue()
		{
			return GetInstance()._WordGlue;
		}

		public static Type GetWordGlueType(string name)
		{
			System.Reflection.Assembly wordGlue = GetWordGlue();
			if (wordGlue == null) throw PDFException.Create("Unable to load WordGlue.");
			Type result = wordGlue.GetType(name);
			if (result == null) throw PDFException.Create(String.Format("Unable to find WordGlue type {0}.", name));
			return result;
		}

		private static System.Reflection.Assembly TryLoadAssembly(String name)
		{
			try { return System.Reflection.Assembly.LoadFrom(name); }
			catch { }
			return null;
		}
	}
}
