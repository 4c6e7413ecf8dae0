/*
 * Groups the temporary, standard, tag and zip file paths for one export; the members are internal,
 * so only this assembly can set or read them.
 */
namespace Trace.Integration.Export.Models
{
    public class ExporterPaths
    {
        internal string TemporaryOutputFilePath { get; set; }

        internal string StandardOutputFilePath { get; set; }

        internal string TemporaryTagFilePath { get; set; }

        internal string StandardTagFilePath { get; set; }

        internal string ZipOutputFilePath { get; set; }
    }
}
