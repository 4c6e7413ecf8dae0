using System;
using System.Linq;
using eDocument.Api.Common;
using eDocument.Model;
using eDocument.Server.Common;
using eDocument.Server.Model.Requests.DesignerService;
using eDocument.Server.Model.Responses;
using eDocument.Server.Services;

namespace eDocument.Server
{
    public partial class CoreService
    {
        /// <summary>
        /// Keeps the designer's form and texts as a preview of the customer (read back by <see cref="GetPreview"/>) and
        /// gives the address of the chosen viewer that shows it.
        /// </summary>
        public PreviewResponse CreatePreview(PreviewRequest request)
        {
            var response = new PreviewResponse();
            using (IScopedServiceFactory services = ServerService.ServiceFactory.BeginLifetimeScope())
            using (EdocContext db = services.Resolve<IDbFactory>().CreateDbContext())
            {
                Customer customer = db.Customers.SingleOrDefault(c => c.Username == request.CustomerId);
                Viewer viewer = customer == null ? null : db.Viewers.SingleOrDefault(v => v.Id == request.ViewerId && v.CustomerId == customer.Id);
                if (viewer == null)
                {
                    response.Message = $"Fant ikke visningen {request.ViewerId}.";
                    return response;
                }
                if (string.IsNullOrWhiteSpace(viewer.Url))
                {
                    response.Message = $"Visningen {viewer.Name} mangler adresse.";
                    return response;
                }

                var preview = new Preview
                {
                    Id = Guid.NewGuid(),
                    CustomerId = customer.Id,
                    DocumentJson = request.DocumentJson,
                    Resources = request.Resources,
                    CreatedOn = services.Resolve<IClock>().Now
                };
                db.Previews.Add(preview);
                db.SaveChanges();

                response.PreviewId = preview.Id;
                response.PreviewUrl = $"{viewer.Url}{(viewer.Url.Contains("?") ? "&" : "?")}formId={preview.Id}&isPreview=true";
                response.IsSuccess = true;
                return response;
            }
        }
    }
}
