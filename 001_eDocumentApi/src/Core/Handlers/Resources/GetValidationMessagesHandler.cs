using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Resources;
using eDocument.Api.Common;
using eDocument.Controls;
using eDocument.Model;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Resources
{
    /// <summary>
    /// The messages of the validation rules, { key: text }, in a culture: the engine's own (eDocument.Controls/
    /// ValidationMessages.resx, built into the assembly) and, with UseDbSystemTexts, the texts of the resource
    /// category "ValidationMessages" in the database, the customer's own over the base ones.
    /// </summary>
    public class GetValidationMessagesHandler : IApiService
    {
        public const string ResourceName = "ValidationMessages";
        public const string DefaultCulture = "nb-NO";

        private readonly IDbFactory _dbFactory;

        public GetValidationMessagesHandler(IDbFactory dbFactory)
        {
            _dbFactory = dbFactory;
        }

        public GetValidationMessagesResult Get(GetValidationMessagesRequest request)
        {
            string cultureName = ResourceHandler.NormalizeCulture(request.Culture);
            var culture = new CultureInfo(string.IsNullOrEmpty(cultureName) ? DefaultCulture : cultureName);

            var json = new JObject();
            var manager = new ResourceManager(typeof(Field).Namespace + "." + ResourceName, typeof(Field).Assembly);
            foreach (DictionaryEntry entry in manager.GetResourceSet(CultureInfo.InvariantCulture, true, true))
                json[(string)entry.Key] = manager.GetString((string)entry.Key, culture);

            if (request.UseDbSystemTexts)
            {
                using (EdocContext db = _dbFactory.CreateDbContext())
                {
                    Guid? customerId = db.Customers.Where(c => c.Username == request.CustomerUsername).Select(c => (Guid?)c.Id).SingleOrDefault();
                    Guid[] cultureIds = ResourceHandler.CultureIds(db, culture.Name);
                    var texts = (from key in db.ResourceKey
                                 join category in db.ResourceCategory on key.ResourceCategoryId equals category.Id
                                 join value in db.ResourceValue on key.Id equals value.ResourceKeyId
                                 where category.Name == ResourceName && cultureIds.Contains(value.ResourceCultureId)
                                       && (key.CustomerId == null || key.CustomerId == customerId)
                                 select new { key.Key, key.CustomerId, value.Value }).ToList();
                    // Base texts first, so the customer's own overwrite them.
                    foreach (var text in texts.OrderBy(t => t.CustomerId.HasValue))
                        json[text.Key] = text.Value;
                }
            }
            return new GetValidationMessagesResult { Json = json };
        }

        public class GetValidationMessagesRequest
        {
            public bool UseDbSystemTexts { get; set; }
            public string CustomerUsername { get; set; }
            public string Culture { get; set; }
            public string Library { get; set; }
        }

        public class GetValidationMessagesResult
        {
            public JObject Json { get; set; }
        }
    }
}
