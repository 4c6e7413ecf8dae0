// Stands in for the Windows print spooler: a printed job becomes a file in the folder named by
// the PRINTER_OUTPUT_FOLDER setting (environment; the temp folder's "printer-output" without it),
// one sub-folder per printer. Compiled into every stand-in that prints.
using System;
using System.IO;

namespace System.Printing
{
    internal static class PrinterOutput
    {
        /// <summary>
        /// A new, unused job file path "&lt;folder&gt;/&lt;printer&gt;/&lt;document&gt;-&lt;n&gt;&lt;ext&gt;"; "" is the default printer.
        /// </summary>
        public static string NewJobFile(string sPrinter, string sDocument, string sExt)
        {
            string sFolder = Environment.GetEnvironmentVariable("PRINTER_OUTPUT_FOLDER");
            if (string.IsNullOrEmpty(sFolder))
                sFolder = Path.Combine(Path.GetTempPath(), "printer-output");
            sFolder = Path.Combine(sFolder, string.IsNullOrEmpty(sPrinter) ? "Default" : sPrinter.Replace('\\', '_').Replace('/', '_'));
            Directory.CreateDirectory(sFolder);
            for (int n = 1; ; n++)
            {
                string sFile = Path.Combine(sFolder, Path.GetFileNameWithoutExtension(sDocument) + "-" + n + sExt);
                if (!File.Exists(sFile))
                    return sFile;
            }
        }
    }
}
