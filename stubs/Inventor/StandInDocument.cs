// Stand-in for the documents of Inventor and of its Apprentice server, which are not on this machine.
// A document here is a text file of "name=value" lines: "type=drawing" (or part, ...) and one
// "sheet=WIDTHxHEIGHT" line per sheet, in sheet order; its page count is its number of sheets (at
// least 1). Printing writes a record of the job to the folder named by the setting PrintFolder in the
// stand-in's own .dll.config. This file is compiled into stubs/Inventor and stubs/InventorApprentice.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;

namespace InventorStandIn {
    internal class StandInDocument {
        public readonly string FullFileName;
        public readonly string TypeName = "";
        public readonly List<double[]> Sheets = new List<double[]>();

        /// <summary>
        /// Reads the document file; a missing file throws FileNotFoundException.
        /// </summary>
        public StandInDocument(string path) {
            FullFileName = Path.GetFullPath(path);
            foreach (string line in File.ReadAllLines(FullFileName)) {
                int eq = line.IndexOf('=');
                if (eq < 0) {
                    continue;
                }
                string name = line.Substring(0, eq).Trim().ToLower();
                string value = line.Substring(eq + 1).Trim();
                if (name == "type") {
                    TypeName = value;
                } else if (name == "sheet") {
                    Sheets.Add(value.Split('x').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray());
                }
            }
        }

        public int PageCount {
            get { return Math.Max(1, Sheets.Count); }
        }

        /// <summary>
        /// "drawing" gives kDrawingDocumentObject, "part" kPartDocumentObject, and so on; a type the
        /// enum lacks gives kUnknownDocumentObject.
        /// </summary>
        public T DocumentType<T>(T unknown) where T : struct {
            T type;
            return Enum.TryParse("k" + TypeName + "DocumentObject", true, out type) ? type : unknown;
        }

        /// <summary>
        /// Writes one job: the settings the caller made, the sheets printed (first to last, 0 for all)
        /// and the page count per copy. Returns the record's path.
        /// </summary>
        public string Print(PrintSettings settings, int firstSheet, int lastSheet) {
            int pages = PageCount;
            if (firstSheet > 0) {
                pages = Math.Max(0, Math.Min(lastSheet, PageCount) - Math.Max(firstSheet, 1) + 1);
            }

            string dll = typeof(StandInDocument).Assembly.Location;
            KeyValueConfigurationElement setting = ConfigurationManager.OpenExeConfiguration(dll).AppSettings.Settings["PrintFolder"];
            string folder = Path.Combine(Path.GetDirectoryName(dll), setting == null ? "printed" : setting.Value);
            Directory.CreateDirectory(folder);

            string record;
            int n = 1;
            do {
                record = Path.Combine(folder, Path.GetFileNameWithoutExtension(FullFileName) + "-" + n++ + ".txt");
            } while (File.Exists(record));

            List<string> lines = new List<string> { "document=" + FullFileName };
            lines.AddRange(settings.Select(s => s.Key + "=" + s.Value));
            lines.Add("sheets=" + (firstSheet > 0 ? firstSheet + "-" + lastSheet : "all"));
            lines.Add("pages=" + pages);
            File.WriteAllLines(record, lines);
            return record;
        }
    }

    /// <summary>
    /// The settings a print manager was given, in the order they were made.
    /// </summary>
    internal class PrintSettings : Dictionary<string, object> {
        public T Get<T>(string name) {
            object value;
            return TryGetValue(name, out value) ? (T)value : default(T);
        }
    }
}
