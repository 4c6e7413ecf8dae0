using System;
using System.Linq;
using System.Net;
using System.Text;
using eDocument.Controls;
using eDocument.Core.Applicative;
using eDocument.Core.Model;
using eDocument.DOM;
using WebAlvetor.ABCpdf12;

namespace eDocument.Core.ResponseGen
{
    /// <summary>
    /// The printable PDF of a model: the form's pages with the caption and value of each field, every item of the
    /// repeating containers in turn, laid out as HTML on A4 pages.
    /// </summary>
    public static class InstancePdf
    {
        private const string Style = "body{font-family:sans-serif;font-size:10pt}h1{font-size:16pt}h2{font-size:13pt;border-bottom:1px solid #888}"
            + "h3{font-size:11pt}table{width:100%;border-collapse:collapse}td{padding:3px;vertical-align:top;border-bottom:1px solid #ddd}"
            + "td.caption{width:40%;color:#444}";

        /// <summary>The PDF; captions are resource keys of the texts or texts themselves.</summary>
        public static byte[] Create(eDoc form, ICoreModel model, string referenceNumber, CultureResource texts)
        {
            string Text(string keyOrText) => WebUtility.HtmlEncode(texts?.Get(keyOrText) ?? keyOrText ?? string.Empty);

            var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><style>" + Style + "</style></head><body>");
            html.Append("<h1>").Append(Text(form.Caption ?? form.Name)).Append("</h1>");
            if (!string.IsNullOrEmpty(referenceNumber))
                html.Append("<p>Referanse: ").Append(WebUtility.HtmlEncode(referenceNumber)).Append("</p>");
            foreach (Control page in form.Pages)
            {
                html.Append("<h2>").Append(Text(page.Caption ?? page.Name)).Append("</h2><table>");
                FieldSearcher.Walk(page.Children, null, model.GetItems, (control, containerId) =>
                {
                    string key = FieldSearcher.GetKey(containerId, control.Name);
                    if (control is Field field)
                        html.Append("<tr><td class=\"caption\">").Append(Text(field.Caption ?? field.Name)).Append("</td><td>")
                            .Append(WebUtility.HtmlEncode(DisplayValue(field, model.GetValue(key), texts))).Append("</td></tr>");
                    else if (control is RepeatingContainer)
                        html.Append("<tr><td colspan=\"2\"><h3>").Append(Text(control.Caption ?? control.Name))
                            .Append(" (").Append(model.GetItems(key).Count).Append(")</h3></td></tr>");
                });
                html.Append("</table>");
            }
            html.Append("</body></html>");

            using (var doc = new Doc())
            {
                doc.MediaBox.String = "0 0 595 842";
                doc.Rect.String = "36 36 559 806";
                doc.Page = doc.AddPage();
                int id = doc.AddImageHtml(html.ToString());
                while (doc.Chainable(id))
                {
                    doc.Page = doc.AddPage();
                    id = doc.AddImageToChain(id);
                }
                return doc.GetData();
            }
        }

        private static string DisplayValue(Field field, string value, CultureResource texts)
        {
            if (field is CheckBox) return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) ? "Ja" : "Nei";
            if (field is Select select && select.FindOption(value)?["caption"] is Newtonsoft.Json.Linq.JToken caption)
                return texts?.Get((string)caption) ?? (string)caption;
            return value ?? string.Empty;
        }
    }
}
