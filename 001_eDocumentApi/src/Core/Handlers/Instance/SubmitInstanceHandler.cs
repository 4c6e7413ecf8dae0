using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading.Tasks;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Controls;
using eDocument.Core.Model;
using eDocument.Core.Web;
using eDocument.DOM;
using eDocument.Integration.Dibs;
using eDocument.Integration.DifiSignering;
using eDocument.Model;
using eDocument.Server;
using eDocument.Server.BLL.AbstractionLayer;
using eDocument.Server.Model.Requests;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Instance
{
    using Customer = eDocument.Model.Customer;
    using Instance = eDocument.Model.Instance;

    /// <summary>
    /// Submits the model of an instance: checks that the submitter may, that the model is valid, that a form with a
    /// price is paid and a signing job (when one is named) signed, then stores the model as submitted.
    /// A form that is not paid yet is stored as saved and answered 402 with a submit token (header
    /// x-edoc-submittoken) that lets the model be submitted later, also without the user's log-in, when the viewer
    /// posts it back as "submitToken" in the model; with a paymentId the model is also kept for the payment job.
    /// When storing the submitted model fails, the submission is kept as an aborted process that the restart job
    /// submits again.
    /// </summary>
    public class SubmitInstanceHandler : InstanceHandler, IApiService
    {
        public const string SubmitTokenHeader = "x-edoc-submittoken";

        /// <summary>The name of the process that stores a submission.</summary>
        public const string SubmitProcessName = "Innsending";

        private static readonly TimeSpan SubmitTokenLifetime = TimeSpan.FromDays(7);
        private static readonly ILog Log = LogManager.GetLogger(typeof(SubmitInstanceHandler).FullName);

        private readonly GetValidationMessagesHandler _getValidationMessagesHandler;
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IFileSystem _fileSystem;

        public SubmitInstanceHandler(IDbFactory dbFactory, GetTemplateHandler getTemplateHandler, ICoreModelKeyStore coreModelKeyStore,
            IConfigurationSettings configurationSettings, IClock clock, GetValidationMessagesHandler getValidationMessagesHandler, IFileSystem fileSystem)
            : base(dbFactory, getTemplateHandler, coreModelKeyStore, configurationSettings, clock)
        {
            _getValidationMessagesHandler = getValidationMessagesHandler;
            _configurationSettings = configurationSettings;
            _fileSystem = fileSystem;
        }

        public Task<Result> SubmitInstance(string customerId, ApiUser apiUser, JObject json, Options options)
        {
            return Submit(customerId, apiUser, json, options.LogIn, options.ViewerUrl, options.PaymentId, options.SignJobToken);
        }

        /// <summary>Submits for the customer, named by its username or id.</summary>
        public async Task<Result> Submit(string customerId, ApiUser apiUser, JObject model, bool logIn, string viewerUrl, string paymentId, string signJobToken)
        {
            if (model == null) return Failure<Result>(HttpStatusCode.BadRequest, "Modellen mangler.");
            Customer customer;
            using (EdocContext db = DbFactory.CreateDbContext())
                customer = FindCustomer(db, customerId);
            if (customer == null) return Failure<Result>(HttpStatusCode.NotFound, $"Fant ikke kunden {customerId}.");

            GetTemplateResponse template = GetTemplateHandler.GetTemplate(CoreModel.GetTemplateVersionIdFromJsonModel(model), customer.Username,
                CoreModel.GetRefIdFromJsonModel(model));
            if (!template.IsSuccess) return Failure<Result>(HttpStatusCode.BadRequest, template.Message);

            using (ServerPropertyLayerManager.CreateScope(template.CurrentEndpointName))
            {
                CoreModel coreModel;
                bool tokenVerified = false;
                try
                {
                    coreModel = CoreModel.JsonDeserialize(model, template.Form, PrivateKey);
                    var submitToken = (string)model["submitToken"];
                    if (submitToken != null)
                    {
                        CoreModel.VerifySubmitToken(coreModel.eDocumentInstanceID, model, out ApiUser tokenUser, PrivateKey, submitToken, Clock.Now);
                        apiUser = tokenUser ?? apiUser;
                        tokenVerified = true;
                    }
                }
                catch (SecurityException e)
                {
                    return Failure<Result>(HttpStatusCode.Forbidden, e.Message);
                }

                bool aborted;
                int securityLevel;
                using (EdocContext db = DbFactory.CreateDbContext())
                {
                    Instance instance = db.Instances.AsNoTracking().SingleOrDefault(i => i.Id == coreModel.eDocumentInstanceID);
                    if (instance != null && instance.CustomerId != customer.Id)
                        return Failure<Result>(HttpStatusCode.Forbidden, "Skjemaet tilhører en annen kunde.");
                    if (instance != null && instance.IsSubmitted)
                        return Failure<Result>(HttpStatusCode.Conflict, $"Skjemaet {instance.RefId} er allerede sendt inn.");
                    // A stored instance, or a model given to a user, is submitted by its user or with its submit token.
                    string owner = instance != null ? instance.SubmituserUsername : coreModel.SubmituserUsername;
                    if (!tokenVerified && (instance != null || owner != null) && (owner == null || owner != apiUser?.IdHashed))
                        return Failure<Result>(HttpStatusCode.Forbidden, "Skjemaet tilhører en annen bruker.");
                    aborted = db.AbortedProcesses.Any(p => p.InstanceId == coreModel.eDocumentInstanceID);
                    securityLevel = RequiredSecurityLevel(db, customer.Id, template.eDocumentTemplate.eDocumentTemplateID);
                }
                if ((logIn || securityLevel > 0) && (apiUser == null || apiUser.SecurityLevel < securityLevel))
                    return LogInRequired<Result>(securityLevel);
                coreModel.SubmituserUsername = apiUser?.IdHashed;

                // An aborted submission was checked when it was first made.
                if (!aborted)
                {
                    string broken = Validate(template.Form, coreModel);
                    if (broken != null) return Failure<Result>(HttpStatusCode.BadRequest, broken);

                    if (PaymentInfo.GetAmount(template.Form, coreModel) > 0)
                    {
                        if (paymentId != null && System.IO.Path.GetFileName(paymentId) != paymentId)
                            return Failure<Result>(HttpStatusCode.BadRequest, $"Ugyldig betaling {paymentId}.");
                        if (paymentId == null || !await DibsController.IsPaymentOk(paymentId, customer).ConfigureAwait(false))
                            return AwaitPayment(customer, template.Form, coreModel, apiUser, paymentId);
                    }

                    if (signJobToken != null)
                    {
                        var signed = ApiUtilities.GetJobStatus(signJobToken, coreModel.eDocumentInstanceID.ToString(), DifiSignHandler.OrganizationNumber);
                        if (!signed.IsSuccess) return Failure<Result>(HttpStatusCode.Conflict, signed.Message);
                    }
                }

                return Store(customer, template.Form, coreModel, apiUser, null);
            }
        }

        /// <summary>Stores the model as submitted, with the reference an application gave it, when it is valid.</summary>
        public Result Complete(Customer customer, eDoc form, CoreModel model, string externalRefId)
        {
            string broken = Validate(form, model);
            return broken != null ? Failure<Result>(HttpStatusCode.BadRequest, broken) : Store(customer, form, model, null, externalRefId);
        }

        /// <summary>Stores the model as submitted; an exception while storing is kept as an aborted process and thrown on.</summary>
        private Result Store(Customer customer, eDoc form, CoreModel model, ApiUser apiUser, string externalRefId)
        {
            try
            {
                var request = SaveInstanceHandler.CreatePersistRequest<SubmitEDocumentInstanceRequest>(form, model, customer.Username, DbFactory);
                request.ExternalRefId = externalRefId;
                SaveEDocumentInstanceResponse response = new CoreService().SaveInstance(request);
                if (!response.IsSuccess) return Failure<Result>(HttpStatusCode.Conflict, response.Message);
            }
            catch (Exception e)
            {
                KeepAborted(customer, form, model, apiUser, e);
                throw;
            }

            var result = new Result { Content = new JObject(new JProperty("refId", model.ReferenceNumber)) };
            result.Headers.Add(Tuple.Create(RefIdHeader, model.ReferenceNumber));
            return result;
        }

        /// <summary>The broken rules of the model, "{key}: {message}" in the model's culture, or null when there is none.</summary>
        private string Validate(eDoc form, CoreModel model)
        {
            model.Meta.TryGetValue("culture", out string culture);
            JObject messages = _getValidationMessagesHandler.Get(new GetValidationMessagesHandler.GetValidationMessagesRequest { Culture = culture }).Json;
            var broken = new List<string>();
            FieldSearcher.Walk(form.Pages, null, model.GetItems, (control, containerId) =>
            {
                string key = FieldSearcher.GetKey(containerId, control.Name);
                IList<ValidationError> errors = control is RepeatingContainer repeat ? repeat.Validate(model.GetItems(key).Count)
                    : control is Field field ? field.Validate(model.GetValue(key))
                    : new List<ValidationError>();
                foreach (ValidationError error in errors)
                {
                    string text = (string)messages?[error.Key];
                    broken.Add(key + ": " + (text == null ? error.Key : string.Format(text, error.Args)));
                }
            });
            return broken.Count == 0 ? null : string.Join(" ", broken);
        }

        /// <summary>
        /// Stores the model as saved and answers 402 with a new submit token; with a payment id the model is also
        /// kept for the payment job, which submits it once the payment has gone through.
        /// </summary>
        private Result AwaitPayment(Customer customer, eDoc form, CoreModel model, ApiUser apiUser, string paymentId)
        {
            var request = SaveInstanceHandler.CreatePersistRequest<SaveEDocumentInstanceRequest>(form, model, customer.Username, DbFactory);
            SaveEDocumentInstanceResponse response = new CoreService().SaveInstance(request);
            if (!response.IsSuccess) return Failure<Result>(HttpStatusCode.Conflict, response.Message);

            JObject kept = WithSubmitToken(customer, form, model, apiUser);
            if (paymentId != null)
            {
                string path = System.IO.Path.Combine(_configurationSettings.PaymentModelFolder, paymentId);
                _fileSystem.Directory.CreateDirectory(_configurationSettings.PaymentModelFolder);
                if (!_fileSystem.File.Exists(path)) _fileSystem.File.WriteAllText(path, kept.ToString(Formatting.None));
            }

            Result result = Failure<Result>(HttpStatusCode.PaymentRequired,
                paymentId == null ? "Skjemaet må betales før det sendes inn." : $"Betalingen {paymentId} er ikke fullført.");
            result.Headers.Add(Tuple.Create(SubmitTokenHeader, (string)kept["submitToken"]));
            result.Headers.Add(Tuple.Create(RefIdHeader, model.ReferenceNumber));
            return result;
        }

        /// <summary>The model as the jobs submit it again: with customerId, instanceId and a new submitToken.</summary>
        private JObject WithSubmitToken(Customer customer, eDoc form, CoreModel model, ApiUser apiUser)
        {
            JObject json = model.JsonSerialize(form, PrivateKey);
            json["customerId"] = customer.Id.ToString();
            json["instanceId"] = model.eDocumentInstanceID.ToString();
            json["submitToken"] = CoreModel.CreateSubmitToken(model.eDocumentInstanceID, json, apiUser, PrivateKey, Clock.Now.Add(SubmitTokenLifetime));
            return json;
        }

        private void KeepAborted(Customer customer, eDoc form, CoreModel model, ApiUser apiUser, Exception failure)
        {
            Log.Error($"Submission of {model.ReferenceNumber} ({model.eDocumentInstanceID}) was aborted: {failure.Message}", failure);
            try
            {
                using (EdocContext db = DbFactory.CreateDbContext())
                {
                    if (db.AbortedProcesses.Any(p => p.InstanceId == model.eDocumentInstanceID)) return;
                    db.AbortedProcesses.Add(new AbortedProcess
                    {
                        Id = Guid.NewGuid(),
                        InstanceId = model.eDocumentInstanceID,
                        Model = WithSubmitToken(customer, form, model, apiUser).ToString(Formatting.None),
                        AbortedOn = Clock.Now,
                        Message = failure.Message
                    });
                    db.SaveChanges();
                }
            }
            catch (Exception e)
            {
                Log.Error($"The aborted submission of {model.eDocumentInstanceID} could not be kept: {e.Message}", e);
            }
        }

        public class Options
        {
            /// <summary>The form is to be submitted by a logged-in user only.</summary>
            public bool LogIn { get; set; }

            public string ViewerUrl { get; set; }

            /// <summary>The DIBS payment of the form.</summary>
            public string PaymentId { get; set; }

            /// <summary>The status query token DIFI gave the signer's return.</summary>
            public string SignJobToken { get; set; }
        }

        /// <summary>{ "refId" }.</summary>
        public class Result : JsonResult
        {
        }
    }
}
