namespace LandaRen.TraceVoice.Lib.Utilities
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Text;

    using LandaRen.Core.Exceptions;
    using LandaRen.Core.Utilities;

    public class Logging
    {
        private readonly string diagnosticLogFilePath;

        private const long MAX_LOG_SIZE = 800000; // bytes

        /// <summary>
        /// The date is fixed when the field is initialized, so a process running past midnight
        /// keeps writing the first day's file.
        /// </summary>
        public static Logging DiagnosticLog { get; } =
            new Logging(Path.Combine(
                Path.Combine(TraceDirectories.AppDirectory.FullName, "logs"),
                "tvod.diagnostics." + DateTime.Today.ToString("MM-dd-yyyy") + ".json"));

        /// <summary>
        /// A missing LOG_PATH leaves the path null, and FileInfo then throws inside the caught
        /// block, so nothing is logged.
        /// </summary>
        private static readonly Logging LogPathDiagnosticsLog = 
            new Logging(ConfigurationManager.AppSettings["LOG_PATH"]);

        private bool DiagnosticsEnabled => Change.ToBool(ConfigurationManager.AppSettings["DiagnosticsEnabled"], false);

        public static Logging LogPathDiagnosticLog => LogPathDiagnosticsLog;

        private Logging(string diagnosticLogPath)
        {
            this.diagnosticLogFilePath = diagnosticLogPath;
        }

        public static Logging GetLoggingInstance(string path)
        {
            return new Logging(path);
        }

        /// <summary>
        /// diagnosticString is inserted unescaped as a JSON value, so it must already be valid
        /// JSON, such as a quoted string.
        /// </summary>
        public void AddToDiagnosticLog(string diagnosticString)
        {
            var logString = string.Format(
                "{{\"time\": \"{0}\", \"loggedMessage\": {1}}}",
                DateTime.Now,
                diagnosticString);
            this.AddJsonToDiagnosticLog(logString);
        }

        /// <summary>
        /// The file holds one object, {"log": [...]}. Each append relies on the file ending in
        /// exactly "]}".
        /// </summary>
        private void AddJsonToDiagnosticLog(string json)
        {
            if (!this.DiagnosticsEnabled) { return; }

            try
            {
                var file = new FileInfo(this.diagnosticLogFilePath);
                
                // Past 800000 bytes the log moves to its name plus "bak", for example x.json to
                // x.jsonbak, replacing any earlier backup.
                if (file.Exists && file.Length > MAX_LOG_SIZE)
                {
                    var destFileName = Path.Combine(file.DirectoryName + string.Empty, file.Name) + "bak";

                    file.CopyTo(destFileName, true);
                    file.Delete();
                }

                if (!file.Exists)
                {
                    using (StreamWriter initialWriter = file.CreateText())
                    {
                        initialWriter.Write("{\"log\": [");
                        initialWriter.Flush();
                    }

                    using (StreamWriter writer = file.AppendText())
                    {
                        // CR is dropped and LF escaped, so raw line breaks can't split JSON
                        // strings.
                        writer.Write(json.Replace("\r", string.Empty).Replace("\n", "\\n") + "]}");
                        writer.Flush();
                    }
                }
                else
                {
                    using (FileStream writer = file.Open(FileMode.Open))
                    {
                        // Cuts the trailing "]}" so the new entry goes inside the array. Any other
                        // two closing bytes get cut instead.
                        writer.SetLength(writer.Length - 2); // Truncate the closing bracket and brace.
                        writer.Seek(0, SeekOrigin.End);
                        // ASCII turns non-ASCII characters into '?' in appended entries, while the
                        // first entry goes through StreamWriter's UTF-8.
                        var b = Encoding.ASCII.GetBytes("," + json.Replace("\r", string.Empty).Replace("\n", "\\n") + "]}");
                        writer.Write(b, 0, b.Length);
                        writer.Flush();
                    }
                }
            }
            catch
            {
                // Swallow, if we can't write to the log file we don't care.
            }
        }

        public void AddToDiagnosticLog(string method, string action)
        {
            var json = string.Format(
                "{{\"time\": \"{0}\", \"method\": \"{1}\", \"action\": \"{2}\"}}",
                DateTime.Now,
                method,
                action);

            this.AddJsonToDiagnosticLog(json);
        }

        public void AddToDiagnosticLog(string method, string action, string json)
        {
            // Only backslashes are doubled. Quotes stay as they are, because json is placed as a
            // raw JSON value.
            var modifiedJson = json.Replace("\\", "\\\\");
            var logString = string.Format(
                "{{\"time\": \"{0}\", \"method\": \"{1}\", \"action\": \"{2}\", \"data\": {3}}}",
                DateTime.Now,
                method,
                action,
                modifiedJson);
            this.AddJsonToDiagnosticLog(logString);
        }

        public void AddToDiagnosticLog(string method, Exception ex)
        {
            // ex is dereferenced here, outside the swallowing catch, so a null ex throws to the
            // caller.
            var msg = EscapeJsonText(ExceptionHelper.ExceptionAsText(ex));
                
            var logString = string.Format(
                "{{\"time\": \"{0}\", \"method\": \"{1}\", \"action\": \"EXCEPTION\", \"data\": {{\"exception\": \"{2}\" , \"exceptionType\": \"{3}\" , \"fullException\": \"{4}\"}}}}",
                DateTime.Now,
                EscapeJsonText(method),
                EscapeJsonText(ex.Message),
                ex.GetType(),
                msg);

            this.AddJsonToDiagnosticLog(logString);
        }

        private static string EscapeJsonText(string text)
        {
            // Backslashes are escaped first, so the ones added for quotes aren't doubled. For
            // example, a"b\ becomes a\"b\\.
            return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
