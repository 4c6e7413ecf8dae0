using System;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Core.Model;
using eDocument.Core.Web;
using eDocument.DOM;
using eDocument.Model;
using eDocument.Server;
using eDocument.Server.BLL.AbstractionLayer;
using eDocument.Server.Model.Responses;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Instance
{
    using Customer = eDocument.Model.Customer;
    using Instance = eDocument.Model.Instance;

    /// <summary>
    /// A new instance of a form: a model of the template's current version (or of a designer preview), filled with
    /// the defaults, prefills and given values, with a new instance id, autosave id and reference number. Nothing
    /// is stored until the instance is saved or submitted.
    /// </summary>
    public class NewInstanceHandler : InstanceHandler, IApiService
    {
        public NewInstanceHandler(IDbFactory dbFactory, GetTemplateHandler getTemplateHandler, ICoreModelKeyStore coreModelKeyStore,
            IConfigurationSettings configurationSettings, IClock clock)
            : base(dbFactory, getTemplateHandler, coreModelKeyStore, configurationSettings, clock)
        {
        }

        public Task<Result> NewInstance(string customerUsername, string formId, ApiUser apiUser, Options options)
        {
            eDoc form;
            Guid versionId;
            string endpointName = string.Empty;
            if (options.IsPreview)
            {
                GetPreviewResponse preview = GetTemplateHandler.GetPreview(new CoreService(), formId, customerUsername);
                if (!preview.IsSuccess) return Task.FromResult(Failure<Result>(HttpStatusCode.NotFound, preview.Message));
                form = preview.eDocumentPreview.Form;
                versionId = preview.eDocumentPreview.eDocumentPreviewID;
            }
            else
            {
                GetTemplateResponse template = GetTemplateHandler.GetTemplate(formId, customerUsername, null, latest: true);
                if (!template.IsSuccess) return Task.FromResult(Failure<Result>(HttpStatusCode.NotFound, template.Message));
                int securityLevel;
                using (EdocContext db = DbFactory.CreateDbContext())
                    securityLevel = RequiredSecurityLevel(db, FindCustomer(db, customerUsername).Id, template.eDocumentTemplate.eDocumentTemplateID);
                if ((options.LogIn || securityLevel > 0) && (apiUser == null || apiUser.SecurityLevel < securityLevel))
                    return Task.FromResult(LogInRequired<Result>(securityLevel));
                form = template.Form;
                versionId = template.eDocumentTemplate.eDocumentTemplateVersionID;
                endpointName = template.CurrentEndpointName;
            }

            using (ServerPropertyLayerManager.CreateScope(endpointName))
            {
                var model = new CoreModel
                {
                    eDocumentTemplateVersionID = versionId,
                    eDocumentInstanceID = Guid.NewGuid(),
                    AutosaveId = Guid.NewGuid(),
                    SubmituserUsername = apiUser?.IdHashed,
                    ReferenceNumber = options.IsPreview ? null : NewReferenceNumber()
                };
                FillNew(form, model, apiUser);
                SetValues(model, options.NewData);
                return Task.FromResult(Answer<Result>(form, model));
            }
        }

        public class Options
        {
            /// <summary>Values for the new model, { key: value }.</summary>
            public JObject NewData { get; set; }

            public string RequestUrl { get; set; }
            public string ViewerUrl { get; set; }

            /// <summary>formId names a designer preview.</summary>
            public bool IsPreview { get; set; }

            /// <summary>The form is to be filled in by a logged-in user only.</summary>
            public bool LogIn { get; set; }

            public string NewMode { get; set; }
            public HttpRequest HttpRequest { get; set; }
        }

        /// <summary>{ "model", "refId", "autosaveId" }.</summary>
        public class Result : JsonResult
        {
        }
    }
}
