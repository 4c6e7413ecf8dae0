using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Utils {
    public static class XmlHelpers {
        /// <summary>
        /// Rewrites an XML file as UTF-16 with an encoding="utf-16" declaration; content and layout stay.
        /// </summary>
        public static bool ConvertToUtf16(string srcFile, string dstFile, out string errMsg) {
            errMsg = "";
            try {
                var doc = new XmlDocument { PreserveWhitespace = true };
                doc.Load(srcFile);
                if (doc.FirstChild is XmlDeclaration)
                    doc.RemoveChild(doc.FirstChild);
                using (var w = XmlWriter.Create(dstFile, new XmlWriterSettings { Encoding = Encoding.Unicode }))
                    doc.Save(w);
                return true;
            } catch (Exception ex) {
                errMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes the text of an XML file, one line per text node (CDATA included), trimmed, empty
        /// ones left out, in the given encoding.
        /// </summary>
        public static bool ConvertToPlainText(string srcFile, string dstFile, out string errMsg, Encoding encoding) {
            errMsg = "";
            try {
                var sb = new StringBuilder();
                using (XmlReader r = XmlReader.Create(srcFile, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore })) {
                    while (r.Read())
                        if ((r.NodeType == XmlNodeType.Text || r.NodeType == XmlNodeType.CDATA) && r.Value.Trim().Length > 0)
                            sb.AppendLine(r.Value.Trim());
                }
                File.WriteAllText(dstFile, sb.ToString(), encoding);
                return true;
            } catch (Exception ex) {
                errMsg = ex.Message;
                return false;
            }
        }
    }
}
