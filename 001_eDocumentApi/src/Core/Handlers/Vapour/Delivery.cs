using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using eDocument.Api.Controllers;
using eDocument.Core.Model;
using eDocument.Model;

namespace eDocument.Api.Core.Handlers.Vapour
{
    /// <summary>
    /// A pending process as its Vapour agent asks for it: the agent is known by its api token (X-edoc-apiToken) and
    /// must be the agent of the process's form box.
    /// </summary>
    public sealed class Delivery
    {
        public VapourClient Client { get; private set; }
        public PendingProcess Process { get; private set; }
        public FormBox Box { get; private set; }
        public eDocument.Model.Instance Instance { get; private set; }
        public eDocument.Model.Customer Customer { get; private set; }

        /// <summary>The agent of the token; 401 when there is none.</summary>
        public static VapourClient Authenticate(EdocContext db, string apiToken)
        {
            if (string.IsNullOrWhiteSpace(apiToken))
                throw new ApiException(HttpStatusCode.Unauthorized, "no apiToken header");
            return db.VapourClients.SingleOrDefault(c => c.Token == apiToken)
                   ?? throw new ApiException(HttpStatusCode.Unauthorized, "invalid apiToken");
        }

        public static Delivery Load(EdocContext db, Guid pendingProcessId, string apiToken)
        {
            VapourClient client = Authenticate(db, apiToken);
            PendingProcess process = db.PendingProcesses.SingleOrDefault(p => p.Id == pendingProcessId)
                                     ?? throw new ApiException(HttpStatusCode.NotFound, $"Fant ikke prosessen {pendingProcessId}.");
            FormBox box = db.FormBoxes.Single(b => b.Id == process.FormBoxId);
            VapourController.AuthorizeVapourClientOnBox(box, client);
            eDocument.Model.Instance instance = db.Instances.SingleOrDefault(i => i.Id == process.InstanceId)
                                                ?? throw new ApiException(HttpStatusCode.NotFound, $"Fant ikke instansen {process.InstanceId}.");
            return new Delivery
            {
                Client = client,
                Process = process,
                Box = box,
                Instance = instance,
                Customer = db.Customers.Single(c => c.Id == instance.CustomerId)
            };
        }

        /// <summary>The action of the process's form box; 404 when the box has no such action.</summary>
        public VapourAction Action(EdocContext db, Guid actionId)
        {
            Guid boxId = Box.Id;
            return db.VapourActions.SingleOrDefault(a => a.Id == actionId && a.FormBoxId == boxId)
                   ?? throw new ApiException(HttpStatusCode.NotFound, $"Fant ikke handlingen {actionId}.");
        }

        /// <summary>The model of the instance with the values of the fields XML the agent posted (see <see cref="CoreModel.ExtractXml"/>).</summary>
        public CoreModel Model(string xmlFields)
        {
            var model = new CoreModel
            {
                eDocumentInstanceID = Instance.Id,
                eDocumentTemplateVersionID = Instance.TemplateVersionId,
                ReferenceNumber = Instance.RefId,
                SubmituserUsername = Instance.SubmituserUsername
            };
            if (!string.IsNullOrWhiteSpace(xmlFields)) model.LoadFieldsXml(xmlFields);
            return model;
        }

        /// <summary>What the delivery is, by name: the values its XSL parameters and text placeholders take.</summary>
        public Dictionary<string, string> Parameters(EdocContext db, VapourAction action)
        {
            var template = (from v in db.TemplateVersions
                            join t in db.Templates on v.TemplateId equals t.Id
                            where v.Id == Instance.TemplateVersionId
                            select t).FirstOrDefault();
            return new Dictionary<string, string>
            {
                ["pendingProcessId"] = Process.Id.ToString(),
                ["instanceId"] = Instance.Id.ToString(),
                ["refId"] = Instance.RefId,
                ["templateVersionId"] = Instance.TemplateVersionId.ToString(),
                ["formId"] = template?.FormId,
                ["formName"] = template?.Name,
                ["customer"] = Customer.Username,
                ["orgNo"] = Customer.OrgNo,
                ["createdOn"] = Instance.CreatedOn.ToString("s"),
                ["submittedOn"] = Instance.SubmittedOn?.ToString("s"),
                ["actionId"] = action?.Id.ToString(),
                ["actionName"] = action?.Name
            };
        }
    }
}
