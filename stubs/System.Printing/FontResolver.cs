// Stands in for the fonts a Windows printer driver draws with: PDFsharp's font resolver for the
// stand-ins that lay out printed pages with PDFsharp. Compiled into those stand-ins.
using System.IO;
using PdfSharp.Fonts;

namespace System.Printing
{
    /// <summary>
    /// Every typeface is drawn with one TrueType font of this machine (PrinterOutput.FontFile).
    /// </summary>
    internal class FontResolver : IFontResolver
    {
        public const string Family = "Sans";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo(Family);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(PrinterOutput.FontFile());
        }
    }
}
