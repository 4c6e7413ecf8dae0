// Stands in for the Windows print spooler: a printed job becomes a file in the folder named by
// the PRINTER_OUTPUT_FOLDER setting (environment; the temp folder's "printer-output" without it),
// one sub-folder per printer. Compiled into every stand-in that prints.
using System;
using System.IO;
using System.Linq;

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

        /// <summary>
        /// The TrueType font printed pages are set in: Arial on Windows, DejaVu Sans or the first one
        /// found under /usr/share/fonts elsewhere.
        /// </summary>
        public static string FontFile()
        {
            string[] candidates = { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf"), "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf" };
            string sFont = candidates.FirstOrDefault(File.Exists)
                ?? (Directory.Exists("/usr/share/fonts") ? Directory.EnumerateFiles("/usr/share/fonts", "*.ttf", SearchOption.AllDirectories).FirstOrDefault() : null);
            if (sFont == null)
                throw new FileNotFoundException("No TrueType font found to set the printed pages in.");
            return sFont;
        }
    }
}
