using System;
using System.Linq;
using System.Net;
using eDocument.Api.Common;
using eDocument.Core.Model;
using eDocument.Core.Template;
using eDocument.Model;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Vapour
{
    /// <summary>The agent has delivered the instance: the process is done, with the agent's receipt as its message.</summary>
    public class ConfirmPendingProcessHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;
        private readonly IClock _clock;

        public ConfirmPendingProcessHandler(IDbFactory dbFactory, IClock clock)
        {
            _dbFactory = dbFactory;
            _clock = clock;
        }

        /// <summary>409 when the process is no longer pending.</summary>
        public void ConfirmPendingProcess(Guid pendingProcessId, string postData, string apiToken)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Delivery delivery = Delivery.Load(db, pendingProcessId, apiToken);
                if (delivery.Process.Status != PendingProcess.StatusPending)
                    throw new ApiException(HttpStatusCode.Conflict, $"Prosessen {pendingProcessId} er ikke ventende ({delivery.Process.Status}).");
                delivery.Process.Status = PendingProcess.StatusConfirmed;
                delivery.Process.Message = postData;
                delivery.Process.HandledOn = _clock.Now;
                db.SaveChanges();
            }
        }
    }

    /// <summary>
    /// The agent could not deliver the instance. With isPending the process stays pending and goes out in the next
    /// bundle; else it is rejected for good. The agent's reason is kept as its message.
    /// </summary>
    public class RejectPendingProcessHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;
        private readonly IClock _clock;

        public RejectPendingProcessHandler(IDbFactory dbFactory, IClock clock)
        {
            _dbFactory = dbFactory;
            _clock = clock;
        }

        public void RejectPendingProcess(Guid pendingProcessId, bool isPending, string postData, string apiToken)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                Delivery delivery = Delivery.Load(db, pendingProcessId, apiToken);
                if (delivery.Process.Status != PendingProcess.StatusPending)
                    throw new ApiException(HttpStatusCode.Conflict, $"Prosessen {pendingProcessId} er ikke ventende ({delivery.Process.Status}).");
                delivery.Process.RejectCount++;
                delivery.Process.Message = postData;
                if (isPending)
                {
                    delivery.Process.BundleToken = null;
                }
                else
                {
                    delivery.Process.Status = PendingProcess.StatusRejected;
                    delivery.Process.HandledOn = _clock.Now;
                }
                db.SaveChanges();
            }
        }
    }

    /// <summary>
    /// The pending processes the agent was told of under one bundle token, each with its stored model (the XML of
    /// <see cref="CoreModel.ExtractXml"/>; null when it is no longer kept) and the actions of its form box.
    /// </summary>
    public class DownloadBundleHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;
        private readonly ICoreModelRepository _coreModelRepository;

        public DownloadBundleHandler(IDbFactory dbFactory, ICoreModelRepository coreModelRepository)
        {
            _dbFactory = dbFactory;
            _coreModelRepository = coreModelRepository;
        }

        /// <summary>404 when the agent has no pending process under the token.</summary>
        public JObject GetBundle(string bundleToken, string apiToken)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                VapourClient client = Delivery.Authenticate(db, apiToken);
                var processes = (from p in db.PendingProcesses
                                 join b in db.FormBoxes on p.FormBoxId equals b.Id
                                 join i in db.Instances on p.InstanceId equals i.Id
                                 where p.BundleToken == bundleToken && p.Status == PendingProcess.StatusPending && b.VapourClientId == client.Id
                                 select new { p, i }).ToList();
                if (processes.Count == 0)
                    throw new ApiException(HttpStatusCode.NotFound, "Ingen ventende prosesser i denne pakken.");

                var actions = db.VapourActions.ToList();
                var items = processes.OrderBy(x => x.p.CreatedOn).Select(x => new JObject(
                    new JProperty("id", x.p.Id),
                    new JProperty("instanceId", x.i.Id),
                    new JProperty("refId", x.i.RefId),
                    new JProperty("templateVersionId", x.i.TemplateVersionId),
                    new JProperty("formBoxId", x.p.FormBoxId),
                    new JProperty("createdOn", x.p.CreatedOn),
                    new JProperty("model", _coreModelRepository.GetCoreModelAsObject(x.i.Id, ApplyTasks.True)?.ExtractXml().OuterXml),
                    new JProperty("actions", new JArray(actions.Where(a => a.FormBoxId == x.p.FormBoxId).OrderBy(a => a.Sequence).Select(a => new JObject(
                        new JProperty("id", a.Id),
                        new JProperty("name", a.Name),
                        new JProperty("type", a.Type),
                        new JProperty("xslId", a.XslId)))))));
                return new JObject(new JProperty("bundleToken", bundleToken), new JProperty("pendingProcesses", new JArray(items)));
            }
        }
    }

    /// <summary>The form of an instance that waits for the agent.</summary>
    public class DownloadFormHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;
        private readonly TemplateRepository _templateRepository;

        public DownloadFormHandler(IDbFactory dbFactory, TemplateRepository templateRepository)
        {
            _dbFactory = dbFactory;
            _templateRepository = templateRepository;
        }

        /// <summary>The form as its binary, or as its JSON when it is kept as JSON.</summary>
        public class FormData
        {
            public byte[] Binary { get; set; }
            public string Json { get; set; }
        }

        /// <summary>403 when the instance waits for no process of the agent's boxes; 404 when its form is not kept.</summary>
        public FormData DownloadForm(Guid instanceId, string apiToken)
        {
            Guid templateVersionId;
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                VapourClient client = Delivery.Authenticate(db, apiToken);
                templateVersionId = (from p in db.PendingProcesses
                                     join b in db.FormBoxes on p.FormBoxId equals b.Id
                                     join i in db.Instances on p.InstanceId equals i.Id
                                     where p.InstanceId == instanceId && b.VapourClientId == client.Id
                                     select (Guid?)i.TemplateVersionId).FirstOrDefault()
                                    ?? throw new ApiException(HttpStatusCode.Forbidden, "vapour client not authorized on given instance.");
            }
            JObject json = _templateRepository.GetTemplateJson(templateVersionId)
                           ?? throw new ApiException(HttpStatusCode.NotFound, $"Fant ikke skjemaversjonen {templateVersionId}.");
            return new FormData { Json = json.ToString(Newtonsoft.Json.Formatting.None) };
        }
    }
}
