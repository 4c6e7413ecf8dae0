using System;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Net;
using System.Net.Http;
using eDocument.Api.Core.Handlers;
using eDocument.Api.Core.Handlers.Designer;
using eDocument.Core.Web;
using eDocument.DOM;
using eDocument.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Controllers
{
    /// <summary>The rights checks and the saving steps of the designer's routes.</summary>
    public partial class DesignerController
    {
        /// <summary>Succeeds for a super administrator of the service.</summary>
        private HttpResponseMessage CheckIfSuperAdmin(string customerId)
        {
            return CheckAccess(customerId, out _);
        }

        /// <summary>Succeeds for a super administrator, or a user with the role Super or Designer on the customer.</summary>
        private HttpResponseMessage CheckIfDesignerOrSuperAdmin(string customerId)
        {
            return CheckAccess(customerId, out _, UserRoles.Super, UserRoles.Designer);
        }

        /// <summary>Succeeds for a user with the role Redaktor on the customer.</summary>
        private HttpResponseMessage CheckIfRedaktor(string customerId)
        {
            return CheckAccess(customerId, out _, UserRoles.Redaktor);
        }

        /// <summary>Succeeds for a super administrator, or a user with the role Super or Redaktor on the customer.</summary>
        private HttpResponseMessage CheckIfSuperAdminOrRedaktor(string customerId, out bool isSuperAdmin)
        {
            return CheckAccess(customerId, out isSuperAdmin, UserRoles.Super, UserRoles.Redaktor);
        }

        /// <summary>
        /// 401 when the signed-in user is no admin user, 400 for an unknown customer, 403 when the user is no super
        /// administrator and has none of the roles on the customer. A super administrator is one of the service, or
        /// one with the role Super on the customer.
        /// </summary>
        private HttpResponseMessage CheckAccess(string customerId, out bool isSuperAdmin, params string[] roles)
        {
            isSuperAdmin = false;
            using (var db = _dbFactory.CreateDbContext())
            {
                var adminUser = DesignerAccess.GetAdminUser(db, ApiUser.FromPrincipal(User));
                if (adminUser == null)
                {
                    return Request.CreateResponse(HttpStatusCode.Unauthorized, "Kan ikke hente bruker.");
                }

                var customer = db.Customers.AsNoTracking().SingleOrDefault(c => c.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId + ".");
                }

                isSuperAdmin = adminUser.IsSuperAdmin || DesignerAccess.HasRole(db, adminUser.Id, customer.Id, UserRoles.Super);
                var allowed = roles.Length == 0
                    ? adminUser.IsSuperAdmin
                    : (isSuperAdmin && roles.Contains(UserRoles.Super)) || DesignerAccess.HasRole(db, adminUser.Id, customer.Id, roles);
                return allowed
                    ? Request.CreateResponse(HttpStatusCode.OK)
                    : Request.CreateResponse(HttpStatusCode.Forbidden, "Bruker har ikke rettigheter til dette for " + customerId + ".");
            }
        }

        /// <summary>Makes the customer's subscription of the form active with the version.</summary>
        private HttpResponseMessage ActivateSubscription(string formid, Guid templateVersionId, string customerId)
        {
            var customerIdResponse = GetCustomerGuid(customerId, out var customerIdGuid);
            if (!customerIdResponse.IsSuccessStatusCode)
            {
                return customerIdResponse;
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                var version = db.TemplateVersions.AsNoTracking().SingleOrDefault(v => v.Id == templateVersionId);
                var template = db.Templates.AsNoTracking().SingleOrDefault(t => t.FormId == formid && t.CustomerId == customerIdGuid);
                if (version == null || template == null || version.TemplateId != template.Id)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, $"Versjon {templateVersionId} hører ikke til skjemaet {formid}.");
                }
            }

            var result = _templateVersionRepository.ActivateSubscription(templateVersionId, customerIdGuid);
            return result.IsSuccess
                ? Request.CreateResponse(HttpStatusCode.OK, new JObject(new JProperty("status", STATUS_ACTIVE)))
                : ToResponse(result);
        }

        /// <summary>Deletes a draft version with its form and texts; the template goes back to the version it was made from.</summary>
        private HttpResponseMessage DeleteVersion(string customerId, Guid templateVersionId)
        {
            var customerIdResponse = GetCustomerGuid(customerId, out var customerIdGuid);
            if (!customerIdResponse.IsSuccessStatusCode)
            {
                return customerIdResponse;
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                var version = db.TemplateVersions.SingleOrDefault(v => v.Id == templateVersionId);
                var template = version == null ? null : db.Templates.SingleOrDefault(t => t.Id == version.TemplateId && t.CustomerId == customerIdGuid);
                if (template == null)
                {
                    return Request.CreateResponse(HttpStatusCode.NotFound, $"Det finnes ingen versjon med id {templateVersionId} for {customerId}.");
                }
                if (!version.IsDraft)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Bare et utkast kan slettes.");
                }

                if (template.CurrentVersionId == version.Id)
                {
                    template.CurrentVersionId = version.ParentVersionId ?? Guid.Empty;
                }
                template.CurrentlyEditedByAdminUserId = null;
                db.TemplateVersions.Remove(version);
                db.SaveChanges();
            }

            var json = string.Format("{0}/{1}.json", _configurationSettings.TemplateVersionFolder, templateVersionId);
            if (_fileSystem.File.Exists(json))
            {
                _fileSystem.File.Delete(json);
            }
            if (_fileSystem.Directory.Exists(_configurationSettings.ResourceFolder))
            {
                foreach (var resourceFile in _fileSystem.Directory.GetFiles(_configurationSettings.ResourceFolder, "*#" + templateVersionId + "_*.resx"))
                {
                    _fileSystem.File.Delete(resourceFile);
                }
            }
            return Request.CreateResponse(HttpStatusCode.OK);
        }

        private HttpResponseMessage GetCustomerGuid(string customerId, out Guid customerIdGuid)
        {
            customerIdGuid = Guid.Empty;
            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.AsNoTracking().SingleOrDefault(c => c.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId + ".");
                }
                customerIdGuid = customer.Id;
                return Request.CreateResponse(HttpStatusCode.OK);
            }
        }

        /// <summary>The viewer the designer chose for the preview: "viewerId" of the posted JSON.</summary>
        private HttpResponseMessage GetViewerId(JObject json, out Guid viewerId)
        {
            viewerId = Guid.Empty;
            var value = ((JToken)json)?.SelectToken("viewerId")?.ToString();
            if (!Guid.TryParse(value, out viewerId))
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, "Velg en visning (viewerId mangler i json).");
            }
            return Request.CreateResponse(HttpStatusCode.OK);
        }

        /// <summary>A template made by a super administrator of the service is locked by super admin.</summary>
        private HttpResponseMessage IsLockedBySuperAdmin(Guid customerId, EdocContext db, out bool isLockedBySuperAdmin)
        {
            isLockedBySuperAdmin = false;
            var adminUser = DesignerAccess.GetAdminUser(db, ApiUser.FromPrincipal(User));
            if (adminUser == null)
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, "Kan ikke hente bruker.");
            }
            if (!db.Customers.Any(c => c.Id == customerId))
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente kunde " + customerId + ".");
            }
            isLockedBySuperAdmin = adminUser.IsSuperAdmin;
            return Request.CreateResponse(HttpStatusCode.OK);
        }

        /// <summary>Stores the designer's standard values in the customer's properties ("standardValues").</summary>
        private HttpResponseMessage SaveDefaultValues(JObject standardValues, string customerId)
        {
            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.SingleOrDefault(c => c.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId);
                }

                var properties = string.IsNullOrEmpty(customer.JsonProperties) ? new JObject() : JObject.Parse(customer.JsonProperties);
                properties["standardValues"] = standardValues;
                customer.JsonProperties = properties.ToString(Formatting.None);
                try
                {
                    db.SaveChanges();
                }
                catch (DbUpdateException e)
                {
                    return GetExceptionMessage(e, null, null, "savedeafultvalues");
                }
                return Request.CreateResponse(HttpStatusCode.OK);
            }
        }

        /// <summary>
        /// Saves the form as the draft version, and the form id and title on its template. A published version, or a
        /// template another user is editing, is not changed.
        /// </summary>
        private HttpResponseMessage SaveDraft(JObject json, string customerId, Guid templateVersionId, string formid, string name)
        {
            var apiUser = ApiUser.FromPrincipal(User);
            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.AsNoTracking().SingleOrDefault(c => c.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId + ".");
                }

                var version = db.TemplateVersions.SingleOrDefault(v => v.Id == templateVersionId);
                var template = version == null ? null : db.Templates.SingleOrDefault(t => t.Id == version.TemplateId && t.CustomerId == customer.Id);
                if (template == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, $"Det finnes ingen versjon med id {templateVersionId}.");
                }
                if (!version.IsDraft)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, $"Versjon {version.Version} er publisert og kan ikke endres.");
                }
                if (IsEditedByOthers(template, apiUser))
                {
                    return GetEditor(template, db);
                }

                if (!string.IsNullOrEmpty(formid)) template.FormId = formid;
                if (!string.IsNullOrEmpty(name)) template.Name = name;
                version.LastSavedByAdminUserId = new Guid(apiUser.AdminUserId);
                version.CreatedOn = _clock.Now;

                var response = SaveFile(json, templateVersionId);
                if (!response.IsSuccessStatusCode)
                {
                    return response;
                }
                try
                {
                    db.SaveChanges();
                }
                catch (DbUpdateException e)
                {
                    return GetExceptionMessage(e, formid, null, "savedraft");
                }

                _templateVersionRepository.SetupFieldRelationSupport(template, eDoc.JsonDeserialize(json));
                return response;
            }
        }

        /// <summary>Publishes the version as the template's current one, when the designer may publish it (see <see cref="IDesignerApi.Publish"/>).</summary>
        private HttpResponseMessage SetAsCurrentVersion(Guid templateVersionId, string comment, string customerId)
        {
            var apiUser = ApiUser.FromPrincipal(User);
            var check = _designerApi.Publish(apiUser, customerId, templateVersionId, canPublish: true);
            if (!check.IsSuccess)
            {
                return ToResponse(check);
            }

            var result = _templateVersionRepository.SetAsCurrentVersion(templateVersionId, comment,
                Guid.TryParse(apiUser.AdminUserId, out var adminUserId) ? adminUserId : null);
            return result.IsSuccess ? Request.CreateResponse(HttpStatusCode.OK) : ToResponse(result);
        }

        /// <summary>
        /// The category of a template, by its id or its name; a name the customer has no category of makes a new
        /// category. No category (empty) gives Guid.Empty. The template's subscription, if any, gets the category.
        /// </summary>
        private HttpResponseMessage SetCategory(string category, Guid templateId, EdocContext db, Customer customer, out Guid categoryId)
        {
            categoryId = Guid.Empty;
            if (string.IsNullOrWhiteSpace(category))
            {
                return Request.CreateResponse(HttpStatusCode.OK);
            }

            Category selected;
            if (Guid.TryParse(category, out var id))
            {
                selected = db.Category.SingleOrDefault(c => c.Id == id && c.CustomerId == customer.Id);
                if (selected == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente kategori med id " + category + " for " + customer.Username);
                }
            }
            else
            {
                selected = db.Category.SingleOrDefault(c => c.Name == category && c.CustomerId == customer.Id);
                if (selected == null)
                {
                    selected = new Category { Id = Guid.NewGuid(), CustomerId = customer.Id, Name = category, Caption = category, Code = category };
                    db.Category.Add(selected);
                }
            }

            categoryId = selected.Id;
            var subscription = db.Subscriptions.SingleOrDefault(s => s.TemplateId == templateId && s.SubscribedByCustomerId == customer.Id);
            if (subscription != null)
            {
                subscription.CategoryId = categoryId;
            }
            return Request.CreateResponse(HttpStatusCode.OK);
        }

        /// <summary>
        /// The designer's texts ({ culture: [{ key: text }] } or { culture: { key: text } }) as a preview keeps them,
        /// { culture: { key: text } }; only cultures of the customer are taken.
        /// </summary>
        private HttpResponseMessage SetResources(string customerId, JObject resources, out string resourcesToPreview)
        {
            resourcesToPreview = null;
            string[] cultures;
            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.AsNoTracking().SingleOrDefault(c => c.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId + ".");
                }
                cultures = (customer.AvailableCultures ?? string.Empty).Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).ToArray();
            }

            var preview = new JObject();
            foreach (var culture in resources.Properties())
            {
                if (cultures.Length > 0 && !cultures.Contains(culture.Name, StringComparer.OrdinalIgnoreCase))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, $"Språket {culture.Name} er ikke tilgjengelig for {customerId}.");
                }

                var texts = new JObject();
                var groups = culture.Value is JArray array ? array.OfType<JObject>() : new[] { culture.Value as JObject }.Where(g => g != null);
                foreach (var text in groups.SelectMany(g => g.Properties()))
                {
                    texts[text.Name] = text.Value.ToString();
                }
                preview[culture.Name] = texts;
            }
            resourcesToPreview = preview.ToString(Formatting.None);
            return Request.CreateResponse(HttpStatusCode.OK);
        }

        private HttpResponseMessage ToResponse(Result result)
        {
            return Request.CreateResponse(result.StatusCode ?? HttpStatusCode.BadRequest, result.Message);
        }
    }
}
