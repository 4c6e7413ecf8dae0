using System;
using System.Linq;
using System.Net;
using System.Text;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Controls;
using eDocument.Core.Applicative;
using eDocument.DOM;
using Newtonsoft.Json.Linq;
using WebAlvetor.ABCpdf12;

namespace eDocument.Api.Core.Handlers.Designer
{
    /// <summary>
    /// The printable ("friendly") PDF of a form: its pages and fields as an empty paper form, the captions in the
    /// culture's texts of the template version, and the customer's footer on every page.
    /// </summary>
    public class FriendlyPdfGeneratorHandler : IApiService
    {
        private const string Style =
            "body{font-family:sans-serif;font-size:10pt;margin:0}h1{font-size:16pt}h2{font-size:13pt;border-bottom:1px solid #444;margin-top:18px}" +
            "h3{font-size:11pt}.f{margin:8px 0;page-break-inside:avoid}.c{font-weight:bold;margin-bottom:2px}.b{border:1px solid #444;height:22px}" +
            ".m{height:66px}.x{display:inline-block;width:10px;height:10px;border:1px solid #444;margin-right:6px}" +
            "table{border-collapse:collapse;width:100%}th,td{border:1px solid #444;height:22px;padding:2px;font-size:9pt;text-align:left}";

        private readonly GetResourcesHandler _getResourcesHandler;

        public FriendlyPdfGeneratorHandler(GetResourcesHandler getResourcesHandler)
        {
            _getResourcesHandler = getResourcesHandler;
        }

        /// <summary>The PDF of the form, in the culture given, else the customer's standard culture.</summary>
        public byte[] GeneratePdf(eDoc form, eDocument.Model.Customer customer, eDocument.Model.Template template, Guid templateVersionId, string culture = null)
        {
            culture = string.IsNullOrWhiteSpace(culture) ? StandardCulture(customer) : culture;
            CultureResource resource = CultureResource.Find(_getResourcesHandler.Get(templateVersionId), culture);
            Func<string, string> text = key => WebUtility.HtmlEncode(resource?.Get(key) ?? key ?? string.Empty);

            var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><style>" + Style + "</style></head><body>");
            html.Append("<h1>").Append(text(form.Caption ?? template.Name)).Append("</h1>");
            foreach (Control page in form.Pages)
            {
                html.Append("<h2>").Append(text(page.Caption)).Append("</h2>");
                foreach (Control control in page.Children) Append(html, control, text);
            }
            html.Append("</body></html>");

            string footer = GetStandardFooter(customer, culture);
            bool english = culture.StartsWith("en", StringComparison.OrdinalIgnoreCase);
            using (var doc = new Doc())
            {
                doc.MediaBox.String = "0 0 595 842";
                doc.Rect.String = "40 60 555 802";
                doc.AddPage();
                int id = doc.AddImageHtml(html.ToString());
                while (doc.Chainable(id))
                {
                    doc.Page = doc.AddPage();
                    id = doc.AddImageToChain(id);
                }

                doc.FontSize = 8;
                doc.Rect.String = "40 25 555 50";
                for (int number = 1; number <= doc.PageCount; number++)
                {
                    doc.PageNumber = number;
                    doc.AddText(string.Format(english ? "{0}\nPage {1} of {2}" : "{0}\nSide {1} av {2}", footer, number, doc.PageCount));
                }
                return doc.GetData();
            }
        }

        /// <summary>
        /// The footer of the customer's forms: the one set in its standard values, else its organisation number.
        /// </summary>
        public string GetStandardFooter(eDocument.Model.Customer customer, string culture)
        {
            JObject properties = string.IsNullOrEmpty(customer.JsonProperties) ? new JObject() : JObject.Parse(customer.JsonProperties);
            string footer = properties["standardValues"]?["footer"]?.ToString();
            if (!string.IsNullOrWhiteSpace(footer)) return footer;
            if (string.IsNullOrWhiteSpace(customer.OrgNo)) return customer.Username;
            bool english = (culture ?? string.Empty).StartsWith("en", StringComparison.OrdinalIgnoreCase);
            return string.Format(english ? "{0}, organisation number {1}" : "{0}, organisasjonsnummer {1}", customer.Username, customer.OrgNo);
        }

        private static string StandardCulture(eDocument.Model.Customer customer)
        {
            JObject properties = string.IsNullOrEmpty(customer.JsonProperties) ? new JObject() : JObject.Parse(customer.JsonProperties);
            return properties["standardCulture"]?.ToString()
                   ?? (customer.AvailableCultures ?? string.Empty).Split(',').Select(c => c.Trim()).FirstOrDefault(c => c.Length > 0)
                   ?? "nb";
        }

        private static void Append(StringBuilder html, Control control, Func<string, string> text)
        {
            string caption = text(control.Caption);
            switch (control)
            {
                case RowContainer table:
                    html.Append("<div class=\"f\"><div class=\"c\">").Append(caption).Append("</div><table><tr>");
                    foreach (Control column in table.Children) html.Append("<th>").Append(text(column.Caption)).Append("</th>");
                    html.Append("</tr>");
                    for (int row = 0; row < Math.Max(3, table.MinItems); row++)
                        html.Append("<tr>").Append(string.Concat(Enumerable.Repeat("<td></td>", table.Children.Count))).Append("</tr>");
                    html.Append("</table></div>");
                    break;
                case CheckBox _:
                    html.Append("<div class=\"f\"><span class=\"x\"></span>").Append(caption).Append(Required(control)).Append("</div>");
                    break;
                case Select select:
                    html.Append("<div class=\"f\"><div class=\"c\">").Append(caption).Append(Required(control)).Append("</div>");
                    foreach (JObject option in select.Options)
                        html.Append("<div><span class=\"x\"></span>").Append(text((string)option["caption"] ?? (string)option["value"])).Append("</div>");
                    html.Append("</div>");
                    break;
                case Field _:
                    html.Append("<div class=\"f\"><div class=\"c\">").Append(caption).Append(Required(control))
                        .Append(control.Type == "textarea" ? "</div><div class=\"b m\"></div></div>" : "</div><div class=\"b\"></div></div>");
                    break;
                default:
                    if (control.Type == "image") break;
                    if (control.Children.Count == 0)
                    {
                        html.Append("<p>").Append(caption).Append("</p>");
                        break;
                    }
                    html.Append("<h3>").Append(caption).Append("</h3>");
                    foreach (Control child in control.Children) Append(html, child, text);
                    break;
            }
        }

        private static string Required(Control control)
        {
            return ((Field)control).Required ? " *" : string.Empty;
        }
    }
}
