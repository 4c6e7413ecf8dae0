/*
 * Declares plain data classes made only of auto-properties, with no behaviour or validation.
 * Because the property names are lowercase, any name-based serializer gives keys identical to
 * them.
 */
using System;
using System.Web.Http;
using Autofac;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers;
using eDocument.Api.Core.Handlers.Administration;
using Newtonsoft.Json.Linq;
using eDocument.Api.Attributes;
using eDocument.Api.Filters;
using eDocument.Api.Core.Handlers.Instance;
using eDocument.Core.Web;

namespace eDocument.Api.Controllers
{
    public class Noark
    {
        public string id { get; set; }
        public string value { get; set; }
        /// <summary>
        /// Marks whether this id/value entry is the standard choice.
        /// </summary>
        public bool standard { get; set; }
    }

    public class TemplateItem
    {
        public string formid { get; set; }
        /// <summary>
        /// Guid properties left unset stay Guid.Empty, not null.
        /// </summary>
        public Guid eDocumentTemplateID { get; set; }
        public Guid templateVersionID { get; set; }
        /// <summary>
        /// Kept separate from templateVersionID, so one item can name both a specific version and
        /// the current one.
        /// </summary>
        public Guid currentVersionId { get; set; }
    }

    public class TemplateDataItem
    {
        public string formid { get; set; }
        public string title { get; set; }
    }

    public class VersionItem
    {
        public Guid eDocumentTemplateVersionID { get; set; }
        public int version { get; set; }
        /// <summary>
        /// Held as text rather than a date, so its format is whatever the code filling it produces.
        /// </summary>
        public string lastChanged { get; set; }
        public string comment { get; set; }
        public string lastSavedByAdminUserId { get; set; }
        public string activatedByAdminUserId { get; set; }
    }

    public class CreateTemplateItem
    {
        public Guid eDocumentTemplateID { get; set; }
        public Guid eDocumentTemplateVersionID { get; set; }
    }

    public class ViewerItem
    {
        public string name { get; set; }
        public string eDocumentViewerID { get; set; }
    }

    public class PreviewerItem
    {
        public string url { get; set; }
    }

    public class CategoryItem
    {
        public string name { get; set; }
        public string eDocumentTemplateCategoryID { get; set; }
    }

    public class AdminUserItem
    {
        public string id { get; set; }
        public string displayName { get; set; }
        public string email { get; set; }
    }

    public class AvailableCulturesItem
    {
        public string cultureCode { get; set; }
        public string cultureName { get; set; }
        /// <summary>
        /// Flags which of the listed cultures is the standard one.
        /// </summary>
        public bool standardCulture { get; set; }
    }

    public class ExceptionItem
    {
        public string message { get; set; }
    }

    public class AccessRight
    {
        public string module { get; set; }
        /// <summary>
        /// Pairs a module name with whether access to it is granted.
        /// </summary>
        public bool access { get; set; }
    }
}
