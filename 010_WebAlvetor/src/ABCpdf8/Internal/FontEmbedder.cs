/*
 * Finds page font resources whose descriptor has no font file, and embeds fonts across all pages
 * of a document. EmbedFontsInAllPages steps through pages by changing the document's current page
 * and reads each font key. It embeds each distinct font object once, from its base name and
 * encoding, and points matching keys at the result. The current page is then restored.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf8.Objects;

namespace WebAlvetor.ABCpdf8.Internal
{
    internal static class FontEmbedder
    {
        static readonly char[] _comma = new[] { ',' };

        /// <summary>
        /// A font counts as embedded when any of the three descriptor font-file entries is
        /// non-empty.
        /// </summary>
        static bool IsFontEmbedded(Doc doc, int fontId)
        {
            return (!string.IsNullOrEmpty(doc.GetInfo(fontId, "/FontDescriptor/FontFile")) ||
                    !string.IsNullOrEmpty(doc.GetInfo(fontId, "/FontDescriptor/FontFile2")) ||
                    !string.IsNullOrEmpty(doc.GetInfo(fontId, "/FontDescriptor/FontFile3")));
        }

        static string[] FontKeysInPage(Doc doc, int pageId)
        {
            // Keys arrive as one comma-separated string, and RemoveEmptyEntries turns an empty
            // list into an empty array.
            return doc.GetInfo(pageId, "/Resources/Font:Keys").Split(_comma, StringSplitOptions.RemoveEmptyEntries);
        }

        public static IEnumerable<KeyValuePair<string, int>> UnembeddedFonts(Doc doc, int pageId)
        {
            foreach (var fontKey in FontKeysInPage(doc, pageId))
            {
                var fontId = doc.GetInfoInt(pageId, "/Resources/Font/" + fontKey + ":ID");
                // Yields lazily, so the page is read only as the caller enumerates.
                if (!IsFontEmbedded(doc, fontId)) yield return new KeyValuePair<string, int>(fontKey, fontId);
            }
        }

        static void RedirectFontRez(Doc doc, int pageId, string fontKey, int fontId)
        {
            doc.SetInfo(pageId, "/Resources/Font/" + fontKey + ":Ref", fontId);
        }

        static int TryEmbedFontFromFontId(Doc doc, int fontId, bool isSubset)
        {
            var encodingInfo = EncodingInfo.GetInfo(doc.GetInfo(fontId, "/Encoding:Name"));
            // Returns 0 for encodings the embedder cannot output, which callers read as nothing
            // embedded.
            if (!encodingInfo.CanAbcPdfOutput) return 0;
            var result = doc.EmbedFont(
                doc.GetInfo(fontId, "/BaseFont:Name"),
                encodingInfo.Language,
                encodingInfo.IsVertical,
                isSubset);
            return result;
        }


        public static void EmbedFontsInAllPages(Doc doc, Predicate<string> filter, bool isSubset)
        {
            var savePage = doc.PageNumber;
            var fontResults = new Dictionary<int, int>();
            for (var ii = 1; ii <= doc.PageCount; ++ii)
            {
                doc.PageNumber = ii;
                foreach (var fontKey in FontKeysInPage(doc, doc.Page))
                {
                    if (!filter(fontKey)) continue;
                    var fontId = doc.GetInfoInt(doc.Page, "/Resources/Font/" + fontKey + ":ID");
                    // The cache is keyed by font ID, so a font shared by pages 1 and 5 is embedded
                    // once and page 5 reuses that result.
                    if (!fontResults.ContainsKey(fontId)) fontResults.Add(fontId, TryEmbedFontFromFontId(doc, fontId, isSubset));
                    // A 0 result leaves the key pointing at the original font.
                    if (fontResults[fontId] != 0) RedirectFontRez(doc, doc.Page, fontKey, fontResults[fontId]);
                }
            }
            doc.PageNumber = savePage;
        }
    }
}
