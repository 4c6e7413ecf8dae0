using System;

namespace eDocument.Model
{
    public class Template
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public string FormId { get; set; }
        public string Name { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid CurrentVersionId { get; set; }
        public Guid? CurrentlyEditedByAdminUserId { get; set; }
        public bool IsLockedBySuperAdmin { get; set; }
        public bool IsMaintainedInWebDesigner { get; set; }
    }

    public class TemplateNames
    {
        public Guid Id { get; set; }
        public Guid TemplateId { get; set; }
        public string CultureCode { get; set; }
        public string Name { get; set; }
    }

    public class TemplateVersion
    {
        public Guid Id { get; set; }
        public Guid TemplateId { get; set; }
        public Guid? ParentVersionId { get; set; }
        public double Version { get; set; }
        public bool IsDraft { get; set; }
        public string Comment { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid? CreatedByAdminUserId { get; set; }
        public Guid? LastSavedByAdminUserId { get; set; }
        public Guid? ActivatedByAdminUserId { get; set; }
    }

    public class TemplateCatalog
    {
        public Guid Id { get; set; }
        public bool IsSharedWithSeveral { get; set; }
    }

    public class TemplateOnTemplateCatalog
    {
        public Guid TemplateCatalogId { get; set; }
        public Guid TemplateId { get; set; }
    }

    /// <summary>A form the designer shows before it is saved: its JSON, and its texts as { culture: { key: text } }.</summary>
    public class Preview
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public string DocumentJson { get; set; }
        public string Resources { get; set; }
        public DateTime CreatedOn { get; set; }
    }

    public class UserManual
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
    }

    public class UserManualGroup
    {
        public Guid Id { get; set; }
        public Guid UserManualId { get; set; }
        public string Title { get; set; }
        public int Sequence { get; set; }
    }

    public class UserManualSection
    {
        public Guid Id { get; set; }
        public Guid GroupId { get; set; }
        public int Sequence { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
    }

    /// <summary>
    /// How the fields of a template work together: an autocomplete field ("autocompleteSearch") and the fields its
    /// chosen option fills ("autocompleteFact", RelatedFieldName).
    /// </summary>
    public class TemplateFieldRelation
    {
        public Guid Id { get; set; }
        public Guid TemplateId { get; set; }
        public string FieldName { get; set; }
        public string RelatedFieldName { get; set; }
        public string RelationType { get; set; }
    }
}
