using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Linq;
using System.Net;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Core.Applicative;
using eDocument.Core.Template;
using eDocument.Core.Web;
using eDocument.Model;
using eDocument.Server;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Designer
{
    using Customer = eDocument.Model.Customer;
    using Template = eDocument.Model.Template;

    /// <summary>The designer's operations on a customer's templates.</summary>
    public interface IDesignerApi
    {
        /// <summary>
        /// The form of a template kept in the binary format, as JSON: { FormJson, AvailableCultures ("nb,en"),
        /// LanguageJson ({ culture: [{ key: text }] }) }. With canConvert only whether that can be done: { canConvert }.
        /// </summary>
        Result<JObject> ConvertBinaryToJson(ApiUser user, Guid templateId, bool canConvert);

        /// <summary>The customer's templates whose name or form id holds the filter (all for none), by name.</summary>
        Result<JArray> GetAllTemplates(ApiUser user, string customerId, string filter);

        /// <summary>
        /// Whether the user may publish the version: the licence must hold the modules its form uses. With canPublish
        /// that alone is answered ({ canPublish }); else the version is made current and its subscription active.
        /// </summary>
        Result<JObject> Publish(ApiUser user, string customerId, Guid templateVersionId, bool canPublish);
    }

    public class DesignerApi : IDesignerApi, IApiService
    {
        private readonly IDbFactory _dbFactory;
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IFileSystem _fileSystem;
        private readonly TemplateRepository _templateRepository;
        private readonly GetResourcesHandler _getResourcesHandler;
        private readonly ITemplateVersionRepository _templateVersionRepository;
        private readonly LicenseHandler _licenseHandler;

        public DesignerApi(IDbFactory dbFactory, IConfigurationSettings configurationSettings, IFileSystem fileSystem, TemplateRepository templateRepository,
            GetResourcesHandler getResourcesHandler, ITemplateVersionRepository templateVersionRepository, LicenseHandler licenseHandler)
        {
            _dbFactory = dbFactory;
            _configurationSettings = configurationSettings;
            _fileSystem = fileSystem;
            _templateRepository = templateRepository;
            _getResourcesHandler = getResourcesHandler;
            _templateVersionRepository = templateVersionRepository;
            _licenseHandler = licenseHandler;
        }

        /// <summary>The binary form of a version is kept beside its JSON as "{TemplateVersionFolder}/{version id}.bin" (gzip of the JSON).</summary>
        public Result<JObject> ConvertBinaryToJson(ApiUser user, Guid templateId, bool canConvert)
        {
            Template template;
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                template = db.Templates.AsNoTracking().SingleOrDefault(t => t.Id == templateId);
                if (template == null) return new Result<JObject>(HttpStatusCode.BadRequest, $"Kan ikke hente template for id {templateId}.");
                AdminUser admin = DesignerAccess.GetAdminUser(db, user);
                if (admin == null || !(admin.IsSuperAdmin || DesignerAccess.HasRole(db, admin.Id, template.CustomerId, UserRoles.Super, UserRoles.Designer)))
                    return new Result<JObject>(HttpStatusCode.Forbidden, "Bruker har ikke rettigheter til å konvertere.");
            }

            string binary = string.Format("{0}/{1}.bin", _configurationSettings.TemplateVersionFolder, template.CurrentVersionId);
            bool convertible = !template.IsMaintainedInWebDesigner && _fileSystem.File.Exists(binary);
            if (canConvert) return new Result<JObject>(HttpStatusCode.OK, new JObject(new JProperty("canConvert", convertible)));
            if (!convertible) return new Result<JObject>(HttpStatusCode.BadRequest, "Skjemaet har ingen binær versjon å konvertere.");

            string formJson;
            using (Stream file = _fileSystem.File.OpenRead(binary))
            using (var zip = new GZipStream(file, CompressionMode.Decompress))
            using (var reader = new StreamReader(zip))
                formJson = reader.ReadToEnd();

            List<CultureResource> resources = _getResourcesHandler.Get(template.CurrentVersionId);
            var languages = new JObject();
            foreach (CultureResource resource in resources)
                languages[resource.Culture] = new JArray(new JObject(resource.Values.Select(v => new JProperty(v.Key, v.Value))));
            return new Result<JObject>(HttpStatusCode.OK, new JObject(
                new JProperty("FormJson", formJson),
                new JProperty("AvailableCultures", string.Join(",", resources.Select(r => r.Culture))),
                new JProperty("LanguageJson", languages)));
        }

        public Result<JArray> GetAllTemplates(ApiUser user, string customerId, string filter)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Customer customer = db.Customers.AsNoTracking().SingleOrDefault(c => c.Username == customerId);
                if (customer == null) return new Result<JArray>(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId + ".");
                AdminUser admin = DesignerAccess.GetAdminUser(db, user);
                if (admin == null || !(admin.IsSuperAdmin || DesignerAccess.HasRole(db, admin.Id, customer.Id, UserRoles.Super, UserRoles.Designer, UserRoles.Redaktor)))
                    return new Result<JArray>(HttpStatusCode.Forbidden, "Bruker har ikke rettigheter til skjemaene.");

                List<Template> templates = db.Templates.AsNoTracking().Where(t => t.CustomerId == customer.Id).ToList()
                    .Where(t => string.IsNullOrWhiteSpace(filter)
                                || (t.Name ?? string.Empty).IndexOf(filter.Trim(), StringComparison.OrdinalIgnoreCase) >= 0
                                || (t.FormId ?? string.Empty).IndexOf(filter.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                    .OrderBy(t => t.Name, StringComparer.OrdinalIgnoreCase).ToList();
                List<Guid> ids = templates.Select(t => t.Id).ToList();
                List<Subscription> subscriptions = db.Subscriptions.AsNoTracking().Where(s => s.SubscribedByCustomerId == customer.Id && ids.Contains(s.TemplateId)).ToList();
                List<Guid> drafts = db.TemplateVersions.AsNoTracking().Where(v => v.IsDraft && ids.Contains(v.TemplateId)).Select(v => v.TemplateId).ToList();

                return new Result<JArray>(HttpStatusCode.OK, new JArray(templates.Select(t =>
                {
                    Subscription subscription = subscriptions.FirstOrDefault(s => s.TemplateId == t.Id);
                    return new JObject(
                        new JProperty("eDocumentTemplateID", t.Id),
                        new JProperty("formid", t.FormId),
                        new JProperty("name", t.Name),
                        new JProperty("currentVersionId", t.CurrentVersionId),
                        new JProperty("isActive", subscription != null && subscription.PublisherIsActive && subscription.SubscriberIsActive != false),
                        new JProperty("hasDraft", drafts.Contains(t.Id)),
                        new JProperty("isLockedBySuperAdmin", t.IsLockedBySuperAdmin),
                        new JProperty("isMaintainedInWebDesigner", t.IsMaintainedInWebDesigner));
                })));
            }
        }

        public Result<JObject> Publish(ApiUser user, string customerId, Guid templateVersionId, bool canPublish)
        {
            Customer customer;
            AdminUser admin;
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                customer = db.Customers.AsNoTracking().SingleOrDefault(c => c.Username == customerId);
                if (customer == null) return new Result<JObject>(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId + ".");
                TemplateVersion version = db.TemplateVersions.AsNoTracking().SingleOrDefault(v => v.Id == templateVersionId);
                Template template = version == null ? null : db.Templates.AsNoTracking().SingleOrDefault(t => t.Id == version.TemplateId && t.CustomerId == customer.Id);
                if (template == null) return new Result<JObject>(HttpStatusCode.BadRequest, $"Kan ikke hente template for versjon {templateVersionId}.");
                admin = DesignerAccess.GetAdminUser(db, user);
                if (admin == null || !(admin.IsSuperAdmin || DesignerAccess.HasRole(db, admin.Id, customer.Id, UserRoles.Super, UserRoles.Designer, UserRoles.Redaktor)))
                    return new Result<JObject>(HttpStatusCode.Forbidden, "Bruker har ikke rettigheter til å publisere.");
                if (template.IsLockedBySuperAdmin && !admin.IsSuperAdmin)
                    return new Result<JObject>(HttpStatusCode.Forbidden, "Skjemaet er låst av superadministrator.");
            }

            JObject form = _templateRepository.GetTemplateJson(templateVersionId);
            if (form == null) return new Result<JObject>(HttpStatusCode.BadRequest, $"Det finnes ikke json for versjon {templateVersionId}.");
            List<string> missing = Modules(form).ToList();
            if (missing.Count > 0)
            {
                LicenseInfo licenseInfo = _licenseHandler.GetLicenseInfo(customer.Username).Result;
                missing.RemoveAll(licenseInfo.ContainsModule);
            }
            if (missing.Count > 0)
                return new Result<JObject>(HttpStatusCode.Forbidden, $"Lisensen til {customer.Username} omfatter ikke modulen {string.Join(", ", missing)}, som skjemaet bruker.");
            if (canPublish) return new Result<JObject>(HttpStatusCode.OK, new JObject(new JProperty("canPublish", true)));

            Result result = _templateVersionRepository.SetAsCurrentVersion(templateVersionId, null, admin.Id);
            if (result.IsSuccess) result = _templateVersionRepository.ActivateSubscription(templateVersionId, customer.Id);
            return result.IsSuccess
                ? new Result<JObject>(HttpStatusCode.OK, new JObject(new JProperty("isSuccess", true)))
                : new Result<JObject>(result.StatusCode ?? HttpStatusCode.BadRequest, result.Message);
        }

        /// <summary>The licence modules the parts of a form need: a payment is taken through Nets Easy.</summary>
        private static IEnumerable<string> Modules(JObject form)
        {
            if (form["payment"] is JObject) yield return "netsEasy";
        }
    }

    /// <summary>The rights of admin users on the customers' forms.</summary>
    public static class DesignerAccess
    {
        /// <summary>The admin user of the signed-in user, or null.</summary>
        public static AdminUser GetAdminUser(EdocContext db, ApiUser user)
        {
            return Guid.TryParse(user?.AdminUserId, out Guid id) ? db.AdminUsers.AsNoTracking().SingleOrDefault(a => a.Id == id) : null;
        }

        /// <summary>Whether the admin user has one of the roles on the customer.</summary>
        public static bool HasRole(EdocContext db, Guid adminUserId, Guid customerId, params string[] roles)
        {
            string userRoles = db.AdminUserOnCustomer.AsNoTracking().Where(a => a.AdminUserId == adminUserId && a.CustomerId == customerId).Select(a => a.Roles).SingleOrDefault();
            return (userRoles ?? string.Empty).Split(',').Select(r => r.Trim()).Any(r => roles.Contains(r, StringComparer.OrdinalIgnoreCase));
        }
    }
}
