namespace eDocument.Model
{
    public interface IDbFactory
    {
        EdocContext CreateDbContext();
    }

    /// <summary>Contexts on the connection string "EdocContext" of the application's configuration.</summary>
    public class DefaultDbFactory : IDbFactory
    {
        public EdocContext CreateDbContext()
        {
            return new EdocContext();
        }
    }
}
