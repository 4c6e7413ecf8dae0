using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Controls;
using eDocument.Core.Model;
using eDocument.Core.Service;
using eDocument.Core.Web;
using eDocument.DOM;
using eDocument.Model;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Instance
{
    using Customer = eDocument.Model.Customer;
    using Instance = eDocument.Model.Instance;

    /// <summary>What the instance handlers share: the customer, the rights of the user, new models and the answers.</summary>
    public abstract class InstanceHandler
    {
        public const string RefIdHeader = "X-edoc-RefId";
        public const string RequiredSecurityLevelHeader = "X-edoc-requiredSecurityLevel";

        private const string ReferenceCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        private readonly bool _debug;

        protected InstanceHandler(IDbFactory dbFactory, GetTemplateHandler getTemplateHandler, ICoreModelKeyStore coreModelKeyStore,
            IConfigurationSettings configurationSettings, IClock clock)
        {
            DbFactory = dbFactory;
            GetTemplateHandler = getTemplateHandler;
            PrivateKey = coreModelKeyStore.GetKey();
            Clock = clock;
            _debug = configurationSettings.IsDebug;
        }

        protected IDbFactory DbFactory { get; }
        protected GetTemplateHandler GetTemplateHandler { get; }
        protected RSACryptoServiceProvider PrivateKey { get; }
        protected IClock Clock { get; }

        /// <summary>The customer of a username, or of an id (as the jobs name it); null when there is none.</summary>
        public static Customer FindCustomer(EdocContext db, string customer)
        {
            Guid.TryParse(customer, out Guid id);
            return db.Customers.AsNoTracking().FirstOrDefault(c => c.Username == customer || (id != Guid.Empty && c.Id == id));
        }

        /// <summary>The security level the customer's subscription to the template asks of the user; 0 when none.</summary>
        protected static int RequiredSecurityLevel(EdocContext db, Guid customerId, Guid templateId)
        {
            return db.Subscriptions.AsNoTracking()
                .Where(s => s.TemplateId == templateId && s.SubscribedByCustomerId == customerId)
                .Select(s => (int?)s.SecurityLevel).FirstOrDefault() ?? 0;
        }

        /// <summary>Whether the user is an administrator of the customer (or a super administrator).</summary>
        protected static bool IsAdminOf(EdocContext db, ApiUser apiUser, Guid customerId)
        {
            if (!Guid.TryParse(apiUser?.AdminUserId, out Guid adminUserId)) return false;
            return db.AdminUsers.Any(a => a.Id == adminUserId && a.IsSuperAdmin)
                || db.AdminUserOnCustomer.Any(a => a.AdminUserId == adminUserId && a.CustomerId == customerId);
        }

        /// <summary>A new reference number: six capital letters, as the case mail fetcher finds it in a reply's subject ("[ABCDEF]").</summary>
        public static string NewReferenceNumber()
        {
            var bytes = new byte[6];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            return new string(bytes.Select(b => ReferenceCharacters[b % ReferenceCharacters.Length]).ToArray());
        }

        /// <summary>
        /// Fills a new model: each field with its prefill for the user, else its default, and each repeating
        /// container with its least number of items.
        /// </summary>
        protected static void FillNew(eDoc form, CoreModel model, ApiUser apiUser)
        {
            FieldSearcher.Walk(form.Pages, null, model.GetItems, (control, containerId) =>
            {
                string key = FieldSearcher.GetKey(containerId, control.Name);
                if (control is RepeatingContainer repeat)
                {
                    while (model.GetItems(key).Count < repeat.MinItems) model.AddItem(key);
                }
                else if (control is Field field)
                {
                    string value = ModelService.PrefillValue(field, apiUser) ?? field.DefaultValue;
                    if (value != null) model.SetValue(key, value);
                }
            });
        }

        /// <summary>Sets the values of { key: value } (the values of a new or resumed instance given with the request).</summary>
        protected static void SetValues(CoreModel model, JObject values)
        {
            foreach (JProperty value in values?.Properties() ?? Enumerable.Empty<JProperty>())
                if (value.Value is JValue) model.SetValue(value.Name, (string)value.Value);
        }

        protected JObject Serialize(eDoc form, CoreModel model)
        {
            return model.JsonSerialize(form, PrivateKey, _debug);
        }

        /// <summary>{ "model", "refId", "autosaveId" } with the reference number in its header.</summary>
        protected T Answer<T>(eDoc form, CoreModel model) where T : JsonResult, new()
        {
            var result = new T
            {
                Content = new JObject(
                    new JProperty("model", Serialize(form, model)),
                    new JProperty("refId", model.ReferenceNumber),
                    new JProperty("autosaveId", model.AutosaveId?.ToString()))
            };
            if (model.ReferenceNumber != null) result.Headers.Add(Tuple.Create(RefIdHeader, model.ReferenceNumber));
            return result;
        }

        public static T Failure<T>(HttpStatusCode statusCode, string message) where T : Result, new()
        {
            return new T { StatusCode = statusCode, IsSuccess = false, Message = message };
        }

        /// <summary>401, with the security level the user must log in with.</summary>
        public static T LogInRequired<T>(int securityLevel) where T : Result, new()
        {
            T result = Failure<T>(HttpStatusCode.Unauthorized, "Du må logge inn for å bruke skjemaet.");
            result.Headers.Add(Tuple.Create(RequiredSecurityLevelHeader, securityLevel.ToString()));
            return result;
        }
    }
}
