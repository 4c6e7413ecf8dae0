/*
 * Holds the settings for one office conversion: an optional map of named export options, plus a
 * processing timeout that starts at ten minutes. A static factory fills a new ListDictionary with
 * default export options.
 */
using System;
using System.Collections.Specialized;

namespace WebAlvetor.ABCpdf11.Internal
{
    /// <summary>
    /// Instructions for converting office files
    /// </summary>
    internal sealed class OfficeConversionParameters
    {
        public ListDictionary Parameters;

        public TimeSpan ProcessingTimeout;

        public OfficeConversionParameters()
        {
            ProcessingTimeout = TimeSpan.FromMinutes(10);
        }

        /// <summary>
        /// Each call builds a new dictionary, so a caller can change its copy without affecting
        /// other conversions.
        /// </summary>
        public static ListDictionary NewDefaultParameters()
        {
            var parameters = new ListDictionary();
            parameters["UseLosslessCompression"] = true;
            parameters["Quality"] = 90;
            parameters["ReduceImageResolution"] = false;
            parameters["MaxImageResolution"] = 72;
            parameters["UseTaggedPDF"] = true;
            parameters["ExportNotes"] = true;
            parameters["ExportNotesPages"] = false;
            parameters["UseTransitionEffects"] = true;
            parameters["FormsType"] = 0;
            return parameters;
        }
    }
}
