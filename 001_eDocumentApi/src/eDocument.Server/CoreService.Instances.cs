using System;
using System.Data.Entity;
using System.Linq;
using eDocument.Api.Core.Handlers.Resources;
using eDocument.Api.Core.Handlers.Template;
using eDocument.Api.Jobs.CoreModelCleanup;
using eDocument.Core.Applicative;
using eDocument.Core.Model;
using eDocument.Core.ResponseGen;
using eDocument.Model;
using eDocument.Server.BLL.AbstractionLayer;
using eDocument.Server.Common;
using eDocument.Server.Model.Requests;
using eDocument.Server.Model.Responses;
using eDocument.Server.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IClock = eDocument.Api.Common.IClock;

namespace eDocument.Server
{
    /// <summary>The instances: their records in the database and their models in the core model repository.</summary>
    public partial class CoreService
    {
        /// <summary>
        /// Stores the model of an instance of the customer and its record; a submit request stores it as submitted,
        /// with the submission's process. A submitted instance, or one of another customer, is not changed.
        /// </summary>
        public SaveEDocumentInstanceResponse SaveInstance(SaveEDocumentInstanceRequest request)
        {
            var response = new SaveEDocumentInstanceResponse();
            CoreModel model = request.Model;
            using (IScopedServiceFactory services = ServerService.ServiceFactory.BeginLifetimeScope())
            using (EdocContext db = services.Resolve<IDbFactory>().CreateDbContext())
            {
                Customer customer = db.Customers.SingleOrDefault(c => c.Username == request.Credentials.Username);
                if (customer == null) return Fail(response, $"Fant ikke kunden {request.Credentials.Username}.");
                Instance instance = db.Instances.SingleOrDefault(i => i.Id == model.eDocumentInstanceID);
                if (instance != null && instance.CustomerId != customer.Id) return Fail(response, "Skjemaet tilhører en annen kunde.");
                if (instance != null && instance.IsSubmitted) return Fail(response, $"Skjemaet {instance.RefId} er allerede sendt inn.");

                DateTime now = services.Resolve<IClock>().Now;
                if (instance == null)
                {
                    instance = db.Instances.Add(new Instance { Id = model.eDocumentInstanceID, CustomerId = customer.Id, CreatedOn = now });
                    response.CreatedNewInstance = true;
                }
                instance.RefId = model.ReferenceNumber;
                instance.TemplateVersionId = model.eDocumentTemplateVersionID;
                instance.SubmituserUsername = model.SubmituserUsername;
                instance.UpdatedOn = now;
                instance.IsCreatedByAutosave = false;
                if (request.ExternalRefId != null) instance.ExternalRefId = request.ExternalRefId;
                if (request is SubmitEDocumentInstanceRequest)
                {
                    instance.IsSubmitted = true;
                    instance.SubmittedOn = now;
                    db.ExecutedProcesses.Add(new ExecutedProcessListItem
                    {
                        Id = Guid.NewGuid(),
                        InstanceId = instance.Id,
                        Name = Api.Core.Handlers.Instance.SubmitInstanceHandler.SubmitProcessName,
                        ExecutedOn = now
                    });
                    services.Resolve<Api.Core.Handlers.Case.CasesHandler>().OpenCase(db, instance, null);
                    Hubs.VapourHub.AddPendingProcess(db, instance, now);
                }
                services.Resolve<ICoreModelRepository>().SaveCoreModel(instance.Id, model);
                db.SaveChanges();
            }
            response.IsSuccess = true;
            return response;
        }

        /// <summary>
        /// Deletes an instance of the customer: its record and tasks, and with DeleteCoreModel its model and
        /// attachments. Unless authorization is skipped, only a saved instance of the submit user is deleted.
        /// </summary>
        public DeleteInstanceResponse DeleteInstance(DeleteInstanceRequest request)
        {
            var response = new DeleteInstanceResponse();
            using (IScopedServiceFactory services = ServerService.ServiceFactory.BeginLifetimeScope())
            using (EdocContext db = services.Resolve<IDbFactory>().CreateDbContext())
            {
                Instance instance = (from i in db.Instances
                                     join c in db.Customers on i.CustomerId equals c.Id
                                     where i.Id == request.eDocumentInstanceID && c.Username == request.Credentials.Username
                                     select i).SingleOrDefault();
                if (instance == null || (!request.SkipAuthorization && (instance.SubmituserUsername == null || instance.SubmituserUsername != request.SubmitUser?.Username)))
                    return Fail(response, "Fant ikke skjemaet.");
                if (!request.SkipAuthorization && instance.IsSubmitted) return Fail(response, "Et innsendt skjema kan ikke slettes.");

                if (request.DeleteCoreModel)
                {
                    services.Resolve<DeleteUtil>().Delete(db, instance, true, false);
                }
                else
                {
                    db.InstanceTasks.RemoveRange(db.InstanceTasks.Where(t => t.RootInstanceId == instance.Id).ToList());
                    db.Instances.Remove(instance);
                    db.SaveChanges();
                }
            }
            response.IsSuccess = true;
            return response;
        }

        /// <summary>
        /// The printable PDF of an instance of the customer by its reference number: a submitted one, or also a saved
        /// one when enabled; of the submit user's only, when one is given. Texts in the culture, else in the model's.
        /// </summary>
        public GetInstanceFriendlyPdfResponse GetInstanceFriendlyPdf(GetInstanceFriendlyPdfRequest request)
        {
            var response = new GetInstanceFriendlyPdfResponse { ReferenceNumber = request.ReferenceNumber };
            using (IScopedServiceFactory services = ServerService.ServiceFactory.BeginLifetimeScope())
            {
                Instance instance;
                using (EdocContext db = services.Resolve<IDbFactory>().CreateDbContext())
                {
                    instance = (from i in db.Instances
                                join c in db.Customers on i.CustomerId equals c.Id
                                where i.RefId == request.ReferenceNumber && c.Username == request.Credentials.Username
                                select i).AsNoTracking().SingleOrDefault();
                }
                if (instance == null || (request.SubmitUser != null && instance.SubmituserUsername != request.SubmitUser.Username))
                    return Fail(response, $"Fant ikke skjemaet {request.ReferenceNumber}.");
                if (!instance.IsSubmitted && !request.EnableForSaved) return Fail(response, $"Skjemaet {request.ReferenceNumber} er ikke sendt inn.");

                CoreModel model = services.Resolve<ICoreModelRepository>().GetCoreModelAsObject(instance.Id, ApplyTasks.True);
                if (model == null) return Fail(response, $"Skjemaet {request.ReferenceNumber} er slettet.");
                GetTemplateResponse template = services.Resolve<GetTemplateHandler>()
                    .GetTemplate(model.eDocumentTemplateVersionID.ToString(), request.Credentials.Username, instance.RefId, jsonTemplate: false);
                if (!template.IsSuccess) return Fail(response, template.Message);

                model.Meta.TryGetValue("culture", out string culture);
                CultureResource texts = CultureResource.Find(template.Resources, request.Culture ?? culture) ?? template.Resources.FirstOrDefault();
                using (ServerPropertyLayerManager.CreateScope(template.CurrentEndpointName))
                    response.FriendlyPdfBinary = InstancePdf.Create(template.Form, model, instance.RefId, texts);
            }
            response.IsSuccess = true;
            return response;
        }

        /// <summary>What is stored of the submit user at the customer: { "username", "instances": [..] } (see <see cref="ToJson"/>).</summary>
        public GetSubmitUserDataResponse GetSubmitUserData(GetSubmitUserDataRequest request)
        {
            var response = new GetSubmitUserDataResponse();
            string username = request.SubmitUser?.Username;
            if (string.IsNullOrEmpty(username)) return Fail(response, "Brukeren mangler.");
            using (IScopedServiceFactory services = ServerService.ServiceFactory.BeginLifetimeScope())
            using (EdocContext db = services.Resolve<IDbFactory>().CreateDbContext())
            {
                var instances = (from i in db.Instances
                                 join c in db.Customers on i.CustomerId equals c.Id
                                 where i.SubmituserUsername == username && c.Username == request.Credentials.Username
                                 orderby i.CreatedOn
                                 select i).AsNoTracking().ToList();
                response.Json = new JObject(
                    new JProperty("username", username),
                    new JProperty("instances", new JArray(instances.Select(i => ToJson(db, i, null))))).ToString(Formatting.None);
            }
            response.IsSuccess = true;
            return response;
        }

        /// <summary>
        /// An instance as it is listed: { "refId", "name" (its template's, in the culture when it has one), "isSubmitted",
        /// "createdOn", "updatedOn", "submittedOn" }.
        /// </summary>
        public static JObject ToJson(EdocContext db, Instance instance, string culture)
        {
            string normalized = ResourceHandler.NormalizeCulture(culture);
            TemplateVersion version = db.TemplateVersions.AsNoTracking().FirstOrDefault(v => v.Id == instance.TemplateVersionId);
            Template template = version == null ? null : db.Templates.AsNoTracking().FirstOrDefault(t => t.Id == version.TemplateId);
            string name = template == null ? null
                : db.TemplateNames.AsNoTracking().Where(n => n.TemplateId == template.Id).ToList()
                    .FirstOrDefault(n => ResourceHandler.NormalizeCulture(n.CultureCode) == normalized)?.Name ?? template.Name;
            return new JObject(
                new JProperty("refId", instance.RefId),
                new JProperty("name", name),
                new JProperty("isSubmitted", instance.IsSubmitted),
                new JProperty("createdOn", instance.CreatedOn),
                new JProperty("updatedOn", instance.UpdatedOn),
                new JProperty("submittedOn", instance.SubmittedOn));
        }

        private static T Fail<T>(T response, string message) where T : ResponseBase
        {
            response.IsSuccess = false;
            response.Message = message;
            return response;
        }
    }
}
