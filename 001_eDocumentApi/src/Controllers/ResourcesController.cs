/*
 * Serves HTTP GET endpoints for localisation resources: the cultures and merged resource text of a
 * form or preview, customer info, validation messages, the base resource tables and the API's
 * assembly versions. Each action resolves whether a form id is a preview by looking the GUID up in
 * the Previews table, then fetches either the preview or the latest template through the template
 * handler. Resource text for a form is cached per customer, form and culture for one hour. A
 * nested helper dumps a whole database table as CSV text.
 */
using Autofac;
using Common.Logging;
using eDocument.Api.Core.Handlers.Customer;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Api.Filters;
using eDocument.Core.Applicative;
using eDocument.Core.Web;
using eDocument.Core.Web.Util;
using eDocument.Model;
using eDocument.Server;
using eDocument.Server.Model.Requests;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using ConvertToJsonHandler = eDocument.Api.Core.Handlers.Resources.ConvertToJsonHandler;
using GetResourcesHandler = eDocument.Api.Core.Handlers.Resources.GetResourcesHandler;

namespace eDocument.Api.Controllers {
	/// <summary>
	/// Handlers and the database factory come in through the constructor, while the core service is
	/// created per controller instance.
	/// </summary>
	public class ResourcesController : ApiController {
		private readonly CoreService _service;
		private readonly GetTemplateHandler _getTemplateHandler;
		private readonly IDbFactory _dbFactory;
		private readonly GetValidationMessagesHandler _getValidationMessagesHandler;
		private readonly ICustomerApi _customerApi;
		private static readonly ILog Log = LogManager.GetLogger(typeof(ResourcesController).FullName);

		public ResourcesController(
			GetTemplateHandler getTemplateHandler,
			IDbFactory dbFactory,
			GetValidationMessagesHandler getValidationMessagesHandler,
				ICustomerApi customerApi) {
			_getTemplateHandler = getTemplateHandler;
			_dbFactory = dbFactory;
			_getValidationMessagesHandler = getValidationMessagesHandler;
			_customerApi = customerApi;
			_service = new CoreService();
		}

		/// <summary>
		/// Reads every row of one table into a single in-memory CSV string with a header row of
		/// column names; it opens its own EdocContext rather than using the controller's factory.
		/// </summary>
		internal class GenerateCsv {
			public string Generate(string tableName, string schemaName) {
				using (var db = new EdocContext()) {
					DbConnection conn = db.Database.Connection;
					conn.Open();
					int lineCount = 0;
					using (DbCommand cmd = conn.CreateCommand()) {
						// Note: Parameter cannot be used for schema and table names, so they are quoted as identifiers
						cmd.CommandText = string.Format("SELECT * FROM {0}.{1}", QuoteIdentifier(schemaName), QuoteIdentifier(tableName));

						cmd.CommandType = CommandType.Text;

						var export = new StringBuilder();
						using (DbDataReader dataReader = cmd.ExecuteReader()) {
							int fieldsCount = dataReader.FieldCount;

							string[] headers = new string[fieldsCount];
							var stringTypeIndex = new bool[fieldsCount];
							// Column types are checked once here so each row only reads the flag
							// instead of asking the reader again.
							for (var i = 0; i < fieldsCount; i++) {
								headers[i] = dataReader.GetName(i);
								Type fieldType = dataReader.GetFieldType(i);
								// record which were string and guid values
								if (fieldType == typeof(string) | fieldType == typeof(Guid)) {
									stringTypeIndex[i] = true;
								} else {
									stringTypeIndex[i] = false;
								}
							}
							// Header names are joined as they are, without the quoting or escaping
							// applied to data values.
							export.AppendLine(string.Join(",", headers));

							// These buffers are reused for every row; each slot is overwritten per
							// row, so nothing leaks from one row into the next.
							var fields = new object[fieldsCount];
							var values = new string[fieldsCount];
							var addQuote = new bool[fieldsCount];
							while (dataReader.Read()) {
								lineCount++;
								dataReader.GetValues(fields);
								for (var i = 0; i < fieldsCount; i++) {
									object field = fields[i];
									// replace null and DBnull values with blank value
									if (field == null || field is DBNull) {
										// A null field becomes an empty, unquoted cell even in a
										// string column, so it can be told apart from an empty
										// string, which is written as "".
										addQuote[i] = false;
										values[i] = "";
									} else {
										// only add quote to string and guid values
										addQuote[i] = stringTypeIndex[i];
										values[i] = field.ToString();
									}
								}
								// Every field but the last is followed by a comma, and the last
								// one ends the line, so no trailing comma is written.
								for (var i = 0; i < fieldsCount - 1; i++) {
									AppendField(export, values[i], addQuote[i]);
									export.Append(',');
								}
								AppendField(export, values[fieldsCount - 1], addQuote[fieldsCount - 1]);
								export.AppendLine();
							}
						}

						return export.ToString();
					}
				}
			}

			/// <summary>
			/// Wraps a name in square brackets and doubles any closing bracket inside it; a null
			/// name becomes "[]".
			/// </summary>
			private static string QuoteIdentifier(string name) {
				return "[" + (name ?? "").Replace("]", "]]") + "]";
			}

			/// <summary>
			/// Doubles double quotes and backslashes, then turns real line breaks into the
			/// two-character sequences \n and \r, so each record stays on one physical line; for
			/// example, a"b then a line break then c becomes a""b\nc.
			/// </summary>
			private static string ConvertToCsv(string input) {
				return input.Replace("\"", "\"\"")
							.Replace("\\", "\\\\")
							.Replace("\n", "\\n")
							.Replace("\r", "\\r");
			}

			/// <summary>
			/// Escapes the value first and only then adds surrounding quotes, so the added quotes
			/// are never doubled.
			/// </summary>
			private static void AppendField(StringBuilder sw, string value, bool addQuote) {
				string output = ConvertToCsv(value);
				if (addQuote) {
					sw.AppendFormat("\"{0}\"", output);
				} else {
					sw.Append(output);
				}
			}
		}

		[AcceptVerbs("GET")]
		[Route("{customerId}/cultures/{formId}")]
		[CacheControl(true)]
		public HttpResponseMessage GetAvailableCultures(string customerId, string formId, string library = "i18n") {
			// Only a formId that parses as a GUID and matches a row in Previews is treated as a
			// preview; any other id goes to the template lookup.
			var previewId = Guid.Empty;
			var isValidId = Guid.TryParse(formId, out previewId);
			var isPreview = false;
			using (var db = _dbFactory.CreateDbContext()) {
				if (isValidId) {
					Preview preview = db.Previews.SingleOrDefault(t => t.Id == previewId);
					if (preview != null) {
						isPreview = true;
					}
				}
			}

			IResourceContainerResponse templateServerResponse;
			if (isPreview) {
				templateServerResponse = _getTemplateHandler.GetPreview(_service, formId, customerId);
			} else {
				// get the template. We use this instead of the form resources because we need the culture names
				templateServerResponse = _getTemplateHandler.GetTemplate(formId, customerId, null, latest: true);
			}
			if (!templateServerResponse.IsSuccess) {
				return Request.CreateResponse(HttpStatusCode.BadRequest, JsonStatusResponse.FromResponse(templateServerResponse));
			}
			// The response always has the shape {"cultures": [...]}, one entry per resource; when
			// the template has no resources the array is empty and the status is still 200.
			JObject result = new JObject();
			JArray jCultures = new JArray();
			result["cultures"] = jCultures;
			if (templateServerResponse.Resources != null) {
				foreach (var resource in templateServerResponse.Resources) {
					jCultures.Add(resource.Culture);
				}
				return Request.CreateResponse(HttpStatusCode.OK, result);
			} else {
				return Request.CreateResponse(HttpStatusCode.OK, result);
			}
		}

		[AcceptVerbs("GET")]
		[Route("{customerId}/resources/{formId}")]
		[CacheControl(false)]
		public HttpResponseMessage GetTemplateResource(string customerId, string formId, string culture, string library = "i18n") {
			///if the formid is a guid it might be a preview
			var previewId = Guid.Empty;
			// A non-GUID formId leaves isValidId false, so the Previews lookup is skipped.
			var isValidId = Guid.TryParse(formId, out previewId);

			IResourceContainerResponse templateServerResponse;
			var eForm = default(DOM.eDoc);
			var isPreview = false;

			using (var db = _dbFactory.CreateDbContext()) {
				if (isValidId) {
					Preview preview = db.Previews.SingleOrDefault(t => t.Id == previewId);
					if (preview != null) {
						isPreview = true;
					}
				}
			}

			// The key leaves out library. Each customer gets its own cached entry for a formId
			// and culture.
			var cacheKey = string.Concat("resx_", customerId, "/", formId, "_", culture);
			// When there is no current HttpContext the lookup yields null and the insert below is
			// skipped, so every call rebuilds the resources.
			var result = HttpContext.Current?.Cache.Get(cacheKey) as JObject;
			if (result != null) return Request.CreateResponse(HttpStatusCode.OK, result);

			if (isPreview) {
				var previewTemplateResponse = _getTemplateHandler.GetPreview(_service, formId, customerId);
				templateServerResponse = previewTemplateResponse;
				// The form structure is taken along with the resources because the merge step
				// below needs both.
				eForm = previewTemplateResponse.eDocumentPreview.Form;
			} else {
				var templateResponse = _getTemplateHandler.GetTemplate(formId, customerId, null, latest: true);
				templateServerResponse = templateResponse;
				eForm = templateResponse.Form;
			}
			// A failed fetch returns 400 and is not cached, so the next request tries again.
			if (!templateServerResponse.IsSuccess) {
				return Request.CreateResponse(HttpStatusCode.BadRequest, JsonStatusResponse.FromResponse(templateServerResponse));
			}

			var validationMessagesHandler = new GetTemplateResourceHandler();
			var combinedResources = validationMessagesHandler.Get(culture, templateServerResponse.Resources, eForm);
			// Absolute expiry one hour after insertion with no sliding renewal, so an entry is
			// rebuilt at most an hour after the template changes.
			HttpContext.Current?.Cache.Insert(cacheKey, combinedResources, null, DateTime.Now.AddHours(1), System.Web.Caching.Cache.NoSlidingExpiration);
			return Request.CreateResponse(HttpStatusCode.OK, combinedResources);
		}

		[AcceptVerbs("GET")]
		[Route("api-version")]
		[CacheControl(false)]
		public HttpResponseMessage GetApiVersion() {
			try {
				// The top-level version comes from the assembly this controller is compiled into;
				// the call below assumes that assembly carries an informational version attribute.
				var exAssembly = Assembly.GetExecutingAssembly();
				var infoVer = exAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();

				var result = new JObject();
				result["generatedOnUtc"] = DateTime.Now.ToUniversalTime();
				result["version"] = infoVer.InformationalVersion;

				var assemblies = AppDomain.CurrentDomain.GetAssemblies();
				var assemblyInfo = new JArray();
				foreach (var a in assemblies) {
					// Only loaded assemblies whose full name starts with "eDocument." are listed;
					// those without an informational version are listed by name alone.
					if (!a.FullName.StartsWith("eDocument.")) continue;
					var infoVerA = a.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
					if (infoVerA != null)
						assemblyInfo.Add($"{a.FullName} - {infoVerA.InformationalVersion}");
					else
						assemblyInfo.Add($"{a.FullName}");
				}
				result["assemblies"] = assemblyInfo;
				return Request.CreateResponse(HttpStatusCode.OK, result);
			} catch (Exception ex) {
				Log.Error(ex);
				return Request.CreateResponse(HttpStatusCode.InternalServerError, JsonStatusResponse.FromException(ex));
			}
		}

		[AcceptVerbs("GET")]
		[Route("{customerUsername}/resources/")]
		public async Task<HttpResponseMessage> GetCustomerInfoAsResource(string customerUsername, string culture = null, string library = "i18n") {
			var apiRequest = new GetCustomerAsJsonHandler.GetCustomerAsJsonRequest() {
				Culture = culture,
				CustomerUsername = customerUsername
			};

			// Builds the request from the route username and culture, then returns whatever result
			// the customer API gives, converted to an HTTP response.
			var apiResult = await _customerApi.GetCustomer(apiRequest);
			return apiResult.ToHttpResponseMessage(Request);
		}

		[AcceptVerbs("GET")]
		[Route("{customerId}/resources/common")]
		[CacheControl(true)]
		public HttpResponseMessage Common(string customerId, string culture = null, string library = "i18n") {
			// Json.NET's parser accepts the unquoted property name and single-quoted value, so the
			// body is {"common":"common text"}.
			return Request.CreateResponse(HttpStatusCode.OK, JObject.Parse("{common: 'common text'}"));
		}

		[AcceptVerbs("GET")]
		[Route("{customerId}/resources/validationMessages")]
		public HttpResponseMessage ValidationMessages(string customerId, string culture = null, string library = "i18n") {
			try {
				// The route's customerId is passed as the customer username, and system texts are
				// read from the database.
				GetValidationMessagesHandler.GetValidationMessagesResult result = _getValidationMessagesHandler.Get(new GetValidationMessagesHandler.GetValidationMessagesRequest() {
					UseDbSystemTexts = true,
					CustomerUsername = customerId,
					Culture = culture,
					Library = library
				});
				return Request.CreateResponse(HttpStatusCode.OK, result.Json);
			} catch (Exception e) {
				Log.Error(e);
				return Request.CreateResponse(HttpStatusCode.InternalServerError, JsonStatusResponse.FromException(e));
			}
		}

		[AcceptVerbs("GET")]
		[Route("resources/baseCultures")]
		public HttpResponseMessage BaseCultures() {
			// The base tables are read without change tracking, since the entities are only
			// serialised and never saved.
			using (EdocContext db = _dbFactory.CreateDbContext()) {
				List<ResourceCulture> baseCulteres = db.ResourceCulture.AsNoTracking().ToList();
				return Request.CreateResponse(HttpStatusCode.OK, baseCulteres);
			}
		}

		[AcceptVerbs("GET")]
		[Route("resources/baseCategories")]
		public HttpResponseMessage BaseCategories() {
			using (EdocContext db = _dbFactory.CreateDbContext()) {
				List<ResourceCategory> baseCategories = db.ResourceCategory.AsNoTracking().ToList();
				return Request.CreateResponse(HttpStatusCode.OK, baseCategories);
			}
		}

		[AcceptVerbs("GET")]
		[Route("resources/baseKeys")]
		public HttpResponseMessage BaseKeys() {
			using (EdocContext db = _dbFactory.CreateDbContext()) {
				// Keys with no CustomerId are the shared base keys; customer-specific keys are
				// excluded.
				List<ResourceKey> baseKeys = db.ResourceKey
					.Where(k => k.CustomerId == null)
					.AsNoTracking().ToList();
				return Request.CreateResponse(HttpStatusCode.OK, baseKeys);
			}
		}

		[AcceptVerbs("GET")]
		[Route("resources/baseValues")]
		public HttpResponseMessage BaseValues() {
			using (EdocContext db = _dbFactory.CreateDbContext()) {
				// Only values flagged as base values are returned.
				List<ResourceValue> baseValues = db.ResourceValue
					.Where(v => v.IsBaseValue)
					.AsNoTracking().ToList();
				return Request.CreateResponse(HttpStatusCode.OK, baseValues);
			}
		}
	}
}
