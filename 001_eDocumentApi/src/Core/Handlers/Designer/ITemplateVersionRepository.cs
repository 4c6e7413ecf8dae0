using System;
using System.Linq;
using System.Net;
using eDocument.Api.Common;
using eDocument.Controls;
using eDocument.DOM;
using eDocument.Model;

namespace eDocument.Api.Core.Handlers.Designer
{
    using Template = eDocument.Model.Template;

    /// <summary>The designer's template versions in the database.</summary>
    public interface ITemplateVersionRepository
    {
        /// <summary>Stores how the template's fields work together (see <see cref="TemplateFieldRelation"/>), as its form sets out.</summary>
        void SetupFieldRelationSupport(Template template, eDoc document);

        /// <summary>
        /// Makes the version the template's current one. A draft becomes the next version number with the comment.
        /// </summary>
        Result SetAsCurrentVersion(Guid templateVersionId, string comment, Guid? adminUserId);

        /// <summary>Makes the customer's subscription of the version's template active, and the version current unless it is a draft.</summary>
        Result ActivateSubscription(Guid templateVersionId, Guid customerId);
    }

    public class TemplateVersionRepository : ITemplateVersionRepository, IApiService
    {
        public const string AutocompleteSearch = "autocompleteSearch";
        public const string AutocompleteFact = "autocompleteFact";

        private readonly IDbFactory _dbFactory;
        private readonly IClock _clock;

        public TemplateVersionRepository(IDbFactory dbFactory, IClock clock)
        {
            _dbFactory = dbFactory;
            _clock = clock;
        }

        /// <summary>
        /// An autocomplete field is searched in; the properties of its options other than value and caption that
        /// name fields of the form are the facts the chosen option fills in them.
        /// </summary>
        public void SetupFieldRelationSupport(Template template, eDoc document)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                db.TemplateFieldRelations.RemoveRange(db.TemplateFieldRelations.Where(r => r.TemplateId == template.Id).ToList());
                foreach (Autocomplete autocomplete in document.AllControls.OfType<Autocomplete>())
                {
                    db.TemplateFieldRelations.Add(Relation(template, autocomplete.Name, null, AutocompleteSearch));
                    var facts = autocomplete.Options.SelectMany(o => o.Properties()).Select(p => p.Name)
                        .Where(name => name != "value" && name != "caption" && document.FindControl(name) is Field).Distinct();
                    foreach (string fact in facts)
                        db.TemplateFieldRelations.Add(Relation(template, autocomplete.Name, fact, AutocompleteFact));
                }
                db.SaveChanges();
            }
        }

        public Result SetAsCurrentVersion(Guid templateVersionId, string comment, Guid? adminUserId)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                TemplateVersion version = db.TemplateVersions.SingleOrDefault(v => v.Id == templateVersionId);
                if (version == null) return new Result(HttpStatusCode.BadRequest, $"Det finnes ingen versjon med id {templateVersionId}.");
                Template template = db.Templates.SingleOrDefault(t => t.Id == version.TemplateId);
                if (template == null) return new Result(HttpStatusCode.BadRequest, $"Kan ikke hente template for versjon {templateVersionId}.");

                if (version.IsDraft)
                {
                    double last = db.TemplateVersions.Where(v => v.TemplateId == template.Id && !v.IsDraft).Select(v => v.Version).DefaultIfEmpty(0).Max();
                    version.IsDraft = false;
                    version.Version = Math.Floor(last) + 1;
                    version.Comment = comment ?? string.Empty;
                    version.CreatedOn = _clock.Now;
                    template.CurrentlyEditedByAdminUserId = null;
                }
                version.ActivatedByAdminUserId = adminUserId;
                template.CurrentVersionId = version.Id;
                db.SaveChanges();
                return new Result(HttpStatusCode.OK, null);
            }
        }

        public Result ActivateSubscription(Guid templateVersionId, Guid customerId)
        {
            using (EdocContext db = _dbFactory.CreateDbContext())
            {
                TemplateVersion version = db.TemplateVersions.SingleOrDefault(v => v.Id == templateVersionId);
                Template template = version == null ? null : db.Templates.SingleOrDefault(t => t.Id == version.TemplateId && t.CustomerId == customerId);
                if (template == null) return new Result(HttpStatusCode.BadRequest, $"Kan ikke hente template for versjon {templateVersionId}.");
                Subscription subscription = db.Subscriptions.SingleOrDefault(s => s.TemplateId == template.Id && s.SubscribedByCustomerId == customerId);
                if (subscription == null) return new Result(HttpStatusCode.BadRequest, "Kan ikke hente subscription.");

                if (!version.IsDraft) template.CurrentVersionId = version.Id;
                subscription.PublisherIsActive = true;
                subscription.SubscriberIsActive = true;
                db.SaveChanges();
                return new Result(HttpStatusCode.OK, null);
            }
        }

        private static TemplateFieldRelation Relation(Template template, string field, string related, string type)
        {
            return new TemplateFieldRelation { Id = Guid.NewGuid(), TemplateId = template.Id, FieldName = field, RelatedFieldName = related, RelationType = type };
        }
    }
}
