using System;
using System.Data.Entity;
using System.Linq;
using System.Net;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Model;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Customer
{
    /// <summary>
    /// A customer as the viewer's texts: its own texts in the culture, { key: text } (base values first, the
    /// others over them), with "customerUsername", "orgNo", "availableCultures" and "standardCulture".
    /// </summary>
    public class GetCustomerAsJsonHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;

        public GetCustomerAsJsonHandler(IDbFactory dbFactory)
        {
            _dbFactory = dbFactory;
        }

        public JsonResult Get(GetCustomerAsJsonRequest request)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                eDocument.Model.Customer customer = db.Customers.AsNoTracking().SingleOrDefault(c => c.Username == request.CustomerUsername);
                if (customer == null) return new JsonResult(HttpStatusCode.NotFound, $"Fant ikke kunden {request.CustomerUsername}.");

                JObject properties = string.IsNullOrEmpty(customer.JsonProperties) ? new JObject() : JObject.Parse(customer.JsonProperties);
                string standardCulture = (string)properties["standardCulture"];
                Guid[] cultureIds = ResourceHandler.CultureIds(db, string.IsNullOrEmpty(request.Culture) ? standardCulture : request.Culture);

                var texts = (from key in db.ResourceKey
                             join value in db.ResourceValue on key.Id equals value.ResourceKeyId
                             where key.CustomerId == customer.Id && value.CustomerId == customer.Id && cultureIds.Contains(value.ResourceCultureId)
                             select new { key.Key, value.Value, value.IsBaseValue }).ToList();

                var json = new JObject();
                foreach (var text in texts.OrderBy(t => !t.IsBaseValue)) json[text.Key] = text.Value;
                json["customerUsername"] = customer.Username;
                json["orgNo"] = customer.OrgNo;
                json["availableCultures"] = new JArray((customer.AvailableCultures ?? string.Empty)
                    .Split(new[] { ',', ';', '|' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()));
                json["standardCulture"] = standardCulture;
                return new JsonResult(json);
            }
        }

        public class GetCustomerAsJsonRequest
        {
            public string Culture { get; set; }
            public string CustomerUsername { get; set; }
        }
    }
}
