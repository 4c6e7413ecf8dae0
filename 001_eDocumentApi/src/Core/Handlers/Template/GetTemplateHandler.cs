using System;
using System.Data.Entity;
using System.Linq;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Core.Template;
using eDocument.DOM;
using eDocument.Model;
using eDocument.Server;
using eDocument.Server.Model;
using eDocument.Server.Model.Requests;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json.Linq;
using TemplateEntity = eDocument.Model.Template;

namespace eDocument.Api.Core.Handlers.Template
{
    /// <summary>The form of a template version, with its texts, and of a designer preview.</summary>
    public class GetTemplateHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;
        private readonly TemplateRepository _templateRepository;
        private readonly GetResourcesHandler _getResourcesHandler;

        public GetTemplateHandler(IDbFactory dbFactory, TemplateRepository templateRepository, GetResourcesHandler getResourcesHandler)
        {
            _dbFactory = dbFactory;
            _templateRepository = templateRepository;
            _getResourcesHandler = getResourcesHandler;
        }

        /// <summary>
        /// The form of a template version. With latest, templateId names a template of the customer (its form id or
        /// id, or the id of one of its versions) and its current version is read; else it is a version id. With
        /// jsonTemplate the answer also carries the template record and the form's JSON with the property layer
        /// applied; these come from the database, as does every lookup of a template by the customer. A version asked
        /// for by its id alone is read from the template repository only. refId is the instance the form is shown for:
        /// when no property layer is asked for and the instance is a case, the layer is the endpoint of its status.
        /// </summary>
        public GetTemplateResponse GetTemplate(string templateId, string customerUsername, string refId, bool jsonTemplate = true, bool latest = false, string propertyLayer = null)
        {
            if (propertyLayer == null && !string.IsNullOrEmpty(refId)) propertyLayer = GetEndpointName(refId);
            var response = new GetTemplateResponse { CurrentEndpointName = propertyLayer ?? string.Empty };
            Guid versionId;
            if (latest || jsonTemplate)
            {
                using (EdocContext db = _dbFactory.CreateDbContext())
                {
                    eDocument.Model.Customer customer = db.Customers.AsNoTracking().SingleOrDefault(c => c.Username == customerUsername);
                    if (customer == null) return Fail(response, $"Fant ikke kunden {customerUsername}.");

                    TemplateEntity template = FindTemplate(db, customer, templateId, latest, out versionId);
                    if (template == null || versionId == Guid.Empty) return Fail(response, $"Fant ikke skjemaet {templateId}.");
                    response.eDocumentTemplate = new eDocumentTemplate
                    {
                        eDocumentTemplateID = template.Id,
                        eDocumentTemplateVersionID = versionId,
                        CustomerId = template.CustomerId,
                        FormId = template.FormId,
                        Name = template.Name
                    };
                }
            }
            else if (!Guid.TryParse(templateId, out versionId))
            {
                return Fail(response, $"Fant ikke skjemaversjonen {templateId}.");
            }

            JObject json = _templateRepository.GetTemplateJson(versionId);
            if (json == null) return Fail(response, $"Fant ikke skjemaversjonen {versionId}.");
            response.Form = eDoc.JsonDeserialize(json, out string[] errors);
            if (errors.Length > 0) return Fail(response, string.Join(" ", errors));
            if (jsonTemplate) response.TemplateJson = ApplyPropertyLayer(json, propertyLayer);
            response.Resources = _getResourcesHandler.Get(versionId);
            response.IsSuccess = true;
            return response;
        }

        /// <summary>A preview of the customer, by its id; a failure when the id is none.</summary>
        public GetPreviewResponse GetPreview(CoreService service, string previewId, string customerUsername)
        {
            if (!Guid.TryParse(previewId, out Guid id))
                return new GetPreviewResponse { Message = $"Fant ikke forhåndsvisningen {previewId}." };
            var request = service.CreateRequest<GetPreviewRequest>(customerUsername);
            request.PreviewId = id;
            return service.GetPreview(request);
        }

        /// <summary>The form JSON with each control's properties for the layer (its "layers"[layer]) put in place of its own.</summary>
        public static JObject ApplyPropertyLayer(JObject json, string propertyLayer)
        {
            var result = (JObject)json.DeepClone();
            if (string.IsNullOrEmpty(propertyLayer)) return result;
            foreach (JObject control in result.DescendantsAndSelf().OfType<JObject>().ToList())
            {
                if (!((control["layers"] as JObject)?[propertyLayer] is JObject layer)) continue;
                foreach (JProperty property in layer.Properties()) control[property.Name] = property.Value.DeepClone();
            }
            return result;
        }

        /// <summary>The name of the endpoint the case of the instance is at; null when the instance is no case.</summary>
        private string GetEndpointName(string refId)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                return (from i in db.Instances
                        join c in db.Cases on i.Id equals c.InstanceId
                        join s in db.FlowStatuses on c.FlowStatusId equals (Guid?)s.Id
                        join e in db.FlowEndpoints on s.ParentEndpointId equals e.Id
                        where i.RefId == refId
                        select e.Name).FirstOrDefault();
            }
        }

        private static TemplateEntity FindTemplate(EdocContext db, eDocument.Model.Customer customer, string templateId, bool latest, out Guid versionId)
        {
            versionId = Guid.Empty;
            Guid.TryParse(templateId, out Guid id);
            IQueryable<TemplateEntity> templates = db.Templates.AsNoTracking().Where(t => t.CustomerId == customer.Id
                || db.Subscriptions.Any(s => s.TemplateId == t.Id && s.SubscribedByCustomerId == customer.Id));

            if (latest)
            {
                TemplateEntity template = templates.Where(t => t.FormId == templateId || t.Id == id)
                    .OrderByDescending(t => t.CustomerId == customer.Id).FirstOrDefault();
                if (template != null)
                {
                    versionId = template.CurrentVersionId;
                    return template;
                }
            }
            if (id == Guid.Empty) return null;

            TemplateVersion version = db.TemplateVersions.AsNoTracking().SingleOrDefault(v => v.Id == id);
            if (version == null) return null;
            versionId = version.Id;
            return templates.SingleOrDefault(t => t.Id == version.TemplateId);
        }

        private static GetTemplateResponse Fail(GetTemplateResponse response, string message)
        {
            response.IsSuccess = false;
            response.Message = message;
            return response;
        }
    }
}
