using System.Data.Entity;

namespace eDocument.Model
{
    public class EdocContext : DbContext
    {
        public EdocContext() : base("name=EdocContext")
        {
        }

        public DbSet<AdminUser> AdminUsers { get; set; }
        public DbSet<AdminUserOnCustomer> AdminUserOnCustomer { get; set; }
        public DbSet<AdminUserOnFlowEndpoint> AdminUsersOnFlowEndpoint { get; set; }
        public DbSet<Case> Cases { get; set; }
        public DbSet<CaseMessage> CaseMessages { get; set; }
        public DbSet<Category> Category { get; set; }
        public DbSet<Customer> Customers { get; set; }
        public DbSet<DeleteProfile> DeleteProfiles { get; set; }
        public DbSet<DifiSignJob> DifiSignJobs { get; set; }
        public DbSet<FlowStatus> FlowStatuses { get; set; }
        public DbSet<FormBox> FormBoxes { get; set; }
        public DbSet<Instance> Instances { get; set; }
        public DbSet<InstanceTask> InstanceTasks { get; set; }
        public DbSet<MailReceipt> MailReceipts { get; set; }
        public DbSet<PdfTemplate> PdfTemplates { get; set; }
        public DbSet<Preview> Previews { get; set; }
        public DbSet<ResourceCategory> ResourceCategory { get; set; }
        public DbSet<ResourceCulture> ResourceCulture { get; set; }
        public DbSet<ResourceKey> ResourceKey { get; set; }
        public DbSet<ResourceValue> ResourceValue { get; set; }
        public DbSet<Subscription> Subscriptions { get; set; }
        public DbSet<Template> Templates { get; set; }
        public DbSet<TemplateCatalog> TemplateCatalog { get; set; }
        public DbSet<TemplateNames> TemplateNames { get; set; }
        public DbSet<TemplateOnTemplateCatalog> TemplateOnTemplateCatalog { get; set; }
        public DbSet<TemplateVersion> TemplateVersions { get; set; }
        public DbSet<UserManual> UserManuals { get; set; }
        public DbSet<UserManualGroup> UserManualGroups { get; set; }
        public DbSet<UserManualSection> UserManualSections { get; set; }
        public DbSet<VapourClient> VapourClients { get; set; }
        public DbSet<Viewer> Viewers { get; set; }
        public DbSet<RefreshToken> RefreshTokens { get; set; }
        public DbSet<AbortedProcess> AbortedProcesses { get; set; }
        public DbSet<ExecutedProcessListItem> ExecutedProcesses { get; set; }
        public DbSet<ZipCode> ZipCodes { get; set; }
        public DbSet<TemplateFieldRelation> TemplateFieldRelations { get; set; }
        public DbSet<FlowProcess> FlowProcesses { get; set; }
        public DbSet<FlowEndpoint> FlowEndpoints { get; set; }
        public DbSet<FlowRule> FlowRules { get; set; }
        public DbSet<CaseNote> CaseNotes { get; set; }
        public DbSet<CaseChange> CaseChanges { get; set; }
        public DbSet<CaseColumns> CaseColumns { get; set; }
        public DbSet<PendingProcess> PendingProcesses { get; set; }
        public DbSet<VapourAction> VapourActions { get; set; }
        public DbSet<XslFile> XslFiles { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<AdminUserOnCustomer>().HasKey(a => new { a.AdminUserId, a.CustomerId });
            modelBuilder.Entity<AdminUserOnFlowEndpoint>().HasKey(a => new { a.AdminUserId, a.FlowEndpointId });
            modelBuilder.Entity<TemplateOnTemplateCatalog>().HasKey(t => new { t.TemplateCatalogId, t.TemplateId });
        }
    }
}
