// Stands in for Microsoft.AspNet.Identity.EntityFramework: users in the table AspNetUsers of an EF6 database.
using System;
using System.Data.Entity;
using System.Linq;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    public class IdentityUser
    {
        public IdentityUser()
        {
            Id = Guid.NewGuid().ToString();
        }

        public string Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string PasswordHash { get; set; }
        public string SecurityStamp { get; set; }
        public bool LockoutEnabled { get; set; }
        public DateTime? LockoutEndDateUtc { get; set; }
        public int AccessFailedCount { get; set; }
    }

    public class IdentityDbContext : DbContext
    {
        public IdentityDbContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }

        public DbSet<IdentityUser> Users { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<IdentityUser>().ToTable("AspNetUsers");
        }
    }

    public class UserStore<TUser> : IUserStore<TUser> where TUser : IdentityUser
    {
        private readonly DbContext _context;

        public UserStore(DbContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        private DbSet<TUser> Users => _context.Set<TUser>();

        public void Create(TUser user)
        {
            Users.Add(user);
            _context.SaveChanges();
        }

        public void Update(TUser user)
        {
            if (_context.Entry(user).State == EntityState.Detached) Users.Attach(user);
            _context.Entry(user).State = EntityState.Modified;
            _context.SaveChanges();
        }

        public void Delete(TUser user)
        {
            Users.Remove(user);
            _context.SaveChanges();
        }

        public TUser FindById(string userId) => Users.Find(userId);

        public TUser FindByName(string userName) => Users.FirstOrDefault(u => u.UserName == userName);

        public TUser FindByEmail(string email) => Users.FirstOrDefault(u => u.Email == email);

        public void Dispose()
        {
        }
    }
}
