/*
 * Holds the settings for a file-access policy: an enforcement mode, an ordered list of path and
 * pattern rules each marked Allow or Deny, and a log string. A new instance starts with
 * enforcement None and a preset list. That list allows the temporary and Chrome placeholder
 * directories, system-root DLL and ICM files, fonts, the user's AppData and named pipes, and
 * denies four text-like extensions under the system root. Each Rule can write itself out as one
 * semicolon-separated line.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Principal;
using WebAlvetor.ABCpdf11;

namespace WebAlvetor.ABCpdf11.Internal
{
	sealed class HtmlFireShieldOptions
	{
		// Defines type of FireShield used
        public enum Enforcement
		{ 
			None,
			Deny,
			Mask,
			Log
		}
		public enum AccessType
		{
			Allow,
			Deny
		}
		public Enforcement Policy;
		public System.Collections.Generic.List<Rule> Rules;
        public String Log;

		public HtmlFireShieldOptions()
		{
			Policy = Enforcement.None;
			Rules = new System.Collections.Generic.List<Rule>();
			// allow the ABCTEMP and ABCCHROME directories
			Rules.Add(new Rule("%ABCTEMP%\\", "*", AccessType.Allow));
			Rules.Add(new Rule("%ABCCHROME%\\", "*", AccessType.Allow));
			// allow system dll, icm and font files; block HTML, text, log and xml files.
			Rules.Add(new Rule("%SYSTEMROOT%\\", "*.dll", AccessType.Allow));
			Rules.Add(new Rule("%SYSTEMROOT%\\", "*.icm", AccessType.Allow));
			Rules.Add(new Rule("%SYSTEMROOT%\\Fonts\\", "*.*", AccessType.Allow));
			Rules.Add(new Rule("%SYSTEMROOT%\\", "*.htm", AccessType.Deny));
			Rules.Add(new Rule("%SYSTEMROOT%\\", "*.txt", AccessType.Deny));
			Rules.Add(new Rule("%SYSTEMROOT%\\", "*.log", AccessType.Deny));
			Rules.Add(new Rule("%SYSTEMROOT%\\", "*.xml", AccessType.Deny));
			// allow the user's AppData directory and named pipes.
			Rules.Add(new Rule("%USERPROFILE%\\AppData\\", "*", AccessType.Allow));
			Rules.Add(new Rule("\\\\.\\pipe\\", "*", AccessType.Allow));
		}
		public sealed class Rule
		{
			public String Path;
			public String Pattern;
			public AccessType Access;

			public Rule()
				: this("Unspecified", "*", AccessType.Allow)
			{
			}
			public Rule(String path, String pattern, AccessType access)
			{
				Path = path;
				Pattern = pattern;
				Access = access;
			}
			/// <summary>
			/// Produces one newline-terminated record: Rule("%ABCTEMP%\\", "*", Allow) gives
			/// %ABCTEMP%\;*;Allow followed by a newline, so joining several rules gives one line
			/// per rule.
			/// </summary>
			public override String ToString()
			{
				return Path + ";" + Pattern + ";" + Access.ToString() + "\n";
			}
		}
	}
}
