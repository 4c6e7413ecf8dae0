/*
 * Picks an exporter from a file path or a bare type string by its extension, compared without
 * regard to case. HasExporter reports whether a name is recognised, and MakeExporter builds the
 * matching XPS, Word or HTML exporter. Both go through GetExtension, so "report.HTM" and plain
 * "htm" give the same answer.
 */
using System;
using WebAlvetor.ABCpdf10.Internal;
using WebAlvetor.ABCpdf10.Exporters.Xps;
using WebAlvetor.ABCpdf10.Exporters.HTML;
using WebAlvetor.ABCpdf10.Exporters.Office;

namespace WebAlvetor.ABCpdf10.Exporters {

  internal static class ExporterFactory {

    public static bool HasExporter(string inPath) {
      string sExtension = GetExtension(inPath);
      if (String.Compare(sExtension, "xps", StringComparison.OrdinalIgnoreCase) == 0)
        return true;
      if (String.Compare(sExtension, "docx", StringComparison.OrdinalIgnoreCase) == 0 || String.Compare(sExtension, "html", StringComparison.OrdinalIgnoreCase) == 0 || String.Compare(sExtension, "htm", StringComparison.OrdinalIgnoreCase) == 0)
        return true;
      if (String.Compare(sExtension, "epub", StringComparison.OrdinalIgnoreCase) == 0 || String.Compare(sExtension, "obj", StringComparison.OrdinalIgnoreCase) == 0)
        return true;
      return false;
    }

    public static IExporter MakeExporter(string inType, NSaveOptions saveOptions) {
      string sExtension = GetExtension(inType);
      if (String.Compare(sExtension, "xps", StringComparison.OrdinalIgnoreCase) == 0)
        return new XpsDocumentExporter();
      if (String.Compare(sExtension, "docx", StringComparison.OrdinalIgnoreCase) == 0)
        return new WordExporter();
      if (String.Compare(sExtension, "html", StringComparison.OrdinalIgnoreCase) == 0 || String.Compare(sExtension, "htm", StringComparison.OrdinalIgnoreCase) == 0)
        return new HTMLExporter();
      // Any other extension, including an empty input, yields null, so callers must check the
      // result.
      return null;
    }

    private static string GetExtension(string inPath) {
      string sExtension = Utilities.FindFileExtension(inPath);
      if (sExtension != null && sExtension.Length > 0)
        return sExtension;
      // When no extension is found, the whole input is treated as the extension, which lets a
      // caller pass a type such as "docx" in place of a path.
      return inPath;
    }
  }
}
