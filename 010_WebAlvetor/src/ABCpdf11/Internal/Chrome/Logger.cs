/*
 * Appends formatted messages to the file at _path and does nothing while _path is null. The first
 * message logged deletes any existing file, and a lock on the path string serializes writers.
 */
using System.IO;

namespace WebAlvetor.ABCpdf11.Internal.Chrome {
	class Logger {
		static Logger() {
		}
		
		public static void Log(string msg, params object[] args) {
			if (_path==null) return;
			lock (_path) {
				string[] strArgs = null;
				
				if (args != null) {
					strArgs = new string[args.Length];
					for (int i=0; i<args.Length; i++) {
						strArgs[i] = args[i].ToString();
					}
				}
				
				if (_count++ == 0 && File.Exists(_path)) {
					File.Delete(_path);
				}
				
				string logMsg = string.Format(msg, strArgs);
				using (StreamWriter sw = File.AppendText(_path)) {
					sw.WriteLine(logMsg);
				}
			}
		}
		
		static string _path;
		static int _count;
	}
}
