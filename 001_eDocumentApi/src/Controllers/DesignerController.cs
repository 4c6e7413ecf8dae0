/*
 * Serves the web form designer's HTTP endpoints for one customer, identified by username in the
 * route: creating, copying, converting, versioning, previewing, publishing and rendering form
 * templates. Nearly every action first runs a role check and returns that check's error response
 * when it fails. It then opens a short-lived database context to resolve the customer and a
 * template owned by that customer. Template versions live in two places that must stay in step: a
 * TemplateVersion row, and a JSON file named after the version id under TemplateVersionFolder.
 * Per-culture text is kept in resx files named from the template id, version id and culture code.
 * Publishing is split into a pre-check through the designer API, saving a draft, setting the
 * current version and activating the subscription, always in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Resources;
using System.Text;
using System.Web.Http;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers;
using eDocument.Api.Core.Handlers.Designer;
using eDocument.Api.Filters;
using eDocument.Core.Actions;
using eDocument.Core.Web;
using eDocument.Core.Web.Filters;
using eDocument.Core.Web.Token;
using eDocument.DOM;
using eDocument.Model;
using eDocument.Server;
using eDocument.Server.BLL.AbstractionLayer;
using eDocument.Server.Model;
using eDocument.Server.Model.Requests;
using eDocument.Server.Model.Requests.DesignerService;
using eDocument.Server.Model.Responses;
using eDocument.Server.Services;
using eDocument.Server.Services.DomainServices.DataLoginServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Controllers
{
    [ApiFilter]
    [TokenFilterConfig(true)]
    public partial class DesignerController : ApiController
    {
        /// <summary>
        /// Factory for the database context; each action opens its own context, and several actions
        /// open a second one later, so entities loaded in the first are no longer tracked when the
        /// second saves.
        /// </summary>
        private readonly IDbFactory _dbFactory;
        private readonly IConfigurationSettings _configurationSettings;
        /// <summary>
        /// File system abstraction used to write, read and check the JSON files that hold each
        /// version's form under TemplateVersionFolder; resx files are written and read by the ResX
        /// classes on their real paths.
        /// </summary>
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Supplies every CreatedOn timestamp set in this controller, for templates, versions and
        /// subscriptions.
        /// </summary>
        private readonly IClock _clock;
        /// <summary>
        /// Performs the binary-to-JSON conversion, the publish pre-check and the template listing
        /// that several endpoints return or inspect.
        /// </summary>
        private readonly IDesignerApi _designerApi;
        private readonly FriendlyPdfGeneratorHandler _friendlyPdfGeneratorHandler;
        /// <summary>
        /// Used after conversion to store the autocompleteSearch and autocompleteFact field
        /// relations of a deserialized form.
        /// </summary>
        private readonly ITemplateVersionRepository _templateVersionRepository;
        /// <summary>
        /// Source of the customer's licensed modules; its asynchronous result is read with .Result,
        /// so the request thread blocks until the licence lookup finishes.
        /// </summary>
        private readonly LicenseHandler _licenseHandler;

        /// <summary>
        /// Status labels returned by GetStatus and compared against the status query parameter;
        /// PublishExistingVersion and DeliverToCustomer compare them case-sensitively, while
        /// GetLastSavedAndActivated lower-cases both sides first.
        /// </summary>
        public const string STATUS_ACTIVE = "Aktiv";
        public const string STATUS_INACTIVE = "Inaktiv";
        public const string STATUS_CHANGED = "Endret";
        public const string STATUS_INPROGRESS = "I arbeid";
        private static readonly ILog Log = LogManager.GetLogger(typeof(DesignerController).FullName);
        

        /// <summary>
        /// Stores the injected collaborators; none of them is checked for null here, so a missing
        /// dependency only shows up when an action uses it.
        /// </summary>
        public DesignerController(IDbFactory dbFactory, IConfigurationSettings configurationSettings, IFileSystem fileSystem, IClock clock, IDesignerApi designerApi, FriendlyPdfGeneratorHandler friendlyPdfGeneratorHandler, ITemplateVersionRepository templateVersionRepository, LicenseHandler licenseHandler)
        {
            _dbFactory = dbFactory;
            _configurationSettings = configurationSettings;
            _fileSystem = fileSystem;
            _clock = clock;
            _designerApi = designerApi;
            _friendlyPdfGeneratorHandler = friendlyPdfGeneratorHandler;
            _templateVersionRepository = templateVersionRepository;
            _licenseHandler = licenseHandler;
        }

        /// <summary>
        /// Runs the same conversion as ConvertBinaryToJson with canConvert set to true and returns
        /// the designer API's result unchanged; nothing is written to the database or disk here,
        /// and no designer role check runs in this method.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/canConvertBinaryToJson")]
        [TokenAuthenticationFilter(true)]
        public Result<JObject> CanConvertBinaryToJson(string customerId, Guid templateId)
        {
            // The principal is turned into an ApiUser so the designer API can apply its own checks
            // for the calling admin.
            var user = ApiUser.FromPrincipal(User);
            return _designerApi.ConvertBinaryToJson(user, templateId, canConvert: true);
        }

        /// <summary>
        /// Converts a template's stored binary form into designer JSON and turns it into a new
        /// draft version. The steps are: role check, customer and ownership lookup, conversion,
        /// clean-up, validation, version row, JSON file, commit, field relations, and finally the
        /// resx files. Any failure before the commit returns 400 and leaves the database untouched.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/convertBinaryToJson")]
        [TokenAuthenticationFilter(true)]

        public Result<JObject> ConvertBinaryToJson(string customerId, Guid templateId)
        {
            HttpResponseMessage errorResponse;
            // The role check's own error response is discarded here; a caller without rights
            // always gets the fixed 400 message below.
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return new Result<JObject>(HttpStatusCode.BadRequest, "Bruker har ikke rettigheter til å konventere.");
            }
            using (var db = _dbFactory.CreateDbContext())
            {
                // Customers are matched on Username, which is the customerId route value, not a
                // Guid.
                var customer = db.Customers.SingleOrDefault(x => x.Username == customerId);
                if (customer == null)
                {
                    return new Result<JObject>(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId + ".");
                }

                // Matching on both template id and customer id stops a caller from converting a
                // template that belongs to another customer.
                var template = db.Templates.SingleOrDefault(t => t.Id == templateId && t.CustomerId == customer.Id);
                if (template == null)
                {
                    return new Result<JObject>(HttpStatusCode.BadRequest, string.Format("Kan ikke hente template for id {0}.", templateId));
                }

                // canConvert false asks the designer API for the converted content itself; its
                // result is returned as-is when it fails, so the caller sees the API's own status
                // and message.
                var convertedForm =  _designerApi.ConvertBinaryToJson(ApiUser.FromPrincipal(User), templateId, canConvert: false);
                if (!convertedForm.IsSuccess)
                {
                    return convertedForm;
                }

                // The converted content carries the form under FormJson; a missing property and an
                // empty value both end in the 400 below.
                var json = convertedForm.Content["FormJson"] != null ? convertedForm.Content["FormJson"].ToString() : string.Empty;

                if (string.IsNullOrEmpty(json))
                {
                    return new Result<JObject>(HttpStatusCode.BadRequest, "Kunne ikke konventere skjema. Fikk ikke tak i json for form.");
                }

                //Some json must be fixed before it will parse correctly to an Json token.
                var form = this.CleanUpJson<JObject>(json);
                // CleanUpJson returns null only when the text parses to nothing; text that is not
                // JSON makes the deserializer throw instead of reaching this branch.
                if (form == null)
                {
                    return new Result<JObject>(HttpStatusCode.BadRequest, "Kunne ikke konventere skjema. Opprydding i json feilet.");
                }

                HttpResponseMessage errorMsg;
                // The same validation as Preview: the cleaned form must deserialize into an eDoc
                // without errors, and the collected error JSON is appended to the message text.
                if (IsInvalidFormJson(form, out errorMsg))
                {
                    return new Result<JObject>(HttpStatusCode.BadRequest, "Kunne ikke konventere skjema." + errorMsg.Content.ReadAsStringAsync().Result);
                }
   
                var user = ApiUser.FromPrincipal(User);
                // The new version id names both the TemplateVersion row and the JSON file written
                // by SaveFile, so the same value must be used for both.
                var newVersionId = Guid.NewGuid();

                // The draft branches from the template's current version through ParentVersionId,
                // which ResumeDraft and GetVersionNumberForDraft later follow back.
                var version = new TemplateVersion
                {
                    Id = newVersionId,
                    CreatedOn = _clock.Now,
                    TemplateId = templateId,
                    IsDraft = true,
                    ParentVersionId = template.CurrentVersionId,
                    Comment = string.Empty,
                    CreatedByAdminUserId = new Guid(user.AdminUserId)
                };

                // The editing lock is set here and cleared again before SaveChanges, so after this
                // action commits, CurrentlyEditedByAdminUserId is null.
                template.CurrentlyEditedByAdminUserId = new Guid(user.AdminUserId);

                db.TemplateVersions.Add(version);

                // Save json file
                errorMsg = SaveFile(form, newVersionId);
                // SaveFile only returns 200, so a failed write surfaces as an exception from
                // WriteAllText rather than through this branch; either way the version row has not
                // been committed yet.
                if (!errorMsg.IsSuccessStatusCode)
                {
                    return new Result<JObject>(HttpStatusCode.BadRequest, "Kunne ikke konventere skjema." + errorMsg.Content.ReadAsStringAsync().Result);
                }

                // CreatedOn is stamped again after the file write, and the converting admin is
                // recorded as the last saver shown by GetVersions.
                version.CreatedOn = _clock.Now;
                version.LastSavedByAdminUserId = new Guid(user.AdminUserId);

                if (!errorMsg.IsSuccessStatusCode)
                {
                    return new Result<JObject>(HttpStatusCode.BadRequest, "Kunne ikke konventere skjema." + errorMsg.Content.ReadAsStringAsync().Result);
                }

                // Marks the template as edited in the web designer and releases the lock in the
                // same unit of work that adds the version row.
                template.IsMaintainedInWebDesigner = true;
                template.CurrentlyEditedByAdminUserId = null;
                // Committing only after the JSON file exists means a committed version row always
                // has its file, though a file can be left without a row if this save throws.
                db.SaveChanges();

                // Update the database for autocompleteSearch and autocompleteFact relations
                var document = eDoc.JsonDeserialize(form);
                // Runs after the commit and works on the deserialized eDoc, not on the raw JSON.
                _templateVersionRepository.SetupFieldRelationSupport(template, document);


                var versionItem = new VersionItem
                {
                    eDocumentTemplateVersionID = newVersionId
                };

                // Per-culture texts from the conversion are written as resx files for the new
                // version; an exception here reaches the caller even though the version is already
                // committed.
                CreateResxForConvertedForm(convertedForm, template, versionItem);
                

                // versionNumber is always 0 because the new row is an unpublished draft.
                return new Result<JObject>(HttpStatusCode.OK, new JObject(
                    new JProperty("isSuccess", true), 
                    new JProperty("versionId", versionItem.eDocumentTemplateVersionID), 
                    new JProperty("versionNumber", 0)));
            }
        }

        /// <summary>
        /// Writes one resx file per culture listed in the comma-separated AvailableCultures value
        /// of the conversion result. Each culture's entry under LanguageJson is expected to hold
        /// group objects whose properties are flattened into a single key/value list. ResxToJson
        /// later reads these files back by the same name pattern.
        /// </summary>
        private void CreateResxForConvertedForm(Result<JObject> convertedForm, Template template, VersionItem versionItem)
        {
            var availableCulturesStr = convertedForm.Content["AvailableCultures"] != null ? convertedForm.Content["AvailableCultures"].ToString() : string.Empty;
            // RemoveEmptyEntries drops blanks, so "nb-NO,,en-GB" yields two cultures; an absent or
            // empty value means no files are written at all.
            var availableCultures = !string.IsNullOrEmpty(availableCulturesStr) ? availableCulturesStr.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries) : null;
            // When LanguageJson is missing, an empty-string token stands in, so the per-culture
            // lookups find nothing and every culture is skipped.
            var languageJson = convertedForm.Content["LanguageJson"] ?? string.Empty;
            if (availableCultures != null)
            {
                foreach (var cultureCode in availableCultures)
                {
                    // ResourceFolder is joined with no separator, so it must end with one; for
                    // culture en-GB the file name is the template id, '#', the version id and
                    // "_en-GB.resx".
                    var resourceFilePath = string.Format("{0}{1}#{2}_{3}.resx", _configurationSettings.ResourceFolder, template.Id, versionItem.eDocumentTemplateVersionID, cultureCode);
                    var cultureCodeResources = languageJson.SelectToken(cultureCode)?.ToObject<JToken>();
                    // A culture with no entry, or with an empty one, gets no file, so ResxToJson
                    // simply leaves it out later.
                    if (cultureCodeResources == null || !cultureCodeResources.HasValues)
                    {
                        continue;
                    }

                    // ResXResourceWriter writes the file when it is disposed, so the using block
                    // is what actually produces the file on disk.
                    using (var resourseFile = new ResXResourceWriter(resourceFilePath))
                    {
                        // Only object children are read and their nesting is discarded; keys from
                        // different groups all land in one flat resource list.
                        foreach (var groupObject in cultureCodeResources.Children().OfType<JObject>())
                        {
                            foreach (var prop in groupObject.Properties())
                            {
                                resourseFile.AddResource(prop.Name, prop.Value.ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses text in two passes: first into an untyped token to check it is JSON, then
        /// re-serialized and deserialized as T. It returns default(T) for null input or a JSON
        /// null.
        /// </summary>
        private T CleanUpJson<T>(string jsonData)
        {
            if (jsonData != null)
            {
                // Every apostrophe followed by s is removed anywhere in the text, in keys and
                // values alike, so "name's" becomes "names" and the form's text content changes.
                var mod = jsonData.Replace("\'s", "s"); // An invalid json with "id": "gårdens id's " on norwegian custiomer. Add escape for ' 
                // Malformed JSON throws from here rather than returning default.
                var o = JsonConvert.DeserializeObject(mod);
                if (o != null)
                {
                    // Deserializing from o.ToString() turns the untyped result into the requested
                    // type, here a JObject.
                    return JsonConvert.DeserializeObject<T>(o.ToString());
                }
            }
            return default(T);
        }

        /// <summary>
        /// Lists the customer's viewers sorted by name as id/name pairs for the designer's preview
        /// choice.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/viewers")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage Viewers(string customerId)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                // Single throws when the username is unknown, so a missing customer ends in an
                // exception rather than a 400 response.
                var customer = db.Customers.AsNoTracking().Single(u => u.Username == customerId);
                var viewers = db.Viewers.AsNoTracking().Where(x => x.CustomerId == customer.Id).OrderBy(x => x.Name).ToList();

                var viewerItem = new List<ViewerItem>();
                foreach (var v in viewers)
                {
                    viewerItem.Add(new ViewerItem
                    {
                        eDocumentViewerID = v.Id.ToString(),
                        name = v.Name
                    });
                }
                // The list is serialized to text first and that text is handed to CreateResponse
                // as the value, a pattern most actions here share, so the formatter writes it as a
                // string value.
                var response = JsonConvert.SerializeObject(viewerItem);
                return Request.CreateResponse(response);
            }
        }

        /// <summary>
        /// Builds a preview of the unsaved form in the body, which carries "form", "resources" and
        /// optionally viewer data. It returns the preview URL produced by CreatePreviewHandler.
        /// Nothing is saved to the template or its versions.
        /// </summary>
        [HttpPost]
        [Route("{customerId}/designer/preview")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage Preview([FromBody] JObject jsonForm, string customerId, Guid? viewerId = null)
        {
            HttpResponseMessage errorResponse;
            var isSuperUserOrDesigner = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isSuperUserOrDesigner)
            {
                return errorResponse;
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.SingleOrDefault(x => x.Username == customerId);
                if (customer == null) throw new Exception("Customer with username not found: " + customerId); // <- to be sure we dont get {00000000-0000-0000-0000-000000000000}

                // The query is not run here; Any, Count and Single below each run it again against
                // the database.
                var viewers = db.Viewers.Where(x => x.CustomerId == customer.Id);
                if (!viewers.Any()) throw new Exception("Customer has no viewers: " + customerId);

                // With exactly one viewer, its id replaces any viewerId passed by the caller; with
                // two or more, the passed value or the body decides.
                if (viewers.Count() == 1) viewerId = viewers.Single().Id;

                // With several viewers and no query value, GetViewerId must find a viewer id in
                // the body, or its failure response is returned.
                if (!viewerId.HasValue)
                {
                    var getViewerIdResponse = GetViewerId(jsonForm, out var viewerIdGuid);
                    if (!getViewerIdResponse.IsSuccessStatusCode)
                    {
                        return getViewerIdResponse;
                    }

                    viewerId = viewerIdGuid;
                }

                // The form is copied out of the body with ToObject, so later edits to it leave
                // jsonForm unchanged.
                var form = jsonForm.SelectToken("form")?.ToObject<JObject>();
                if (form == null)
                {
                    return Request.CreateResponse(HttpStatusCode.NoContent, @"Form finnes ikke i json");
                }
                
                // Validate form json, does the json form deserialize to an Edoc object? 
                HttpResponseMessage validationErrorResponseMessage;
                // A form that does not deserialize to an eDoc stops the preview with the
                // validator's 400 and its JSON error list.
                if (IsInvalidFormJson(form, out validationErrorResponseMessage))
                {
                    return validationErrorResponseMessage;
                }

                // The preview request carries the customer username as credentials and as
                // CustomerId, with field-level forward and backward validation; the resources are
                // set on it afterwards.
                var formDocument = (new PreviewRequest
                {
                    DocumentJson = form.ToString(Formatting.Indented),
                    RequestID = Guid.NewGuid().ToString(),
                    Credentials = new Server.Model.Credentials
                    {
                        Username = customerId
                    },
                    ViewerId = viewerId.Value,
                    ForwardValidationMode = ForwardValidationMode.Field,
                    BackwardValidationMode = BackwardValidationMode.Field,
                    CustomerId = customerId
                });

                // Missing resources return 204 like a missing form, so a client must treat that
                // status as a failure here.
                var resources = jsonForm.SelectToken("resources")?.ToObject<JObject>();
                if (resources == null)
                {
                    return Request.CreateResponse(HttpStatusCode.NoContent, @"Resources finnes ikke i json");
                }

                // SetResources converts the body's resources into the form the preview request
                // needs, or fails with its own response.
                var setResourceResponse = SetResources(customerId, resources, out var resourcesToPrevew);
                if (!setResourceResponse.IsSuccessStatusCode)
                {
                    return setResourceResponse;
                }
                formDocument.Resources = resourcesToPrevew;

                // The preview is produced by the generic service pipeline with
                // CreatePreviewHandler; a failed response turns into 400 with its message.
                var response = formDocument.GenericService<PreviewRequest, PreviewResponse, CreatePreviewHandler>();
                if (!response.IsSuccess)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, response.Message);
                }
                var previewerItem = new PreviewerItem
                {
                    url = response.PreviewUrl,
                };
                // Only the URL reaches the client, wrapped in a PreviewerItem and serialized to
                // text.
                var r = JsonConvert.SerializeObject(previewerItem);
                return Request.CreateResponse(r);
            }
        }
        
        /// <summary>
        /// Validate the form json by deserializing it to an eDoc object, 
        /// </summary>
        /// <param name="form"></param>
        /// <param name="validationErrorResponseMessage"></param>
        /// <returns></returns>
        private static bool IsInvalidFormJson(JObject form, out HttpResponseMessage validationErrorResponseMessage)
        {
            // A null form throws rather than counting as invalid; for a valid form the out
            // response stays null, so callers may read it only when true is returned.
            if (form == null) throw new ArgumentNullException(nameof(form));
            validationErrorResponseMessage = null;

            // Try to read the json to edoc- object to check for errors. 
            eDoc.JsonDeserialize(form, out var errorMsg);

            // Only a non-empty error array marks the form invalid; a null array or zero messages
            // both count as valid.
            if (errorMsg != null &&  errorMsg.Length > 0)
            {
                var validationErrorJson = new JArray();
                foreach (var message in errorMsg) validationErrorJson.Add(message);

                // The 400 response carries the messages as an indented JSON array in UTF-8, which
                // Preview and the publish actions return directly.
                validationErrorResponseMessage = new HttpResponseMessage(HttpStatusCode.BadRequest);
                validationErrorResponseMessage.Content = new StringContent(validationErrorJson.ToString(Formatting.Indented), Encoding.UTF8, "application/json");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens a new draft version for editing, branched from the given version or the current
        /// one. If another admin holds the template's edit lock, it returns 409 with that editor's
        /// details instead. On success it returns the new version id.
        /// </summary>
        [HttpPost]
        [Route("{customerId}/designer/createversion")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage CreateVersion(string customerId, Guid templateId, Guid? templateVersionId = null)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }
            var apiUser = ApiUser.FromPrincipal(User);

            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.SingleOrDefault(x => x.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId + ".");
                }

                var template = db.Templates.SingleOrDefault(t => t.Id == templateId && t.CustomerId == customer.Id);
                if (template == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, string.Format("Kan ikke hente template for id {0}.", templateId));
                }

                // Without an explicit version, the draft branches from the template's current
                // version.
                if (!templateVersionId.HasValue)
                {
                    templateVersionId = template.CurrentVersionId;
                }
                // A lock held by the calling admin does not block, so the same admin can reopen
                // the template and get a fresh draft.
                var isEditedByOthers = IsEditedByOthers(template, apiUser);
                if (!isEditedByOthers)
                {
                    // An existing draft is removed before the new one is added, which keeps at
                    // most one draft per template; the SingleOrDefault draft lookups elsewhere
                    // depend on that.
                    ifDraftExists(customerId, templateId);
                    var newVersionId = Guid.NewGuid();
                    // Version is not set here, so the row keeps whatever the entity's default is;
                    // only a later publish assigns a number.
                    var version = new TemplateVersion
                    {
                        Id = newVersionId,
                        CreatedOn = _clock.Now,
                        TemplateId = templateId,
                        IsDraft = true,
                        ParentVersionId = templateVersionId,
                        Comment = string.Empty,
                        CreatedByAdminUserId = new Guid(apiUser.AdminUserId)
                    };

                    // The lock and the new row are saved together, so other admins see the lock
                    // from the moment the draft exists.
                    template.CurrentlyEditedByAdminUserId = new Guid(apiUser.AdminUserId);
                    db.TemplateVersions.Add(version);
                    db.SaveChanges();

                    var versionItem = new VersionItem
                    {
                        eDocumentTemplateVersionID = newVersionId
                    };

                    var response = JsonConvert.SerializeObject(versionItem);
                    return Request.CreateResponse(response);
                }
                // Reached only when someone else holds the lock; GetEditor always answers 409.
                return GetEditor(template, db);
            }
        }

        /// <summary>
        /// Deletes the template's draft, if any, through DeleteVersion, using its own database
        /// context. SingleOrDefault throws if more than one draft row exists for the template.
        /// </summary>
        private void ifDraftExists(string customerId, Guid templateId)
        {
            using (var db = _dbFactory.CreateDbContext())
            {
                var draft = db.TemplateVersions.SingleOrDefault(v => v.TemplateId == templateId && v.IsDraft == true);
                if (draft != null)
                {
                    DeleteVersion(customerId, draft.Id);
                }
            }
        }

        // if template is currently editedBy Someone else
        // return true if currently editedBy is someone 
        // else retun false
        private static bool IsEditedByOthers(Template template, ApiUser apiUser)
        {
            // A null lock or a lock held by the same admin yields false. new Guid throws
            // FormatException when the caller's AdminUserId is not a Guid string.
            if (template.CurrentlyEditedByAdminUserId != null && template.CurrentlyEditedByAdminUserId != new Guid(apiUser.AdminUserId))
                // hvis noen redigerer endringen som ikke er lagret og ikke er meg          
                return true;
            return false;
        }

        /// <summary>
        /// Returns the template's form id, template id and current version id, plus the id of a
        /// specific version. Without a version number that is the draft; with one, it is the
        /// published version with that number.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/getversionid")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetVersionId(string customerId, Guid templateId, double? version = null)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }
            using (var db = _dbFactory.CreateDbContext())
            {
                var templateVersion = new TemplateItem();

                var customer = db.Customers.SingleOrDefault(x => x.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId + ".");
                }
                var template = db.Templates.SingleOrDefault(t => t.Id == templateId && t.CustomerId == customer.Id);
                if (template == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, string.Format("Kan ikke hente template {0}.", templateId));
                }
                templateVersion.formid = template.FormId;
                templateVersion.eDocumentTemplateID = templateId;
                templateVersion.currentVersionId = template.CurrentVersionId;
                // The current version id is the fallback, so when no matching draft or numbered
                // version exists, templateVersionID equals currentVersionId.
                templateVersion.templateVersionID = template.CurrentVersionId;

                TemplateVersion templateVersionObject;
                // No number means the draft is wanted; SingleOrDefault throws if the template has
                // more than one draft.
                if (!version.HasValue)
                {
                    templateVersionObject = db.TemplateVersions.SingleOrDefault(v => v.TemplateId == templateId && v.IsDraft == true);
                }
                else
                {
                    // A number selects a non-draft version compared exactly, so 2 matches a stored
                    // 2.0 but not 2.5.
                    templateVersionObject = db.TemplateVersions.SingleOrDefault(v => v.TemplateId == templateId && v.IsDraft == false && v.Version == version);
                }
                if (templateVersionObject != null) templateVersion.templateVersionID = templateVersionObject.Id;
                var response = JsonConvert.SerializeObject(templateVersion);
                return Request.CreateResponse(response);
            }
        }


        /// <summary>
        /// Lists a template's versions with their number, date, comment, and the display names of
        /// the admins who last saved and activated them.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/getversions")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetVersions(string customerId, Guid templateId)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            // Loaded in one context and read in a second, so the version entities are detached
            // when the admin lookups run.
            List<TemplateVersion> templateVersionsFull = null;

            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.SingleOrDefault(x => x.Username == customerId);
                if (!db.Templates.Any(t => t.Id == templateId && t.CustomerId == customer.Id))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, string.Format("Kan ikke hente template {0}.", templateId));
                }
                // AsNoTracking, because the rows are only read to build the response.
                templateVersionsFull =
                    db.TemplateVersions.AsNoTracking().Where(v => v.TemplateId == templateId).ToList();
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                var versions = new List<VersionItem>();

                foreach (var singleVersion in templateVersionsFull)
                {
                    // Version 0 rows are skipped; CreateTemplate and CopyTemplate create their
                    // drafts with Version 0, so unpublished drafts do not appear in the list.
                    if (singleVersion.Version == 0)
                    {
                        continue;
                    }
                    var lastSavedByAdminUserId = singleVersion.LastSavedByAdminUserId;
                    var activatedByAdminUserId = singleVersion.ActivatedByAdminUserId;

                    // Two admin lookups per version; a missing or null admin id simply yields an
                    // empty name.
                    var lastSavedByAdminUser = db.AdminUsers.SingleOrDefault(a => a.Id == lastSavedByAdminUserId);
                    var activatedByAdminUser = db.AdminUsers.SingleOrDefault(a => a.Id == activatedByAdminUserId);

                    var activatedByAdminUserName = string.Empty;
                    if (activatedByAdminUser != null) activatedByAdminUserName = activatedByAdminUser.DisplayName;
                    var lastSavedByAdminUserName = string.Empty;
                    if (lastSavedByAdminUser != null) lastSavedByAdminUserName = lastSavedByAdminUser.DisplayName;

                    // The double Version is cast to int, so any fractional part is dropped, e.g.
                    // 3.0 becomes 3. The date is formatted as two-digit day, two-digit month and
                    // four-digit year.
                    var version = new VersionItem
                    {
                        eDocumentTemplateVersionID = singleVersion.Id,
                        version = (int)singleVersion.Version,
                        lastChanged = singleVersion.CreatedOn.ToString("dd.MM.yyyy"),
                        comment = singleVersion.Comment,
                        activatedByAdminUserId = activatedByAdminUserName,
                        lastSavedByAdminUserId = lastSavedByAdminUserName
                    };
                    versions.Add(version);
                }

                return Request.CreateResponse(versions);
            }
        }

        /// <summary>
        /// Returns the display names of the admins who last saved and activated one version of the
        /// template. The status picks which version is read: the Version 0 row for in-progress or
        /// changed, or the row numbered versionnumber for active or inactive.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/getlastsavedandactivated")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetLastSavedAndActivated(string customerId, Guid templateId, string status, double versionnumber = 0)
        {
            TemplateVersion templateVersion = null;
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }
            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.SingleOrDefault(x => x.Username == customerId);
                if (!db.Templates.Any(t => t.Id == templateId && t.CustomerId == customer.Id))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, string.Format("Kan ikke hente template {0}.", templateId));
                }
                // Both sides are lower-cased, so "endret" and "Endret" match the same branch; a
                // null status throws here.
                if (status.ToLower() == STATUS_INPROGRESS.ToLower() || status.ToLower() == STATUS_CHANGED.ToLower())
                    templateVersion = db.TemplateVersions.SingleOrDefault(v => v.TemplateId == templateId && v.Version == 0);
                // A status outside the four constants selects no version and ends in the 400
                // below.
                if (status.ToLower() == STATUS_ACTIVE.ToLower() || status.ToLower() == STATUS_INACTIVE.ToLower())
                    templateVersion = db.TemplateVersions.SingleOrDefault(v => v.TemplateId == templateId && v.Version == versionnumber);

                if (templateVersion == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, string.Format("Kan ikke hente templateversion for {0}.", templateId));
                }

                var LastSavedByAdminUser = db.AdminUsers.SingleOrDefault(a => a.Id == templateVersion.LastSavedByAdminUserId);
                var ActivatedByAdminUser = db.AdminUsers.SingleOrDefault(a => a.Id == templateVersion.ActivatedByAdminUserId);

                var ActivatedByAdminUserName = string.Empty;
                if (ActivatedByAdminUser != null) ActivatedByAdminUserName = ActivatedByAdminUser.DisplayName;

                var LastSavedByAdminUserName = string.Empty;
                if (LastSavedByAdminUser != null) LastSavedByAdminUserName = LastSavedByAdminUser.DisplayName;

                // The dictionary is serialized and then deserialized to a JSON object, so the
                // response body is an object with the two keys rather than a quoted string.
                var last = new Dictionary<string, string>()
                {
                    {"lastSavedByAdminUserId", LastSavedByAdminUserName},
                            {"activatedByAdminUserId", ActivatedByAdminUserName}
                };

                var response = JsonConvert.SerializeObject(last);
                return Request.CreateResponse(JsonConvert.DeserializeObject(response));
            }
        }

        /// <summary>
        /// Returns the parent of a version, with the parent's version id placed in the
        /// eDocumentTemplateID field of the TemplateItem. It answers 404 when the version has no
        /// parent.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/getversionparent")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetVersionParent(string customerId, Guid templateVersionId)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }
            using (var db = _dbFactory.CreateDbContext())
            {
                // The version is looked up by id alone, with no customer or template filter.
                var version = db.TemplateVersions.FirstOrDefault(u => u.Id == templateVersionId);
                if (version == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, string.Format("Kan ikke hente foreldre for  {0}.", templateVersionId));
                }
                var parentVersionId = version.ParentVersionId;
                if (parentVersionId != null)
                {
                    var templateItem = new TemplateItem
                    {
                        eDocumentTemplateID = parentVersionId.Value
                    };
                    var response = JsonConvert.SerializeObject(templateItem);
                    return Request.CreateResponse(response);
                }
                return Request.CreateResponse(HttpStatusCode.NotFound, string.Format("Kan ikke finne foreldre for templateVersionId {0}", templateVersionId));
            }
        }

        /// <summary>
        /// Returns the saved JSON of a version for the editor to resume. If that version has no
        /// file, it falls back to the file of the version it was branched from. It answers 404 when
        /// neither file exists.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/resumedraft")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage ResumeDraft(string customerId, Guid templateVersionId)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }
            // The file name is the version id plus ".json" under TemplateVersionFolder, the same
            // pattern SaveFile and GetJsonForVersion use.
            var draft = string.Format("{0}/{1}.json", _configurationSettings.TemplateVersionFolder, templateVersionId);
            if (_fileSystem.File.Exists(draft))
            {
                var jsonString = _fileSystem.File.ReadAllText(draft);
                // Comments and line information are ignored, so a file with comments still parses;
                // malformed JSON throws instead of returning 404.
                var json = JObject.Parse(jsonString, new JsonLoadSettings
                {
                    LineInfoHandling = LineInfoHandling.Ignore,
                    CommentHandling = CommentHandling.Ignore
                });
                return Request.CreateResponse(json);
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                var version = db.TemplateVersions.FirstOrDefault(u => u.Id == templateVersionId);
                if (version == null)
                {
                    // Reached only when the version has no file and no row either.
                    return Request.CreateResponse(HttpStatusCode.NotFound,
                        "Kan ikke finne foreldre for template version.");
                }

                var parentVersionId = version.ParentVersionId;
                // A null ParentVersionId formats as an empty string, giving a path that ends in
                // "/.json", which normally does not exist and so ends in the 404 below.
                draft = string.Format("{0}/{1}.json", _configurationSettings.TemplateVersionFolder,
                    parentVersionId);
            }
            if (_fileSystem.File.Exists(draft))
            {
                var jsonString = _fileSystem.File.ReadAllText(draft);
                var json = JObject.Parse(jsonString, new JsonLoadSettings
                {
                    LineInfoHandling = LineInfoHandling.Ignore,
                    CommentHandling = CommentHandling.Ignore
                });
                return Request.CreateResponse(json);
            }
            return Request.CreateResponse(HttpStatusCode.NotFound, "Det eksisterer ikke json for templateVersionId.");
        }

        /// <summary>
        /// Returns the customer's standard designer values with a map section and a freshly
        /// generated footer. On first use it stores the built-in defaults through SaveDefaultValues
        /// and reads them back from a new context.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/getdefaultvalues")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetDefaultValues(string customerId)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            Customer customer;
            using (var db = _dbFactory.CreateDbContext())
            {
                customer = db.Customers.SingleOrDefault(u => u.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId);
                }
            }

            var culture = string.Empty;
            // JsonProperties is parsed as a JSON object; text that is not an object throws.
            var customerOptions = customer.JsonProperties != null ? JObject.Parse(customer.JsonProperties) : null;
            if (customerOptions != null)
                culture = customerOptions["standardCulture"]?.ToString();
            // The fallback only covers a missing standardCulture property; when JsonProperties is
            // null, culture stays the empty string and is passed on as such.
            culture = culture ?? "nb-no";
            var footer = _friendlyPdfGeneratorHandler.GetStandardFooter(customer, culture);

            // A customer with no standardValues, or with no JsonProperties at all, gets the
            // defaults saved below.
            JToken standardValues = GetStandardValuesFromConsumer(customer);
            if (standardValues == null)
            {
                // Consumer doesnt have standardValues -> save default standardValue
                standardValues = GetDefaultStandardValues();
                // Only an object can be saved, so other token types skip the save and fall through
                // to the re-read.
                var standardValuesJObject = standardValues as JObject;
                if (standardValuesJObject != null)
                {
                    var saveDefaultValuesResponse = SaveDefaultValues(standardValuesJObject, customerId);
                    if (!saveDefaultValuesResponse.IsSuccessStatusCode)
                    {
                        return saveDefaultValuesResponse;
                    }
                }

                // Hent standardverdier på nytt
                using (var db = _dbFactory.CreateDbContext())
                {
                    // The customer is loaded again in a new context so the re-read sees what
                    // SaveDefaultValues stored, not the entity fetched before the save.
                    customer = db.Customers.SingleOrDefault(u => u.Username == customerId);
                    if (customer == null)
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId);
                    }
                }
                standardValues = GetStandardValuesFromConsumer(customer);
            }

            // Still null after saving means the defaults were not stored, which is reported as
            // 400.
            if (standardValues == null)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente standarverdier");
            }

            // Values saved before the map section existed get the same fixed zoom and coordinates
            // as GetDefaultStandardValues, added only to this response.
            if (standardValues["map"] == null)
            {
                var result = JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    {"zoom", "13"},
                    {"longitude", "10.7522"},
                    {"latitude", "59.9139"}
                });
                standardValues["map"] = JObject.Parse(result);
            }

            // The footer from the PDF handler always replaces any stored footer value in the
            // response, but only when standardValues is an object.
            var standardValuesAsObject = standardValues as JObject;
            if (standardValuesAsObject != null)
            {
                standardValuesAsObject["footer"] = footer;
            }
            return Request.CreateResponse(standardValues);
        }

        /// <summary>
        /// Returns the standardValues token from the customer's JsonProperties, or null when
        /// JsonProperties or the property is missing.
        /// </summary>
        private JToken GetStandardValuesFromConsumer(Customer consumer)
        {
            var customerOptions = consumer.JsonProperties != null ? JObject.Parse(consumer.JsonProperties) : null;
            if (customerOptions == null) return null;

            return customerOptions["standardValues"];
        }

        /// <summary>
        /// Builds the built-in standard values: all scalar settings as strings, for example "50"
        /// for file size rather than a number. It also adds the full default list from
        /// GetNoarkList, an empty customer list and the default map.
        /// </summary>
        public JToken GetDefaultStandardValues()
        {
            var noarkList = GetNoarkList();
            var standardValuesJsonString = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                {"toggled", "true"},
                {"fileSize", "50"},
                {"filetypes", "doc;docx;xls;xlsx;ppt;pptx;odt;ods;odp;pdf;jpg;jpeg;gif;png;txt;rtf"},
                {"maxCharacters", "50"},
                {"footer", ""}
            });
            var mapJsonString = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                {"zoom", "13"},
                {"longitude", "10.7522"},
                {"latitude", "59.9139"}
            });
            // The dictionary round-trips through text so the values become a JObject that can take
            // nested arrays and objects below.
            var standardValues = JObject.Parse(standardValuesJsonString);
            standardValues["defaultNoarkList"] = JArray.Parse(noarkList);
            standardValues["noarkList"] = new JArray();
            standardValues["map"] = JObject.Parse(mapJsonString);

            return standardValues;
        }

        /// <summary>
        /// Returns the fixed default list as produced by GetNoarkList, after the role check.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/getdefaultnoarklist")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetDefaultNoarkList(string customerId)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            var noarkListWithStandardValues = GetNoarkList();
            return Request.CreateResponse(noarkListWithStandardValues);
        }

        /// <summary>
        /// Builds the fixed default list as JSON text: 14 entries, each with a lowercase id, the
        /// same text upper-cased as value, and standard set to true.
        /// </summary>
        private static string GetNoarkList()
        {
            var apiList = new List<Noark>();

            var noark = new Noark
            {
                id = "am.navn",
                value = "AM.NAVN",
                standard = true
            };
            apiList.Add(noark);
            noark = new Noark
            {
                id = "am.fornavn",
                value = "AM.FORNAVN",
                standard = true
            };
            apiList.Add(noark);
            noark = new Noark
            {
                id = "am.etternavn",
                value = "AM.ETTERNAVN",
                standard = true
            };
            apiList.Add(noark);
            noark = new Noark
            {
                id = "am.adresse",
                value = "AM.ADRESSE",
                standard = true
            };
            apiList.Add(noark);
            noark = new Noark
            {
                id = "am.postnr",
                value = "AM.POSTNR",
                standard = true
            };
            apiList.Add(noark);
            noark = new Noark
            {
                id = "am.poststed",
                value = "AM.POSTSTED",
                standard = true
            };
            apiList.Add(noark);
            noark = new Noark
            {
                id = "am.epostadr",
                value = "AM.EPOSTADR",
                standard = true
            };
            apiList.Add(noark);
            noark = new Noark
            {
                id = "am.tlf",
                value = "AM.TLF",
                standard = true
            };
            apiList.Add(noark);
            noark = new Noark
            {
                id = "sa.nr",
                value = "SA.NR",
                standard = true
            };
            apiList.Add(noark);
            noark = new Noark
            {
                id = "am.fnr",
                value = "AM.FNR",
                standard = true
            };
            apiList.Add(noark);
            noark = new Noark
            {
                id = "am.orgnr",
                value = "AM.ORGNR",
                standard = true
            };
            apiList.Add(noark);
            noark = new Noark
            {
                id = "am.kontakt.navn",
                value = "AM.KONTAKT.NAVN",
                standard = true
            };
            apiList.Add(noark);
            noark = new Noark
            {
                id = "am.kontakt.fornavn",
                value = "AM.KONTAKT.FORNAVN",
                standard = true
            };
            apiList.Add(noark);
            noark = new Noark
            {
                id = "am.kontakt.etternavn",
                value = "AM.KONTAKT.ETTERNAVN",
                standard = true
            };
            apiList.Add(noark);
            return JsonConvert.SerializeObject(apiList);
        }

        /// <summary>
        /// Copies an existing template into a new one with a new form id and name for the same
        /// customer. It creates the template, a Version 0 draft and a subscription, commits them,
        /// and then copies the source's current JSON file to the new draft. Returns the new
        /// template and version ids.
        /// </summary>
        [HttpPost]
        [Route("{customerId}/designer/copyTemplate")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage CopyTemplate(string customerId, Guid existingTemplateId, string newFormid, string newName, string category, int securitylevel)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                var consumer = db.Customers.SingleOrDefault(u => u.Username == customerId);

                if (consumer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId);
                }

                // The source template must belong to the calling customer, and the customer must
                // hold a subscription to it.
                var template = db.Templates.SingleOrDefault(t => t.Id == existingTemplateId && t.CustomerId == consumer.Id);
                if (template == null)
                {
                    return Request.CreateResponse(HttpStatusCode.NotFound, "Kan ikke hente customer, template eller subscription. Sjekk at existingTemplateId er rett. ");
                }

                var subscription = db.Subscriptions.SingleOrDefault(s => s.TemplateId == existingTemplateId && s.SubscribedByCustomerId == consumer.Id);
                if (subscription == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente ekistrende abonnement");
                }

                // Form ids are unique per customer; the check runs before anything is added to the
                // context.
                var conflict = db.Templates.Any(e => e.FormId == newFormid && e.CustomerId == consumer.Id);

                if (conflict)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest,
                        "Valgt ID for skjema er allerede i bruk for et annet skjema. Velg en unik ID.");
                }

                var apiUser = ApiUser.FromPrincipal(User);
                HttpResponseMessage response;
                Guid categoryId;

                var newTemplateId = Guid.NewGuid();
                // Only the super-admin lock flag is carried over from the source; category,
                // security level and delivery settings go on the new subscription instead.
                var newTemplate = new Template
                {
                    Id = newTemplateId,
                    CreatedOn = _clock.Now,
                    FormId = newFormid,
                    Name = newName,
                    CustomerId = consumer.Id,

                    IsMaintainedInWebDesigner = true
                };
                if (template.IsLockedBySuperAdmin)
                    newTemplate.IsLockedBySuperAdmin = true;
                db.Templates.Add(newTemplate);

                var newVersionId = Guid.NewGuid();
                // The copy starts as a Version 0 draft, the same shape CreateTemplate produces,
                // and becomes the template's current version.
                var newVersion = new TemplateVersion
                {
                    Id = newVersionId,
                    IsDraft = true,
                    Version = 0,
                    TemplateId = newTemplate.Id,
                    CreatedOn = _clock.Now,
                    Comment = string.Empty
                };
                db.TemplateVersions.Add(newVersion);

                newTemplate.CurrentVersionId = newVersionId;

                // SetCategory resolves or creates the named category and reports its id; a failure
                // returns before SaveChanges, so nothing is committed.
                response = SetCategory(category, newTemplateId, db, consumer, out categoryId);

                if (!response.IsSuccessStatusCode)
                {
                    return response;
                }

                FormBox formBox = null;
                // A form box is attached only when the licence contains the checked module, and
                // then it is the customer's first one found.
                var licenseInfo = _licenseHandler.GetLicenseInfo(consumer.Username).Result;
                if (licenseInfo.ContainsModule("edoc-vault"))
                {
                    formBox = db.FormBoxes.AsNoTracking().FirstOrDefault(f => f.CustomerId == consumer.Id);
                }

                // The customer's default mail receipt, if any, is attached; none gives a null
                // MailReceiptId.
                var mailReceipt = db.MailReceipts.AsNoTracking()
                    .FirstOrDefault(m => m.CustomerId == consumer.Id && m.IsDefault);

                // Both activity flags start false, so the copy is not live until it is published.
                var newSubscription = new Subscription
                {
                    Id = Guid.NewGuid(),
                    TemplateId = newTemplateId,
                    SubscribedByCustomerId = consumer.Id,
                    CreatedByCustomerId = consumer.Id,
                    CreatedOn = _clock.Now,
                    PublisherIsActive = false,
                    SubscriberIsActive = false, // <- om true => åpnes i NADeployer

                    SecurityLevel = securitylevel,
                    CategoryId = subscription.CategoryId,

                    DestinationSystemId = consumer.DestinationSystemId,
                    FormBoxId = formBox?.Id,
                    MailReceiptId = mailReceipt?.Id
                };

                // Guid.Empty from SetCategory keeps the source subscription's category; any other
                // id replaces it.
                if (categoryId != Guid.Empty) newSubscription.CategoryId = categoryId;

                db.Subscriptions.Add(newSubscription);

                // Rows are committed before the JSON file is copied, so a failed file write leaves
                // the new template without a form file.
                db.SaveChanges();

                // Copy json file
                var versionId = template.CurrentVersionId;
                // The copy reads the source's current version file; when that file does not exist,
                // no file is written and the new draft has no JSON.
                var copyJson = GetJsonForVersion(versionId);

                if (copyJson != null)
                {
                    response = SaveFile(copyJson, newVersionId);
                    if (!response.IsSuccessStatusCode)
                        return response;
                }

                var result = new TemplateItem
                {
                    formid = newFormid,
                    eDocumentTemplateID = newTemplateId,
                    currentVersionId = newVersionId
                };

                var res = JsonConvert.SerializeObject(result);
                return Request.CreateResponse(res);
            }
        }

        /// <summary>
        /// Looks up a category by exact name among the customer's categories and returns its id and
        /// name.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/getcategoryid")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetCategoryId(string customerId, string category)
        {
            HttpResponseMessage errorResponse;
            var isSuperUserOrDesigner = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isSuperUserOrDesigner)
            {
                return errorResponse;
            }

            // Only the empty string is rejected here; a null category goes on to the lookup.
            if (category == string.Empty)
                return Request.CreateResponse(HttpStatusCode.BadRequest, "Kategorien er en tom streng.");

            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.AsNoTracking().SingleOrDefault(u => u.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kunne ikke hente kunde.");
                }

                // SingleOrDefault throws if the customer has two categories with the same name.
                var selectCategory = db.Category
                    .SingleOrDefault(cat => cat.Name == category && cat.CustomerId == customer.Id);

                if (selectCategory == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest,
                        "Kan ikke hente kategori med navn " + category + " for " + customerId);
                }

                var categoriItem = new CategoryItem
                {
                    eDocumentTemplateCategoryID = selectCategory.Id.ToString(),
                    name = category
                };

                var stats = JsonConvert.SerializeObject(categoriItem);
                return Request.CreateResponse(stats);
            }
        }

        /// <summary>
        /// Creates a new, inactive template for the customer with a Version 0 draft and a
        /// subscription, commits them, and then saves a minimal starting form as the draft. It
        /// returns the new template and version ids.
        /// </summary>
        [HttpPost]
        [Route("{customerId}/designer/createtemplate")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage CreateTemplate(string customerId, string formid, string name, string category, int securitylevel)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }
            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.AsNoTracking().SingleOrDefault(u => u.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId);
                }

                // A duplicate form id returns 409 with errorCode "1"; SingleOrDefault throws if
                // duplicates already exist in the database.
                var conflict = db.Templates.SingleOrDefault(x => x.FormId == formid && x.CustomerId == customer.Id);

                if (conflict != null)
                {
                    return Request.CreateResponse(HttpStatusCode.Conflict, new JObject(
                        new JProperty("errorCode", "1"),
                        new JProperty("errorMessage", "Valgt ID for skjema er allerede i bruk for et annet skjema. Velg en unik ID.")));
                }

                var newId = Guid.NewGuid();

                // IsLockedBySuperAdmin works out the lock flag for new templates of this customer,
                // or fails with its own response.
                var isLockedBySuperAdminResponse = IsLockedBySuperAdmin(customer.Id, db, out var isLockedBySuperAdmin);
                if (!isLockedBySuperAdminResponse.IsSuccessStatusCode)
                {
                    return isLockedBySuperAdminResponse;
                }

                // New templates are always marked as maintained in the web designer.
                var template = new Template
                {
                    Id = newId,
                    CreatedOn = _clock.Now,
                    FormId = formid,
                    Name = name,
                    CustomerId = customer.Id,
                    IsMaintainedInWebDesigner = true,
                    IsLockedBySuperAdmin = isLockedBySuperAdmin
                };

                db.Templates.Add(template);

                var newVersionId = Guid.NewGuid();
                var version = new TemplateVersion
                {
                    Id = newVersionId,
                    IsDraft = true,
                    Version = 0d,
                    TemplateId = template.Id,
                    CreatedOn = _clock.Now,
                    Comment = string.Empty
                };
                db.TemplateVersions.Add(version);

                template.CurrentVersionId = newVersionId;

                // As in CopyTemplate, a category failure returns before SaveChanges, so nothing is
                // committed.
                var response = SetCategory(category, newId, db, customer, out var categoryId);

                if (!response.IsSuccessStatusCode)
                {
                    return response;
                }

                FormBox formBox = null;
                var licenseInfo = _licenseHandler.GetLicenseInfo(customer.Username).Result;
                if (licenseInfo.ContainsModule("edoc-vault"))
                {
                    formBox = db.FormBoxes.AsNoTracking().FirstOrDefault(f => f.CustomerId == customer.Id);
                }

                var mailReceipt = db.MailReceipts.AsNoTracking()
                    .FirstOrDefault(m => m.CustomerId == customer.Id && m.IsDefault);

                // CategoryId starts null and is set only when SetCategory returned a real id; both
                // activity flags start false.
                var subscription = new Subscription
                {
                    Id = Guid.NewGuid(),
                    TemplateId = newId,
                    SubscribedByCustomerId = customer.Id,
                    CreatedByCustomerId = customer.Id,
                    CreatedOn = _clock.Now,
                    PublisherIsActive = false,
                    SubscriberIsActive = false,

                    CategoryId = null,
                    SecurityLevel = securitylevel,
                    
                    DestinationSystemId = customer.DestinationSystemId,
                    FormBoxId = formBox?.Id,
                    MailReceiptId = mailReceipt?.Id
                };

                if (categoryId != Guid.Empty) subscription.CategoryId = categoryId;

                db.Subscriptions.Add(subscription);

                // Rows are committed before SaveDraft runs, so a draft save failure leaves the
                // template in the database.
                db.SaveChanges();
                var result = new CreateTemplateItem
                {
                    eDocumentTemplateVersionID = newVersionId,
                    eDocumentTemplateID = newId
                };

                // The starter form uses the name as caption and the form id as name, gets a fresh
                // random id, and has a single page with no fields.
                var defaultJson = new JObject
                {
                    {"caption", name},
                    {"name", formid},
                    {"id", Guid.NewGuid().ToString()},
                    {
                        "pages", new JArray
                        {
                            new JObject
                            {
                                {"caption", "Seksjon"}, {"name", "Seksjon"}, {"fields", new JArray()}
                            }
                        }
                    }
                };

                // SaveDraft stores the starter form for the new draft version and may return its
                // own failure response.
                response = SaveDraft(defaultJson, customerId, newVersionId, formid, name);
                if (!response.IsSuccessStatusCode)
                {
                    return response;
                }

                var res = JsonConvert.SerializeObject(result);
                return Request.CreateResponse(res);
            }
        }

        /// <summary>
        /// Sets or clears a template's super-admin lock, with the template found by form id within
        /// the customer. It answers 200 when the flag changed, 204 when it already had the
        /// requested value, and 500 when the save reported no rows.
        /// </summary>
        [HttpPost]
        [Route("{customerId}/designer/setLockBySuperAdmin")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage SetLockBySuperAdmin(string customerId, string formid, bool setLock)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.AsNoTracking().SingleOrDefault(u => u.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId);
                }

                var template = db.Templates.SingleOrDefault(x => x.FormId == formid && x.CustomerId == customer.Id);

                if (template == null)
                {
                    return Request.CreateResponse(HttpStatusCode.NotFound, "Mal ikke funnet.");
                }

                // Saving only on a real change avoids a write and lets the 204 tell the caller
                // nothing was changed.
                if (template.IsLockedBySuperAdmin != setLock)
                {
                    template.IsLockedBySuperAdmin = setLock;
                    // SaveChanges returns the number of rows written, so 0 means the update did
                    // not reach the database.
                    var rowsUpdated = db.SaveChanges();
                    if (rowsUpdated == 0)
                    {
                        return Request.CreateResponse(HttpStatusCode.InternalServerError, "Ingen oppdatering ble utført i databasen.");
                    }

                    return Request.CreateResponse(HttpStatusCode.OK, "Låsestatus oppdatert.");
                }

                return Request.CreateResponse(HttpStatusCode.NoContent, "Ingen endring nødvendig, låsestatus er allerede satt.");
            }
        }

        /// <summary>
        /// Runs the designer API's publish check for the version and returns its result unchanged,
        /// without any role check in this method.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/canPublish")]
        [TokenAuthenticationFilter(true)]
        public Result<JObject> CanPublish(string customerId, Guid templateVersionId)
        {
            var result = _designerApi.Publish(ApiUser.FromPrincipal(User), customerId, templateVersionId, canPublish: true);
            return result;
        }

        /// <summary>
        /// Validates, saves and publishes the editor's form in one call. The order is: role check,
        /// publish pre-check, form extraction, validation, draft save, setting the current version
        /// with the body's comment, and finally subscription activation. Each step runs only after
        /// the one before it succeeded.
        /// </summary>
        [HttpPost]
        [Route("{customerId}/designer/saveDraftAndPublishVersion")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage SaveDraftAndPublishVersion([FromBody] JObject jsonForm, string customerId, Guid templateVersionId, string formid, string title)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            // The publish pre-check runs before anything is saved, so a refused publish changes
            // nothing.
            var result = _designerApi.Publish(ApiUser.FromPrincipal(User), customerId, templateVersionId, canPublish: true);
            if (!result.IsSuccess)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, result.Message);
            }

            // Unlike Preview, a missing form here answers 400, not 204.
            var form = jsonForm.SelectToken("form")?.ToObject<JObject>();
            if (form == null)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, "Form finnes ikke i JSON.");
            }

            HttpResponseMessage validationErrorResponseMessage;
            if (IsInvalidFormJson(form, out validationErrorResponseMessage))
            {
                return validationErrorResponseMessage;
            }

            // Save JSON as a draft.
            var errorResponse2 = SaveDraft(form, customerId, templateVersionId, formid, title);
            // A draft save failure stops before the version is made current.
            if (!errorResponse2.IsSuccessStatusCode)
            {
                return errorResponse2;
            }

            // The comment is optional; a missing "comment" property passes null to
            // SetAsCurrentVersion.
            var comment = jsonForm.SelectToken("comment")?.ToObject<string>();
            // The draft saved above remains even if this step or the activation fails.
            var setAsCurrentVersionResponse = SetAsCurrentVersion(templateVersionId, comment, customerId);
            if (setAsCurrentVersionResponse.IsSuccessStatusCode)
            {
                // The following imports the form json to subscription json. 
                return ActivateSubscription(formid, templateVersionId, customerId);
            }

            return setAsCurrentVersionResponse;
        }

        /// <summary>
        /// Publishes a version that already exists, picking the path from status and from whether
        /// the version's template belongs to the customer. If it does and the status is changed, in
        /// progress or inactive, the version is made current and then activated. Otherwise the
        /// subscription is only activated.
        /// </summary>
        [HttpPost]
        [Route("{customerId}/designer/publishExistingVersion")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage PublishExistingVersion([FromBody] JObject jsonForm, string customerId, Guid templateVersionId, string formid, string status)
        {
            HttpResponseMessage errorResponse;
            var isSuperUserOrDesigner = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            // The second check overwrites errorResponse, so when the caller has neither role, the
            // redaktor check's response is the one returned.
            var isRedaktor = CheckIfRedaktor(customerId, out errorResponse);

            if (!(isSuperUserOrDesigner || isRedaktor))
            {
                return errorResponse;
            }
            // The publish pre-check runs for every path, before any lookup below.
            var result = _designerApi.Publish(ApiUser.FromPrincipal(User), customerId, templateVersionId, canPublish: true);
            if (!result.IsSuccess)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, result.Message);
            }

            TemplateVersion version = null;
            Customer customer = null;
            Template template = null;
            bool templateExists = false;

            // Only these values are kept after the context closes; the template is used again
            // later only for its Id and lock flag.
            using (var db = _dbFactory.CreateDbContext())
            {
                version = db.TemplateVersions.SingleOrDefault(v => v.Id == templateVersionId);

                if (version == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, $"Det finnes ingen versjon med id {templateVersionId}.");
                }

                customer = db.Customers.SingleOrDefault(x => x.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId + ".");
                }

                // templateExists is false when the version's template belongs to another customer,
                // which sends the call to the activation-only path.
                template = db.Templates.SingleOrDefault(t => t.Id == version.TemplateId && t.CustomerId == customer.Id);
                templateExists = (template != null);
            }

            // Status is compared case-sensitively against the constants; a null body gives an
            // empty comment only on this path.
            if (templateExists && (status == STATUS_CHANGED || status == STATUS_INPROGRESS || status == STATUS_INACTIVE))
            {
                var comment = "";
                if (jsonForm != null)
                    comment = jsonForm.SelectToken("comment")?.ToObject<string>();
                var setAsCurrentVersionResponse = SetAsCurrentVersion(templateVersionId, comment, customerId);
                if (setAsCurrentVersionResponse.IsSuccessStatusCode)
                {
                    return ActivateSubscription(formid, templateVersionId, customerId);
                }

                return setAsCurrentVersionResponse;
            }

            // An inactive status reaches this branch only when the first branch was skipped.
            if (status == STATUS_INACTIVE)
            {
                using (var db = _dbFactory.CreateDbContext())
                {
                    // Without a template owned by the customer, the version is activated without
                    // being made current.
                    if (template == null)
                    {
                        return ActivateSubscription(formid, templateVersionId, customerId);
                    }

                    // A draft that is not the version being published means the client holds an
                    // older view, which is answered with 400.
                    var draftVersion = db.TemplateVersions.FirstOrDefault(v => v.TemplateId == template.Id && v.IsDraft == true);
                    if (draftVersion != null && draftVersion.Id != templateVersionId)
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, "Skjemaet er utdatert. Last inn siden på nytt.");
                    }

                    var apiUser = ApiUser.FromPrincipal(User);
                    if (apiUser == null)
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente bruker.");
                    }

                    // The admin row is matched by Username against the caller's DisplayName.
                    var apiUserInSuperGroup = db.AdminUsers.SingleOrDefault(u => u.Username == apiUser.DisplayName);


                    // A draft is made current only when the template is unlocked, or when it is
                    // locked and the caller is a super admin.
                    if (draftVersion != null && ((template.IsLockedBySuperAdmin && apiUserInSuperGroup != null &&
                                                apiUserInSuperGroup.IsSuperAdmin) || !template.IsLockedBySuperAdmin))
                    {
                        var comment = jsonForm.SelectToken("comment")?.ToObject<string>();
                        var setAsCurrentVersionResponse = SetAsCurrentVersion(templateVersionId, comment, customerId);
                        if (setAsCurrentVersionResponse.IsSuccessStatusCode)
                        {
                            return ActivateSubscription(formid, templateVersionId, customerId);
                        }

                        return setAsCurrentVersionResponse;
                    }
                }
            }

            // The fallback for every other status, including active: the subscription is activated
            // with no version change.
            return ActivateSubscription(formid, templateVersionId, customerId);
        }
       
        /// <summary>
        /// Lets a super admin make a version current and, for changed templates, activate it. The
        /// response carries the resulting status, "Aktiv" or "Inaktiv".
        /// </summary>
        [HttpPut]
        [Route("{customerId}/designer/delivertocustomer")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage DeliverToCustomer([FromBody]JObject jsonForm, string customerId, Guid templateVersionId, string formid, string status)
        {
            HttpResponseMessage errorResponse;
            var isSuperAdmin = CheckIfSuperAdmin(customerId, out errorResponse);
            if (!isSuperAdmin)
            {
                return errorResponse;
            }

            // Any status other than the three constants is treated as nothing to deliver and still
            // answers 200.
            if (status != STATUS_CHANGED && status != STATUS_INPROGRESS && status != STATUS_INACTIVE)
            {
                return Request.CreateResponse(HttpStatusCode.OK, "Det finnes ingen nye endringer å publisere for templateId.");
            }

            // A missing body answers 404; the comment inside it is optional.
            if (jsonForm == null) return Request.CreateResponse(HttpStatusCode.NotFound, "Json mangler i body.");
            var comment = jsonForm.SelectToken("comment")?.ToObject<string>();
            var setAsCurrentVersionResponse = SetAsCurrentVersion(templateVersionId, comment, customerId);
            // Only a changed template is activated; in progress and inactive are made current but
            // stay inactive.
            if (setAsCurrentVersionResponse.IsSuccessStatusCode && status == STATUS_CHANGED)
            {
                var activateSubscriptionResponse = ActivateSubscription(formid, templateVersionId, customerId);
                if (activateSubscriptionResponse.IsSuccessStatusCode)
                {
                    return Request.CreateResponse(HttpStatusCode.OK, new JObject(new JProperty("status", STATUS_ACTIVE)));
                }
            }

            // With status changed and a failed activation, the call still answers 200 with status
            // Inaktiv, because making it current succeeded.
            return setAsCurrentVersionResponse.IsSuccessStatusCode
                ? Request.CreateResponse(HttpStatusCode.OK, new JObject(new JProperty("status", STATUS_INACTIVE)))
                : setAsCurrentVersionResponse;
        }

        /// <summary>
        /// Returns the template's designer status worked out from its subscription and versions,
        /// using the mapping in GetStatusItem.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/getstatus")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetStatus(string customerId, Guid templateId)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                // Hent alle template med templateId
                // Hvor status=inaktiv og kun 1 version => 'I arbeid'
                // Hvor status=inaktiv og mer enn 1 version => 'Inaktiv'
                // Hvor høyeste version=draft => 'Endret'

                var customerIdResponse = GetCustomerGuid(customerId, out var customerIdGuid);
                if (customerIdResponse.IsSuccessStatusCode)
                {
                    var subscription = db.Subscriptions.SingleOrDefault(s =>
                        s.TemplateId == templateId && s.SubscribedByCustomerId == customerIdGuid);

                    if (subscription == null)
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente subscription.");
                    }

                    // Active means the publisher flag is set and the subscriber flag is either
                    // unset or true; for example, publisher true with subscriber null counts as
                    // active.
                    var isActive = subscription.PublisherIsActive &&
                                   (!subscription.SubscriberIsActive.HasValue ||
                                    subscription.SubscriberIsActive.Value);

                    // The join only filters versions by template id; the template is not checked
                    // against the customer here.
                    var templateVersions = (from version in db.TemplateVersions
                                            join temp in db.Templates on version.TemplateId equals temp.Id
                                            where temp.Id == templateId
                                            select version).ToList();

                    var hasDraft = templateVersions.Any(v => v.IsDraft);
                    // One or zero versions counts as first version; a new template with just its
                    // draft has exactly one.
                    var isFirstVersion = templateVersions.Count() <= 1;

                    var statusItem = GetStatusItem(isActive, hasDraft, isFirstVersion);

                    var status = JsonConvert.SerializeObject(statusItem);
                    return Request.CreateResponse(status);
                }
                return customerIdResponse;
            }
        }

        /// <summary>
        /// Maps activity, draft presence and version count to a status. Active gives changed or
        /// active, depending on a draft. Inactive gives in progress for a sole draft, or inactive
        /// otherwise, with isFirstVersion telling the two inactive cases apart.
        /// </summary>
        private StatusItem GetStatusItem(bool isActive, bool hasDraft, bool isFirstVersion)
        {
            var statusItem = new StatusItem();

            if (isActive)
            {
                statusItem.Status = hasDraft ? STATUS_CHANGED : STATUS_ACTIVE;
            }
            else
            {
                // A lone version that is not a draft falls through to the last branch: inactive
                // with isFirstVersion true.
                if (hasDraft && isFirstVersion)
                    statusItem.Status = STATUS_INPROGRESS;
                else if (!isFirstVersion)
                {
                    statusItem.Status = STATUS_INACTIVE;
                    statusItem.isFirstVersion = false;
                }
                else
                {
                    statusItem.Status = STATUS_INACTIVE;
                    statusItem.isFirstVersion = true;
                }
            }
            return statusItem;
        }

        /// <summary>
        /// Response shape for GetStatus; isFirstVersion is set only for inactive results and stays
        /// false in the others.
        /// </summary>
        public class StatusItem
        {
            public string Status { get; set; }
            public bool isFirstVersion { get; set; }
        }

        /// <summary>
        /// Reports who holds the edit lock on the template whose current version has the given id.
        /// It returns an empty editor item when nobody holds it.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/ifedit")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage IfEdit(string customerId, Guid templateVersionId)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.SingleOrDefault(x => x.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId + ".");
                }

                // Only a template's current version id matches here, so passing a draft id that is
                // not current answers 404.
                var template = db.Templates.SingleOrDefault(t => t.CurrentVersionId == templateVersionId && t.CustomerId == customer.Id);
                if (template == null)
                {
                    var exceptionItem = new ExceptionItem
                    {
                        message = $"Template version med id {templateVersionId} eksisterer ikke for {customerId}."
                    };
                    var exception = JsonConvert.SerializeObject(exceptionItem);
                    return Request.CreateResponse(HttpStatusCode.NotFound, exception);
                }

                // An unlocked template returns an AdminUserItem with all fields at their defaults,
                // not 404.
                if (template.CurrentlyEditedByAdminUserId == null)
                {
                    var emptyAdminUser = new AdminUserItem();
                    var empty = JsonConvert.SerializeObject(emptyAdminUser);
                    return Request.CreateResponse(empty);
                }

                var currentlyEditedByAdminUserId = template.CurrentlyEditedByAdminUserId;
                // A lock that points to a deleted admin answers 404 with that admin's id in the
                // message.
                var editor = db.AdminUsers.SingleOrDefault(a => a.Id == currentlyEditedByAdminUserId);

                if (editor == null)
                {
                    var exceptionItem = new ExceptionItem
                    {
                        message = $"Bruker med id {currentlyEditedByAdminUserId} eksisterer ikke."
                    };
                    var exceptsion = JsonConvert.SerializeObject(exceptionItem);
                    return Request.CreateResponse(HttpStatusCode.NotFound, exceptsion);
                }
                var editorItem = new AdminUserItem
                {
                    displayName = editor.DisplayName,
                    email = editor.Email,
                    id = editor.Id.ToString()
                };
                return Request.CreateResponse(JsonConvert.SerializeObject(editorItem));
            }
        }

        /// <summary>
        /// True when the template is in at least one catalog flagged as shared with several; both
        /// tables are read without tracking.
        /// </summary>
        private static bool IsInCatalogSharedWithSeverals(Template template, EdocContext db)
        {
            return (from templateontemplatecatalog in db.TemplateOnTemplateCatalog.AsNoTracking()
                    join templatecatalog in db.TemplateCatalog.AsNoTracking() on templateontemplatecatalog.TemplateCatalogId equals templatecatalog.Id
                    where templateontemplatecatalog.TemplateId == template.Id && templatecatalog.IsSharedWithSeveral == true
                    select templateontemplatecatalog.TemplateId).Any();
        }

        /// <summary>
        /// True only when the caller has a per-customer admin link to this customer whose roles
        /// include Super.
        /// </summary>
        private static bool CheckIfSuperuser(ApiUser apiUser, string customerId, EdocContext db)
        {
            // If the caller's Id is not a Guid, TryParse leaves Guid.Empty, which matches no link,
            // so the result is false.
            Guid.TryParse(apiUser.Id, out var apiUserIdGuid);

            // First throws when the username is unknown instead of returning false.
            var customerIdGuid = db.Customers.First(customer => customer.Username == customerId).Id;
            var isSuperUser = db.AdminUserOnCustomer.FirstOrDefault(u =>
                (u.AdminUserId == apiUserIdGuid && u.CustomerId == customerIdGuid));

            if (isSuperUser != null && isSuperUser.Roles.Contains(UserRoles.Super))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the form id and name of one of the customer's templates as formid and title.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/gettemplatedata")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetTemplateData(string customerId, Guid templateId)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.AsNoTracking().SingleOrDefault(u => u.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId);
                }

                var template = db.Templates.SingleOrDefault(t => t.Id == templateId && t.CustomerId == customer.Id);
                if (template == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, string.Format("Kan ikke hente template med templateId {0}.", templateId));
                }
                var templateItem = new TemplateDataItem
                {
                    formid = template.FormId,
                    title = template.Name
                };
                var result = JsonConvert.SerializeObject(templateItem);

                return Request.CreateResponse(result);
            }
        }

        /// <summary>
        /// Lists the customer's available cultures with display captions from the ResourceCulture
        /// table, and flags the customer's standard culture.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/getavailablecultures")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetAvailableCultures(string customerId)
        {
            HttpResponseMessage errorResponse;
            var isSuperUserOrRedaktor = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isSuperUserOrRedaktor)
            {
                return errorResponse;
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.AsNoTracking().SingleOrDefault(u => u.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId);
                }

                // JsonProperties must hold a JSON object here; null or other text throws.
                var jsonProperties = JObject.Parse(customer.JsonProperties);
                var stdCulture = jsonProperties["standardCulture"];

                // Without a standardCulture property the standard is "nb", compared against both
                // the two-letter and the full culture name.
                var stdCultureString = "nb";
                if (stdCulture != null)
                    stdCultureString = stdCulture.ToString();

                // The query is not cached, so it runs against the database once for every
                // available culture in the loop.
                var cultures = (from rc in db.ResourceCulture select rc);

                // The result array has one slot for each code after empty entries are dropped, so
                // its length equals the number of listed cultures.
                var availableCultures = customer.AvailableCultures.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                var availableCultureItem = new AvailableCulturesItem[availableCultures.Length];

                var availableCultureIndex = 0;

                foreach (var ac in availableCultures)
                {
                    // An unknown culture code makes the CultureInfo constructor throw
                    // CultureNotFoundException.
                    var culture = new System.Globalization.CultureInfo(ac, false);
                    var availableCultureItemObject = new AvailableCulturesItem();

                    foreach (var cul in cultures)
                    {
                        // The first row matching either name wins. For example, "nb-NO" has the
                        // two-letter name "nb", so a row valued "nb" matches, and with the
                        // standard "nb" it is flagged as standard.
                        if (culture.TwoLetterISOLanguageName == cul.Value || culture.Name == cul.Value)
                        {
                            availableCultureItemObject.cultureCode = ac;
                            availableCultureItemObject.cultureName = cul.Caption;
                            if (culture.TwoLetterISOLanguageName == stdCultureString || culture.Name == stdCultureString)
                                availableCultureItemObject.standardCulture = true;
                            else
                                availableCultureItemObject.standardCulture = false;
                            break;
                        }
                    }
                    // A code with no matching row still takes its slot, as an item whose fields
                    // keep their defaults.
                    availableCultureItem[availableCultureIndex] = availableCultureItemObject;
                    availableCultureIndex++;
                }

                // The round-trip through text turns the array into a JSON token, so the response
                // is an array rather than a string.
                var availableCultureString = JsonConvert.SerializeObject(availableCultureItem);
                var availableCultureJson = JsonConvert.DeserializeObject(availableCultureString);

                return Request.CreateResponse(availableCultureJson);
            }
        }

        /// <summary>
        /// Reads back the per-culture resx files of one template version as JSON, keyed by culture
        /// code. Each culture holds an array with one object of key/value strings, or an empty
        /// array when the file had no entries.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/resxtojson")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage ResxToJson(string customerId, Guid templateId, Guid templateVersionId)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            // The call is refused with 400 when the BaseFolder setting is empty; the file paths
            // below are built from ResourceFolder.
            var resourceDirectory = _configurationSettings.BaseFolder;
            if (string.IsNullOrEmpty(resourceDirectory))
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, "ResourceDirectory i configuration is empty");
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.AsNoTracking().SingleOrDefault(u => u.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId);
                }

                // The cultures come from the customer's AvailableCultures, not from the files on
                // disk, so extra resx files on disk are never read.
                var cultures = customer.AvailableCultures.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                var resources = new JObject();

                foreach (var culture in cultures)
                {
                    // Same name pattern as CreateResxForConvertedForm, so files written there are
                    // found here; a missing file leaves that culture out of the result.
                    var resourceFile = string.Format("{0}{1}#{2}_{3}.resx", _configurationSettings.ResourceFolder, templateId, templateVersionId, culture);
                    if (!_fileSystem.File.Exists(resourceFile))
                    {
                        continue;
                    }

                    var resource = new JArray();
                    var resourceObject = new JObject();
                    // Each entry's key and value are turned into strings; a resource whose value
                    // is not text is stored by its ToString output.
                    using (var rdr = new ResXResourceReader(resourceFile))
                    {
                        foreach (System.Collections.DictionaryEntry entry in rdr)
                        {
                            resourceObject[entry.Key.ToString()] = entry.Value.ToString();
                        }
                    }

                    // An empty resx file still adds the culture, but as an empty array.
                    if (resourceObject.HasValues)
                        resource.Add(resourceObject);
                    resources[culture] = resource;
                }

                return Request.CreateResponse(resources);
            }
        }

        /// <summary>
        /// Renders a template version as a PDF download from the version's JSON file, defaulting to
        /// the current version.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/getpdf")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetPdf(string customerId, Guid templateId, Guid? templateVersionId = null)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.AsNoTracking().SingleOrDefault(u => u.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId);
                }

                var template = db.Templates.SingleOrDefault(t => t.Id == templateId && t.CustomerId == customer.Id);
                if (template == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, string.Format("Kan ikke hente template for {0} .", templateId));
                }

                // Both a missing id and Guid.Empty select the template's current version.
                if (!templateVersionId.HasValue || templateVersionId == Guid.Empty)
                    templateVersionId = template.CurrentVersionId;

                // The version must belong to the template, so a version id from another template
                // answers 400.
                var templateVersion = db.TemplateVersions.SingleOrDefault(v => v.Id == templateVersionId && v.TemplateId == template.Id);
                if (templateVersion == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, string.Format("Kan ikke hente templateVersion {0}.", templateVersionId));
                }

                // A version row without a JSON file answers 400 rather than producing an empty
                // PDF.
                var json = GetJsonForVersion(templateVersion.Id);
                if (json == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente json for template version.");
                }
                var form = eDoc.JsonDeserialize(json);

                // The handler gets the deserialized form, the customer, the template and the
                // version id, and returns the PDF bytes.
                var pdf = _friendlyPdfGeneratorHandler.GeneratePdf(form, customer, template, templateVersion.Id);
                var result = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(pdf)
                };
                result.Content.Headers.ContentType =
                    new System.Net.Http.Headers.MediaTypeHeaderValue("application/pdf");
                // The download name is a fresh random Guid with ".pdf", so it differs on every
                // call.
                result.Content.Headers.ContentDisposition =
                    new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment")
                    {
                        FileName = string.Format("{0}.pdf", Guid.NewGuid())
                    };

                return result;
            }
        }

        /// <summary>
        /// Returns seven fixed module flags for the designer, in a fixed order. The first six
        /// mirror licensed modules directly; the seventh also needs connection settings in the
        /// customer's properties.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/getaccessright")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetAccessRight(string customerId)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            var apiUser = ApiUser.FromPrincipal(User);
            var adminUserId = apiUser.AdminUserId;

            using (var db = _dbFactory.CreateDbContext())
            {
                var adminUserIdGuid = Guid.Parse(adminUserId);

                var customer = db.Customers.AsNoTracking().SingleOrDefault(u => u.Username == customerId);
                if (customer == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente " + customerId);
                }

                var licenseInfo = _licenseHandler.GetLicenseInfo(customer.Username).Result;
                // The array size matches the seven entries filled below; adding a module means
                // changing the size and indexes together.
                var accessRights = new AccessRight[7];
                accessRights[0] = new AccessRight {module = "Feide", access = licenseInfo.ContainsModule("Kommune24-7.FeideAuth")};
                accessRights[1] = new AccessRight {module = "Freg", access = licenseInfo.ContainsModule("freg")};
                accessRights[2] = new AccessRight {module = "UtenHjemmel", access = licenseInfo.ContainsModule("utenHjemmel")};
                accessRights[3] = new AccessRight {module = "netsEasy", access = licenseInfo.ContainsModule("netsEasy")};
                accessRights[4] = new AccessRight
                    {module = "AzureAD", access = licenseInfo.ContainsModule("Kommune24-7.AzureAdAuth")};
                accessRights[5] = new AccessRight {module = "sign", access = licenseInfo.ContainsModule("sign")};

                // The seventh flag is true only when the licence has the module and the URL,
                // username and password under that key in JsonProperties are all non-empty.
                var isMatrikkelEnabled = false;
                if (licenseInfo.ContainsModule("matrikkelen"))
                {
                    var jsonProperties = JObject.Parse(customer.JsonProperties);
                    var matrikkelUrl = jsonProperties["matrikkelen"]?["matrikkelUrl"]?.ToString();
                    var matrikkelUsername = jsonProperties["matrikkelen"]?["matrikkelUsername"]?.ToString();
                    var matrikkelPwd = jsonProperties["matrikkelen"]?["matrikkelPwd"]?.ToString();
                    if (!string.IsNullOrEmpty(matrikkelUrl) && !string.IsNullOrEmpty(matrikkelUsername) && !string.IsNullOrEmpty(matrikkelPwd))
                    {
                        isMatrikkelEnabled = true;
                    }
                }
                
                // Set outside the if, so the seventh entry is always present, even when it is
                // false.
                accessRights[6] = new AccessRight {module = "matrikkelen", access = isMatrikkelEnabled};

                return Request.CreateResponse(HttpStatusCode.OK, accessRights);
            }
        }

        /// <summary>
        /// Returns the designer user manual: its title and its groups in sequence order, each group
        /// with its sections in sequence order.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/getDesignerUserManual")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetDesignerUserManual(string customerId)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            // This fixed id picks the one manual row that this endpoint serves.
            var designerManualGuid = Guid.Parse("423f1a0f-e2f7-4e00-960b-dfe86ec34142");
            var groups = new JArray();
            var list = new JArray();
            using (var db = _dbFactory.CreateDbContext())
            {
                // The join and the ordering by group Sequence produce the groups in display order.
                var test = from UserManual in db.UserManuals
                           join g in db.UserManualGroups
                               on UserManual.Id equals g.UserManualId
                           where UserManual.Id == designerManualGuid
                           orderby g.Sequence
                           select new
                           {
                               groupTitle = g.Title,
                               groupId = g.Id
                           };
                foreach (var q in test)
                {
                    groups.Add(new JObject
                    {
                        {"Title", q.groupTitle},
                        {"Id", q.groupId}
                    });
                }
            }
            // A second context runs the section queries; the groups built above are plain JSON
            // objects, not tracked entities.
            using (var db = _dbFactory.CreateDbContext())
            {
                foreach (var g in groups.Children<JObject>())
                {
                    // The group id is read back from the JSON object's Id property and parsed as a
                    // Guid.
                    var groupId = Guid.Empty;
                    foreach (var s in g.Properties())
                    {
                        if (s.Name == "Id")
                            groupId = Guid.Parse(s.Value.ToString());
                    }

                    // One query per group, with sections ordered by their Sequence.
                    var sections = (from section in db.UserManualSections
                                    where section.GroupId == groupId
                                    orderby section.Sequence
                                    select section);

                    var sw = new JArray();
                    foreach (var s in sections)
                    {
                        sw.Add(new JObject
                    {
                    {"Title", s.Title},
                    {"Body", s.Body}
                    });
                    }
                    g.Add(new JProperty("Sections", sw));
                }
                // If the manual row does not exist, a is null and reading its Title throws.
                var test = from UserManual in db.UserManuals
                           where UserManual.Id == designerManualGuid
                           select UserManual;
                var a = test.FirstOrDefault();
                // The response is an array holding a single object with the manual title and its
                // groups.
                list.Add(new JObject
                    {
                    {"Title", a.Title},
                    {"Groups",groups}
                    });
                return Request.CreateResponse(HttpStatusCode.OK, list);
            }
        }

        /// <summary>
        /// Returns the id and number of the version the template's draft was branched from, or the
        /// text "null" when the template has no draft.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/getVersionNumberForDraft")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage GetVersionNumberForDraft(string customerId, Guid templateId)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            using (var db = _dbFactory.CreateDbContext())
            {
                var customer = db.Customers.SingleOrDefault(x => x.Username == customerId);
                if (!db.Templates.Any(t => t.Id == templateId && t.CustomerId == customer.Id))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, string.Format("Kan ikke hente template {0}.", templateId));
                }
                // SingleOrDefault throws if the template has more than one draft.
                var templateDraftVersion = db.TemplateVersions.SingleOrDefault(v => v.TemplateId == templateId && v.IsDraft == true);
                if (templateDraftVersion == null)
                {
                    return Request.CreateResponse("null");
                }

                // A draft whose parent is null or missing answers 400.
                var templateVersion = db.TemplateVersions.SingleOrDefault(v => v.TemplateId == templateId && v.Id == templateDraftVersion.ParentVersionId);
                if (templateVersion == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Kan ikke hente versjon med versjon.");
                }

                var templateItem = new VersionItem
                {
                    eDocumentTemplateVersionID = templateVersion.Id,
                    version = (int)templateVersion.Version
                };
                var result = JsonConvert.SerializeObject(templateItem);
                return Request.CreateResponse(result);
            }
        }

        /// <summary>
        /// After the designer or super admin check passes, it returns the redaktor check's own
        /// response unchanged.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/isredaktor")]
        [TokenAuthenticationFilter(true)]
        public HttpResponseMessage IsRedaktor(string customerId)
        {
            HttpResponseMessage errorResponse;
            var isDesignerOrSuperAdmin = CheckIfDesignerOrSuperAdmin(customerId, out errorResponse);
            if (!isDesignerOrSuperAdmin)
            {
                return errorResponse;
            }

            return CheckIfRedaktor(customerId);
        }

        /// <summary>
        /// Passes the caller, the customer and the optional filter to the designer API and returns
        /// its list unchanged.
        /// </summary>
        [HttpGet]
        [Route("{customerId}/designer/getlistofallforms")]
        [TokenAuthenticationFilter(true)]
        public Result<JArray> GetListOfAllForms(string customerId, string filter = null)
        {
            return _designerApi.GetAllTemplates(ApiUser.FromPrincipal(User), customerId, filter);
        }

        /// <summary>
        /// True for active templates, and for inactive ones without a draft; every other
        /// combination, including changed or in progress, gives false.
        /// </summary>
        private bool CreateDraft(string status, bool hasDraft)
        {
            if (status == STATUS_ACTIVE)
            {
                return true;
            }
            else if (status == STATUS_INACTIVE)
            {
                if (!hasDraft)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Picks the version number to show: a first-version draft shows its own number, any other
        /// draft shows its parent's number, and a non-draft shows its own. A missing parent reads
        /// as 0 through SingleOrDefault.
        /// </summary>
        private double GetVersion(TemplateVersion templateVersion, Guid templateId, bool IsActive, bool isDraft, bool isFirstVersion)
        {
            var ParentTemplateVersionId = templateVersion.ParentVersionId;
            using (var db = new EdocContext())
            {
                // The parent is looked up by id within the template, and only its Version value is
                // read.
                var activeVersion = (from version in db.TemplateVersions
                                     join temp in db.Templates on version.TemplateId equals temp.Id
                                     where temp.Id == templateId && version.Id == ParentTemplateVersionId select version.Version).SingleOrDefault();

                if (isFirstVersion && isDraft)
                    return templateVersion.Version;
                if (IsActive)
                {
                    return isDraft ? activeVersion : templateVersion.Version;
                }
                return isDraft ? activeVersion : templateVersion.Version;
            }
        }

        /// <summary>
        /// Checks if superadmin and set http response as error or not.
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        private bool CheckIfSuperAdmin(string customerId, out HttpResponseMessage response)
        {
            // The bool mirrors the success status of the returned response, so callers can return
            // that response directly when the check fails.
            response = CheckIfSuperAdmin(customerId);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Checks if superadmin or designer and set http response as error or not.
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        private bool CheckIfDesignerOrSuperAdmin(string customerId, out HttpResponseMessage response)
        {
            // Used by nearly every endpoint; on failure, the out response is the one the endpoint
            // returns to the caller.
            response = CheckIfDesignerOrSuperAdmin(customerId);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Checks if the AdminUser is Redaktor or Super
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        private bool CheckIfSuperAdminOrRedaktor(string customerId, out HttpResponseMessage response, out bool isSuperAdmin)
        {
            // Also reports through isSuperAdmin which of the two roles passed.
            response = CheckIfSuperAdminOrRedaktor(customerId, out isSuperAdmin);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Checks if the AdminUser is Redaktor or Super
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        private bool CheckIfRedaktor(string customerId, out HttpResponseMessage response)
        {
            // PublishExistingVersion calls this after the designer check with the same out
            // variable, so this result is the one left in it.
            response = CheckIfRedaktor(customerId);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Writes the form as indented JSON to the version's file, replacing any existing file. It
        /// only ever returns 200; a write failure throws instead.
        /// </summary>
        private HttpResponseMessage SaveFile(JObject jsonForm, Guid templateVersionId)
        {
            var path = string.Format("{0}/{1}.json", _configurationSettings.TemplateVersionFolder, templateVersionId);
           
            // Writing through the abstraction lets the file system be substituted, but the folder
            // must already exist.
            _fileSystem.File.WriteAllText(path, jsonForm.ToString(Formatting.Indented));
            return Request.CreateResponse(HttpStatusCode.OK);
        }

        /// <summary>
        /// Reads a version's JSON file, or returns null when it does not exist. Callers use null to
        /// mean "no form saved", either skipping the copy or answering 400.
        /// </summary>
        private JObject GetJsonForVersion(Guid templateVersionId)
        {
            var path = string.Format("{0}/{1}.json", _configurationSettings.TemplateVersionFolder, templateVersionId);
            if (!_fileSystem.File.Exists(path))
                return null;

            var jsonString = _fileSystem.File.ReadAllText(path);
            // Comments and line information are ignored as in ResumeDraft; malformed content
            // throws.
            var json = JObject.Parse(jsonString, new JsonLoadSettings
            {
                LineInfoHandling = LineInfoHandling.Ignore,
                CommentHandling = CommentHandling.Ignore
            });
            return json;
        }

        /// <summary>
        /// Answers 409 in both cases: with the lock holder's name, email and id as a JSON string,
        /// or with a message when that admin row is missing.
        /// </summary>
        private HttpResponseMessage GetEditor(Template template, EdocContext db)
        {
            var currentlyEditedByAdminUserId = template.CurrentlyEditedByAdminUserId;
            var editor = db.AdminUsers.SingleOrDefault(a => a.Id == currentlyEditedByAdminUserId);

            if (editor == null)
                return Request.CreateResponse(HttpStatusCode.Conflict, $"Kunne ikke hente bruker som jobber med template {template.Id}.");

            var editorItem = new AdminUserItem
            {
                displayName = editor.DisplayName,
                email = editor.Email,
                id = editor.Id.ToString()
            };
            var editorString = JsonConvert.SerializeObject(editorItem);
            return Request.CreateResponse(HttpStatusCode.Conflict, editorString);
        }

        /// <summary>
        /// Turns a database update exception into a 409 for the two known duplicate-key cases,
        /// worded for the given action, and rethrows anything else. Only the message two levels
        /// down the InnerException chain is examined.
        /// </summary>
        private HttpResponseMessage GetExceptionMessage(Exception exception, string formid, string category, string action)
        {
            // An exception with fewer than two inner levels skips both checks and is rethrown.
            if (exception.InnerException != null && exception.InnerException.InnerException != null)
            {
                if (exception.InnerException.InnerException.Message.Contains("Cannot insert duplicate key row in object 'dbo.eDocumentTemplate' with unique index 'IX_ShortName'."))
                {
                    var result = new ExceptionItem();
                    var end = string.Empty;
                    // The action decides the closing sentence; for example, "savedraft" with a
                    // duplicate form id gives the already-exists message followed by the not-saved
                    // text, and an unknown action leaves it empty.
                    if (action == "createtemplate" || action == "copytemplate") end = "Skjemaet er ikke opprettet.";
                    if (action == "savedraft") end = "Endringen er ikke lagret.";
                    if (action == "publishexistingversion") end = "Endringen er ikke publisert.";
                    if (action == "savedeafultvalues") end = "Standardverdier er ikke lagret.";

                    result.message = "Det eksisterer allerede et skjema med ID: " + formid + ". " + end;
                    var message = JsonConvert.SerializeObject(result);
                    return Request.CreateResponse(HttpStatusCode.Conflict, message);
                }
                // A duplicate category name gets its own message, which includes the category
                // passed in.
                if (exception.InnerException.InnerException.Message.Contains("Cannot insert duplicate key in object 'dbo.eDocumentTemplateCategory"))
                {
                    var result = new ExceptionItem
                    {
                        message = "Det eksisterer allerede en kategori med navnet " + category + ". For å bruke ekisterende katogori send inn kategori id. Det er ikke opprettet ny kategori og det er ikke opprettet skjema."
                    };
                    var message = JsonConvert.SerializeObject(result);
                    return Request.CreateResponse(HttpStatusCode.Conflict, message);
                }
            }
            // Other failures are wrapped in a new Exception whose message contains the full
            // original exception text.
            throw new Exception($"Database update failed. {exception}");
        }
    }
}
