using System;
using System.Drawing.Imaging;
using System.IO;
using WebAlvetor.ABCpdf6.Atoms;
using WebAlvetor.ABCpdf6.Objects;
using Microsoft.Win32;
using System.Diagnostics.CodeAnalysis;
using System.Web;

namespace WebAlvetor.ABCpdf6.Internal
{
	/// <summary>
	/// Useful http utilities.
	/// </summary>
	internal class HTTPUtils
	{
		#region Path translation
		private static bool IsMacPath(string inPath) 
		{
			// Here a Mac path is non-empty, does not start with a backslash and has no colon.
			// "folder/file" qualifies; "C:\x" and "\\srv" do not.
			return inPath != null
				&& inPath.Length > 0							// isn't empty
				&& inPath[0] != '\\' 							// doesn't begin with a path separator
				&& inPath.IndexOf(':') < 0;						// doesn't contain a volume separator
		}
		
		private static string MakeMacFileName(string inName)
		{
			//	The MacOS path name protocol permits all characters except
			//	the path separator, unlike Win32 platforms, so a lot need
			//	translation. Swap them with higher characters in the private
			//	Unicode space to make it easier to translate them back.
			
			int i = 0;
			char[]	theName = inName.ToCharArray();
			
			for (i = 0; i < theName.Length; i++)
			{
				switch (theName[i])
				{
					// Each reserved character moves to a fixed code point in the U+F000
					// private-use block, so the translation can be reversed.
					case '\"':	theName[i] =  (char) (0xF000 + 0x20);	break;
					case '*':	theName[i] =  (char) (0xF000 + 0x21);	break;
					case '/':	theName[i] =  (char) (0xF000 + 0x22);	break;
					case '<':	theName[i] =  (char) (0xF000 + 0x23);	break;
					case '>':	theName[i] =  (char) (0xF000 + 0x24);	break;
					case '?':	theName[i] =  (char) (0xF000 + 0x25);	break;
					case '\\':	theName[i] =  (char) (0xF000 + 0x26);	break;
					case '|':	theName[i] =  (char) (0xF000 + 0x27);	break;	
					case (char) 0xF0:
								theName[i] =  (char) (0xF000 + 0x2A);	break;
					case ':':	theName[i] =  (char) (0xF000 + 0x22);	break;
					default:
						// Other control characters shift by 0xF000, so a tab (U+0009) becomes
						// U+F009.
						if (theName[i] < 0x20)
						{
							// convert any other control character into the private space

							theName[i] += (char) 0xF000;
						}
						break;
				}
			}
			
			//	The MacOS protocol isn't supposed to permit a trailing space in
			//	the file or directory name at level 0. In practice it does. But
			//	this does mean a special private glyph is necessary to really
			//	represent one on round trip.
			
			if (i > 0 && theName[i -1] == ' ')
			{
				theName[i - 1] = (char) (0xF000 + 0x28);
			}
			else if (i > 0 && theName[i -1] == '.')
			{
				theName[i - 1] = (char) (0xF000 + 0x29);
			}
			
			return new string(theName);
		}

		private static string MakeSafeFileName(string inName)
		{
			//	The protocol isn't supposed to permit a trailing space in
			//	the file or directory name at level 0. In practice it does.
			//	But it does not permit one prior to either the separator or
			//	the ':' that identifies a device or alias.

			int i = 0;
			char[]	theName = inName.ToCharArray();
			
			for (i = 0; i < theName.Length; i++)
			{
				//	Replace all characters that are not permitted
				//	in a file name element.

				switch (theName[i])
				{
					case '\"':
					case '*':
					case '/':
					case ':':
					case '<':
					case '>':
					case '?':
					case '\\':
					// Reserved and control characters become '_', so "a/b:c?" becomes "a_b_c_".
					case '|':	theName[i] = '_'; break;
					
					default:
						if (theName[i] < 0x20)
						{
							//	This is always an error.

							theName[i] = '_';
						}
						break;
				}
			}

			//	Discard any trailing ' ' or '.' characters as they've no meaning
			//	in a path name element and just confusion in a URL.
			
			for (i = theName.Length - 1; i >= 0; i--)
			{
				if (theName[i] != ' ' && theName[i] != '.')
				{
					break;
				}
			}
			
			return new string(theName, 0, i+1);
		}

		private static string MakeURLSafeFileName(string inName)
		{
			//	Keep lower case letters, digits, '-' and '.'; replace
			//	everything else with '_'.

			char[]	theName = inName.ToCharArray();
			
			// "My File(1).PDF" becomes "my_file_1_.pdf".
			for (int i = 0; i < theName.Length; i++)
			{
				if (IsAlphaNum(theName[i]))
				{
					theName[i] = Char.ToLower(theName[i]);
				} else if (theName[i] != '-' && theName[i] != '.') 
				{
					theName[i] = '_';
				}
			}
			return new string(theName);
		}

		/// <summary>
		/// Only ASCII letters and digits count, so 'é' becomes '_'.
		/// </summary>
		private static bool IsAlphaNum(char inChar)
		{
			if (inChar >= 'a' && inChar <= 'z')
				return true;
			if (inChar >= 'A' && inChar <= 'Z')
				return true;
			if (inChar >= '0' && inChar <= '9')
				return true;
			return false;
		}
		#endregion
	}
}
