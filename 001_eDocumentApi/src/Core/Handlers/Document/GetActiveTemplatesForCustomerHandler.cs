using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Model;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Document
{
    /// <summary>
    /// The templates a customer offers: those it subscribes to where publisher and subscriber are active and that
    /// have a current version; named in the culture (TemplateNames) or else by the template's own name.
    /// </summary>
    public class GetActiveTemplatesForCustomerHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;

        public GetActiveTemplatesForCustomerHandler(IDbFactory dbFactory)
        {
            _dbFactory = dbFactory;
        }

        /// <summary>[{ "id" (form id), "templateId", "versionId", "name", "categoryId", "securityLevel" }], by name.</summary>
        public Result Get(string customerUsername, string culture, Guid? categoryId = null)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                eDocument.Model.Customer customer = db.Customers.AsNoTracking().SingleOrDefault(c => c.Username == customerUsername);
                if (customer == null) return new Result(HttpStatusCode.NotFound, $"Fant ikke kunden {customerUsername}.");
                return new Result(Get(db, customer, culture, categoryId));
            }
        }

        public JArray Get(EdocContext db, eDocument.Model.Customer customer, string culture, Guid? categoryId)
        {
            var templates = (from s in db.Subscriptions
                             join t in db.Templates on s.TemplateId equals t.Id
                             where s.SubscribedByCustomerId == customer.Id && s.PublisherIsActive && s.SubscriberIsActive != false
                                   && t.CurrentVersionId != Guid.Empty && (categoryId == null || s.CategoryId == categoryId)
                             select new { t.Id, t.FormId, t.Name, t.CurrentVersionId, s.CategoryId, s.SecurityLevel }).AsNoTracking().ToList();

            Guid[] ids = templates.Select(t => t.Id).ToArray();
            string normalized = ResourceHandler.NormalizeCulture(culture);
            Dictionary<Guid, string> names = db.TemplateNames.AsNoTracking().Where(n => ids.Contains(n.TemplateId)).ToList()
                .Where(n => ResourceHandler.NormalizeCulture(n.CultureCode) == normalized)
                .GroupBy(n => n.TemplateId).ToDictionary(g => g.Key, g => g.First().Name);

            return new JArray(templates
                .Select(t => new { Template = t, Name = names.TryGetValue(t.Id, out string name) ? name : t.Name })
                .OrderBy(t => t.Name, StringComparer.CurrentCultureIgnoreCase)
                .Select(t => new JObject(
                    new JProperty("id", t.Template.FormId),
                    new JProperty("templateId", t.Template.Id),
                    new JProperty("versionId", t.Template.CurrentVersionId),
                    new JProperty("name", t.Name),
                    new JProperty("categoryId", t.Template.CategoryId),
                    new JProperty("securityLevel", t.Template.SecurityLevel))));
        }

        public class Result : JsonResult
        {
            public Result()
            {
            }

            public Result(JToken content) : base(content)
            {
            }

            public Result(HttpStatusCode statusCode, string message) : base(statusCode, message)
            {
            }
        }
    }
}
