using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Document;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Model;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Category
{
    /// <summary>
    /// A customer's categories, captioned in the culture by the customer's texts of the resource category
    /// <see cref="ResourceCategory.CategoryId"/> (key: the category code) or else by their own caption.
    /// </summary>
    public class GetCategoriesHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;
        private readonly GetActiveTemplatesForCustomerHandler _getActiveTemplatesHandler;

        public GetCategoriesHandler(IDbFactory dbFactory, GetActiveTemplatesForCustomerHandler getActiveTemplatesHandler)
        {
            _dbFactory = dbFactory;
            _getActiveTemplatesHandler = getActiveTemplatesHandler;
        }

        /// <summary>[{ "id", "code", "name", "caption", "templates" (with FillCategoriesWithTemplates) }], by caption.</summary>
        public Result Get(string customerUsername, Options options)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                eDocument.Model.Customer customer = db.Customers.AsNoTracking().SingleOrDefault(c => c.Username == customerUsername);
                if (customer == null) return new Result(HttpStatusCode.NotFound, $"Fant ikke kunden {customerUsername}.");

                Guid[] cultureIds = ResourceHandler.CultureIds(db, options.Culture);
                Dictionary<string, string> captions = (from key in db.ResourceKey
                                                       join value in db.ResourceValue on key.Id equals value.ResourceKeyId
                                                       where key.CustomerId == customer.Id && key.ResourceCategoryId == ResourceCategory.CategoryId
                                                             && cultureIds.Contains(value.ResourceCultureId)
                                                       select new { key.Key, value.Value }).ToList()
                    .GroupBy(c => c.Key).ToDictionary(g => g.Key, g => g.First().Value);

                var result = new JArray();
                foreach (eDocument.Model.Category category in db.Category.AsNoTracking().Where(c => c.CustomerId == customer.Id).ToList()
                             .OrderBy(c => captions.TryGetValue(c.Code ?? string.Empty, out string text) ? text : c.Caption, StringComparer.CurrentCultureIgnoreCase))
                {
                    var json = new JObject(
                        new JProperty("id", category.Id),
                        new JProperty("code", category.Code),
                        new JProperty("name", category.Name),
                        new JProperty("caption", captions.TryGetValue(category.Code ?? string.Empty, out string caption) ? caption : category.Caption));
                    if (options.FillCategoriesWithTemplates)
                        json["templates"] = _getActiveTemplatesHandler.Get(db, customer, options.Culture, category.Id);
                    result.Add(json);
                }
                return new Result(result);
            }
        }

        public class Options
        {
            public bool FillCategoriesWithTemplates { get; set; }
            public string Culture { get; set; }
        }

        public class Result : JsonResult
        {
            public Result(JToken content) : base(content)
            {
            }

            public Result(HttpStatusCode statusCode, string message) : base(statusCode, message)
            {
            }
        }
    }
}
