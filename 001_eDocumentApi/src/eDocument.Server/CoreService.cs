using System;
using System.Data.Entity;
using System.Linq;
using eDocument.Core.Applicative;
using eDocument.DOM;
using eDocument.Model;
using eDocument.Server.Common;
using eDocument.Server.Model;
using eDocument.Server.Model.Requests;
using eDocument.Server.Model.Responses;
using eDocument.Server.Services;
using Newtonsoft.Json.Linq;

namespace eDocument.Server
{
    /// <summary>
    /// The server's operations on instances and forms, each taking a request made by <see cref="CreateRequest{T}"/>.
    /// Its services come from <see cref="ServerService.ServiceFactory"/>.
    /// </summary>
    public partial class CoreService
    {
        /// <summary>A request for the customer, with a new request id.</summary>
        public T CreateRequest<T>(string customerUsername) where T : RequestBase, new()
        {
            return new T
            {
                RequestID = Guid.NewGuid().ToString(),
                Credentials = new Credentials { Username = customerUsername }
            };
        }

        /// <summary>A preview of the customer, with its form and texts.</summary>
        public GetPreviewResponse GetPreview(GetPreviewRequest request)
        {
            var response = new GetPreviewResponse();
            Preview preview;
            using (IScopedServiceFactory services = ServerService.ServiceFactory.BeginLifetimeScope())
            using (EdocContext db = services.Resolve<IDbFactory>().CreateDbContext())
            {
                preview = (from p in db.Previews
                           join c in db.Customers on p.CustomerId equals c.Id
                           where p.Id == request.PreviewId && c.Username == request.Credentials.Username
                           select p).AsNoTracking().SingleOrDefault();
            }
            if (preview == null)
            {
                response.Message = $"Fant ikke forhåndsvisningen {request.PreviewId}.";
                return response;
            }

            JObject json = JObject.Parse(preview.DocumentJson);
            response.eDocumentPreview = new eDocumentPreview
            {
                eDocumentPreviewID = preview.Id,
                FormJson = json,
                Form = eDoc.JsonDeserialize(json)
            };
            response.Resources = JObject.Parse(string.IsNullOrEmpty(preview.Resources) ? "{}" : preview.Resources).Properties()
                .Select(p => new CultureResource(p.Name, (p.Value as JObject ?? new JObject()).Properties().ToDictionary(v => v.Name, v => (string)v.Value)))
                .ToList();
            response.IsSuccess = true;
            return response;
        }
    }
}
