/*
 * Maps a file path or a bare type name to an exporter for XPS, Word or HTML output. Both public
 * methods first reduce the argument with GetExtension and then compare it without regard to case.
 * HasExporter only reports whether a type is recognised. MakeExporter builds the exporter object
 * and returns null for any type it has no branch for.
 */
using System;

using WebAlvetor.ABCpdf11;
using WebAlvetor.ABCpdf11.Exporters;
using WebAlvetor.ABCpdf11.Internal;
using WebAlvetor.ABCpdf11.Internal.Xps;
using WebAlvetor.ABCpdf11.Internal.Office;
using WebAlvetor.ABCpdf11.Internal.HTML;
using WebAlvetor.ABCpdf11.Internal.WebGL;


namespace WebAlvetor.ABCpdf11.Internal
{
    static class ExporterFactory
    {
        public static bool HasExporter(string inPath)
        {
            String simplified = GetExtension(inPath);

            if (String.Compare(simplified, "xps", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            else if (String.Compare(simplified, "docx", StringComparison.OrdinalIgnoreCase) == 0
                  || String.Compare(simplified, "html", StringComparison.OrdinalIgnoreCase) == 0
                  || String.Compare(simplified, "htm", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}
			else if (String.Compare(simplified, "obj", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}	

			return false;
        }


        /// <summary>
        /// saveOptions is read only on the HTML branch, so XPS and DOCX exporters can be requested
        /// with null options. For HTML, the Html5WebGL embedded-graphics setting selects a WebGL
        /// exporter, which is created with a null argument.
        /// </summary>
        public static WebAlvetor.ABCpdf11.Exporters.IExporter MakeExporter(string inType, NSaveOptions saveOptions)
        {
            String simplified = GetExtension(inType);

            if(String.Compare(simplified, "xps", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new XpsDocumentExporter();
            }
            
            if(String.Compare(simplified, "docx", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new WordExporter();
            }

            if(String.Compare(simplified, "html", StringComparison.OrdinalIgnoreCase) == 0 
                || String.Compare(simplified, "htm", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if(saveOptions.EmbeddedGraphics == XSaveOptions.EmbeddedGraphicsType.Html5WebGL)
                    return new WebGLExporter(null);
                return new HTMLExporter();
            }

            return null;
        }

        /// <summary>
        /// When Utilities.FindFileExtension returns null or an empty string, the whole argument is
        /// used instead. An argument with no detectable extension is therefore compared as a type
        /// name on its own.
        /// </summary>
        static string GetExtension(string inPath)
        {
            var sourceExtn = Utilities.FindFileExtension(inPath);
            if(sourceExtn != null && sourceExtn.Length > 0)
                return sourceExtn;
            return inPath;
        }
    }
}
