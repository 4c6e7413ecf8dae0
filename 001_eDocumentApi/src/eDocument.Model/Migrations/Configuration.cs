using System;
using System.Data.Entity.Migrations;

namespace eDocument.Model.Migrations
{
    /// <summary>
    /// Brings the database to the model at start. The culture "nb" is required by the start's seeding of category
    /// names, so it is added here.
    /// </summary>
    public sealed class Configuration : DbMigrationsConfiguration<EdocContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = true;
            AutomaticMigrationDataLossAllowed = false;
            ContextKey = "eDocument.Model.Migrations.Configuration";
        }

        protected override void Seed(EdocContext context)
        {
            context.ResourceCulture.AddOrUpdate(c => c.Value, new ResourceCulture { Id = new Guid("0b6c1f3e-2d4a-4e8b-9c70-6a5f8e1d2b34"), Value = "nb" });
        }
    }
}
