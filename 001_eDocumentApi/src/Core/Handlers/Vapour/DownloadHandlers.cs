using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Api.Core.Handlers.VaultVapour;
using eDocument.Core.Model;
using eDocument.Model;
using eDocument.Server.BLL;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Vapour
{
    /// <summary>
    /// The XML of a delivery, for an action of its form box: the model with the values the agent posted, as stored
    /// (<see cref="CoreModel.ExtractXml"/>), transformed by the action's XSL when it has one. The XSL gets the delivery's
    /// parameters (<see cref="Delivery.Parameters"/>) as xsl:param.
    /// </summary>
    public class DownloadXmlHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;
        private readonly XslRepository _xslRepository;

        public DownloadXmlHandler(IDbFactory dbFactory, XslRepository xslRepository)
        {
            _dbFactory = dbFactory;
            _xslRepository = xslRepository;
        }

        public string DownloadXml(Guid pendingProcessId, Guid actionId, string xmlFieldsString, string apiToken)
        {
            XmlDocument xml;
            VapourAction action;
            Dictionary<string, string> parameters;
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Delivery delivery = Delivery.Load(db, pendingProcessId, apiToken);
                action = delivery.Action(db, actionId);
                xml = delivery.Model(xmlFieldsString).ExtractXml();
                parameters = delivery.Parameters(db, action);
            }
            if (action.XslId == null) return xml.OuterXml;

            var xslt = new XslCompiledTransform();
            xslt.Load(_xslRepository.GetXslFileAsXmlDocument(action.XslId.Value));
            var arguments = new XsltArgumentList();
            foreach (KeyValuePair<string, string> parameter in parameters.Where(p => p.Value != null))
                arguments.AddParam(parameter.Key, string.Empty, parameter.Value);
            using (var output = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(output, xslt.OutputSettings))
                    xslt.Transform(xml, arguments, writer);
                return output.ToString();
            }
        }
    }

    /// <summary>
    /// The values of the parameters an agent's XSL declares, for a delivery and action: the names posted as a JSON
    /// array or separated by commas (all of them when none), as { name: value }.
    /// </summary>
    public class DownloadXslParamsHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;

        public DownloadXslParamsHandler(IDbFactory dbFactory)
        {
            _dbFactory = dbFactory;
        }

        public JObject DownloadXslParams(Guid pendingProcessId, Guid actionId, string xslParametersString, string apiToken)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Delivery delivery = Delivery.Load(db, pendingProcessId, apiToken);
                Dictionary<string, string> parameters = delivery.Parameters(db, delivery.Action(db, actionId));
                string text = xslParametersString?.Trim() ?? string.Empty;
                string[] names = text.StartsWith("[")
                    ? JArray.Parse(text).Select(n => (string)n).ToArray()
                    : text.Split(new[] { ',', ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (names.Length == 0) names = parameters.Keys.ToArray();
                return new JObject(names.Distinct().Select(n => new JProperty(n, parameters.TryGetValue(n, out string value) ? value : null)));
            }
        }
    }

    /// <summary>The model of a delivery with the values the agent posted, as the viewer's JSON (without its signed state).</summary>
    public class DownloadJsonHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;
        private readonly GetTemplateHandler _getTemplateHandler;

        public DownloadJsonHandler(IDbFactory dbFactory, GetTemplateHandler getTemplateHandler)
        {
            _dbFactory = dbFactory;
            _getTemplateHandler = getTemplateHandler;
        }

        public string DownloadJson(Guid pendingProcessId, string xmlFieldsString, string apiToken)
        {
            CoreModel model;
            string customerUsername;
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Delivery delivery = Delivery.Load(db, pendingProcessId, apiToken);
                model = delivery.Model(xmlFieldsString);
                customerUsername = delivery.Customer.Username;
            }
            GetTemplateResponse template = _getTemplateHandler.GetTemplate(model.eDocumentTemplateVersionID.ToString(), customerUsername, null, false);
            if (!template.IsSuccess) throw new ApiException(HttpStatusCode.NotFound, template.Message);
            return model.JsonSerialize(template.Form, null).ToString();
        }
    }

    /// <summary>
    /// The printable PDF of a delivery. Agents of version 1 post the fields XML; later ones post
    /// { "model": fields XML, "attachments": { attachment id: base64 } }, the attachments (map images) the PDF shows.
    /// </summary>
    public class DownloadPdfHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;
        private readonly VaultVapourDownloadHandler _vaultVapourDownloadHandler;

        public DownloadPdfHandler(IDbFactory dbFactory, VaultVapourDownloadHandler vaultVapourDownloadHandler)
        {
            _dbFactory = dbFactory;
            _vaultVapourDownloadHandler = vaultVapourDownloadHandler;
        }

        public byte[] DownloadPdf(Guid pendingProcessId, int apiEndpointVersion, string postData, string apiToken)
        {
            JObject json = apiEndpointVersion > 1 ? JObject.Parse(postData) : null;
            CoreModel model;
            string customerUsername;
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Delivery delivery = Delivery.Load(db, pendingProcessId, apiToken);
                model = delivery.Model(json == null ? postData : (string)json["model"]);
                customerUsername = delivery.Customer.Username;
            }
            if (json != null) model.AttachmentRepository = new Instance.MapAttachmentRepository(json);
            return _vaultVapourDownloadHandler.DownloadPdfHelper(customerUsername, model, null);
        }
    }

    /// <summary>
    /// The attachments of a delivery, for an action of its form box: [{ "id", "fileName", "size", "url" }], the file
    /// name being the value of the field that holds the attachment in the posted fields XML (its id when none), the
    /// url where the agent downloads it.
    /// </summary>
    public class GetAttachmentListHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IFileSystem _fileSystem;

        public GetAttachmentListHandler(IDbFactory dbFactory, IConfigurationSettings configurationSettings, IFileSystem fileSystem)
        {
            _dbFactory = dbFactory;
            _configurationSettings = configurationSettings;
            _fileSystem = fileSystem;
        }

        public JArray GetAttachmentList(Guid pendingProcessId, Guid actionId, string postData, string apiToken)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Delivery delivery = Delivery.Load(db, pendingProcessId, apiToken);
                delivery.Action(db, actionId);
                CoreModel model = delivery.Model(postData);
                string prefix = delivery.Instance.Id + "_";
                string folder = _configurationSettings.AttachmentRepositoryFolder;
                string[] files = _fileSystem.Directory.Exists(folder) ? _fileSystem.Directory.GetFiles(folder, prefix + "*") : new string[0];
                return new JArray(files.OrderBy(f => f).Select(file =>
                {
                    string id = Uri.UnescapeDataString(_fileSystem.Path.GetFileName(file).Substring(prefix.Length));
                    string field = model.Values.Where(v => v.Value == id).Select(v => v.Key).FirstOrDefault();
                    return new JObject(
                        new JProperty("id", id),
                        new JProperty("field", field),
                        new JProperty("fileName", id),
                        new JProperty("size", _fileSystem.FileInfo.FromFileName(file).Length),
                        new JProperty("url", $"{delivery.Customer.Username}/vault/download/attachments/{pendingProcessId}/{Uri.EscapeDataString(id)}"));
                }));
            }
        }
    }

    /// <summary>
    /// A text (a file name, a subject) with its placeholders {name} replaced: by the value of the field of that key in
    /// the posted fields XML, or by the delivery's parameter of that name. Unknown placeholders stay.
    /// </summary>
    public class ReplaceWithFieldValuesHandler : IApiService
    {
        private static readonly Regex Placeholder = new Regex(@"\{([^{}]+)\}");
        private readonly IDbFactory _dbFactory;

        public ReplaceWithFieldValuesHandler(IDbFactory dbFactory)
        {
            _dbFactory = dbFactory;
        }

        /// <summary>403 when the delivery is not of the customer.</summary>
        public string ReplaceWithFieldValues(string text, string xmlFieldsString, string customerId, Guid pendingProcessId, string apiToken)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Delivery delivery = Delivery.Load(db, pendingProcessId, apiToken);
                if (delivery.Customer.Username != customerId)
                    throw new ApiException(HttpStatusCode.Forbidden, $"Prosessen {pendingProcessId} tilhører ikke kunden {customerId}.");
                CoreModel model = delivery.Model(xmlFieldsString);
                Dictionary<string, string> parameters = delivery.Parameters(db, null);
                return Placeholder.Replace(text ?? string.Empty, m =>
                {
                    string name = m.Groups[1].Value.Trim();
                    return model.GetValue(name) ?? (parameters.TryGetValue(name, out string value) ? value : null) ?? m.Value;
                });
            }
        }
    }
}
