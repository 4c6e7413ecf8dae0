// Stands in for ASP.NET Identity 2 (Microsoft.AspNet.Identity): the user manager with the members the site calls,
// its validators and result. Passwords are hashed in the Identity V2 format by the served
// Microsoft.Extensions.Identity.Core password hasher.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.Extensions.Options;
using CorePasswordHasher = Microsoft.AspNetCore.Identity.PasswordHasher<Microsoft.AspNet.Identity.EntityFramework.IdentityUser>;
using CorePasswordHasherOptions = Microsoft.AspNetCore.Identity.PasswordHasherOptions;
using CoreVerificationResult = Microsoft.AspNetCore.Identity.PasswordVerificationResult;

namespace Microsoft.AspNet.Identity
{
    public class IdentityResult
    {
        public IdentityResult(params string[] errors)
        {
            Errors = errors ?? new string[0];
        }

        public static IdentityResult Success { get; } = new IdentityResult();

        public bool Succeeded => !Errors.Any();
        public IEnumerable<string> Errors { get; }
    }

    public interface IIdentityValidator<in T>
    {
        Task<IdentityResult> ValidateAsync(T item);
    }

    public interface IUserStore<TUser> : IDisposable where TUser : IdentityUser
    {
        void Create(TUser user);
        void Update(TUser user);
        void Delete(TUser user);
        TUser FindById(string userId);
        TUser FindByName(string userName);
        TUser FindByEmail(string email);
    }

    public interface IUserTokenProvider<TUser, in TKey> where TUser : IdentityUser
    {
        string Generate(string purpose, UserManager<TUser> manager, TUser user);
        bool Validate(string purpose, string token, UserManager<TUser> manager, TUser user);
    }

    public class PasswordValidator : IIdentityValidator<string>
    {
        public int RequiredLength { get; set; }
        public bool RequireNonLetterOrDigit { get; set; }
        public bool RequireDigit { get; set; }
        public bool RequireLowercase { get; set; }
        public bool RequireUppercase { get; set; }

        public Task<IdentityResult> ValidateAsync(string item)
        {
            var errors = new List<string>();
            item = item ?? string.Empty;
            if (item.Length < RequiredLength) errors.Add($"Passwords must be at least {RequiredLength} characters.");
            if (RequireNonLetterOrDigit && item.All(char.IsLetterOrDigit)) errors.Add("Passwords must have at least one non letter or digit character.");
            if (RequireDigit && !item.Any(char.IsDigit)) errors.Add("Passwords must have at least one digit ('0'-'9').");
            if (RequireLowercase && !item.Any(char.IsLower)) errors.Add("Passwords must have at least one lowercase ('a'-'z').");
            if (RequireUppercase && !item.Any(char.IsUpper)) errors.Add("Passwords must have at least one uppercase ('A'-'Z').");
            return Task.FromResult(new IdentityResult(errors.ToArray()));
        }
    }

    public class UserValidator<TUser> : IIdentityValidator<TUser> where TUser : IdentityUser
    {
        private readonly UserManager<TUser> _manager;

        public UserValidator(UserManager<TUser> manager)
        {
            _manager = manager ?? throw new ArgumentNullException(nameof(manager));
            AllowOnlyAlphanumericUserNames = true;
        }

        public bool AllowOnlyAlphanumericUserNames { get; set; }
        public bool RequireUniqueEmail { get; set; }

        public Task<IdentityResult> ValidateAsync(TUser item)
        {
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(item.UserName)) errors.Add("Name cannot be null or empty.");
            else if (AllowOnlyAlphanumericUserNames && !item.UserName.All(char.IsLetterOrDigit)) errors.Add($"User name {item.UserName} is invalid, can only contain letters or digits.");
            else if (_manager.Store.FindByName(item.UserName) is TUser sameName && sameName.Id != item.Id) errors.Add($"Name {item.UserName} is already taken.");

            if (RequireUniqueEmail)
            {
                if (string.IsNullOrWhiteSpace(item.Email)) errors.Add("Email cannot be null or empty.");
                else if (_manager.Store.FindByEmail(item.Email) is TUser sameEmail && sameEmail.Id != item.Id) errors.Add($"Email '{item.Email}' is already taken.");
            }
            return Task.FromResult(new IdentityResult(errors.ToArray()));
        }
    }

    public class UserManager<TUser> : IDisposable where TUser : IdentityUser
    {
        private readonly CorePasswordHasher _hasher = new CorePasswordHasher(Options.Create(new CorePasswordHasherOptions
        {
            CompatibilityMode = Microsoft.AspNetCore.Identity.PasswordHasherCompatibilityMode.IdentityV2
        }));

        public UserManager(IUserStore<TUser> store)
        {
            Store = store ?? throw new ArgumentNullException(nameof(store));
            UserValidator = new UserValidator<TUser>(this);
        }

        public IUserStore<TUser> Store { get; }
        public IIdentityValidator<TUser> UserValidator { get; set; }
        public IIdentityValidator<string> PasswordValidator { get; set; }
        public IUserTokenProvider<TUser, string> UserTokenProvider { get; set; }
        public bool UserLockoutEnabledByDefault { get; set; }
        public int MaxFailedAccessAttemptsBeforeLockout { get; set; }
        public TimeSpan DefaultAccountLockoutTimeSpan { get; set; } = TimeSpan.Zero;
        public bool SupportsUserLockout => true;

        public IdentityResult Create(TUser user, string password)
        {
            IdentityResult result = Validate(user, password);
            if (!result.Succeeded) return result;
            user.PasswordHash = _hasher.HashPassword(user, password);
            user.SecurityStamp = Guid.NewGuid().ToString();
            user.LockoutEnabled = UserLockoutEnabledByDefault;
            Store.Create(user);
            return IdentityResult.Success;
        }

        public IdentityResult Update(TUser user)
        {
            IdentityResult result = UserValidator.ValidateAsync(user).Result;
            if (result.Succeeded) Store.Update(user);
            return result;
        }

        public IdentityResult Delete(TUser user)
        {
            Store.Delete(user ?? throw new ArgumentNullException(nameof(user)));
            return IdentityResult.Success;
        }

        public TUser FindByEmail(string email) => Store.FindByEmail(email);

        public bool CheckPassword(TUser user, string password)
        {
            return user?.PasswordHash != null && password != null
                   && _hasher.VerifyHashedPassword(user, user.PasswordHash, password) != CoreVerificationResult.Failed;
        }

        public string GeneratePasswordResetToken(string userId)
        {
            if (UserTokenProvider == null) throw new NotSupportedException("No IUserTokenProvider is registered.");
            return UserTokenProvider.Generate("ResetPassword", this, FindUser(userId));
        }

        public IdentityResult ResetPassword(string userId, string token, string newPassword)
        {
            TUser user = FindUser(userId);
            if (UserTokenProvider == null || !UserTokenProvider.Validate("ResetPassword", token, this, user))
                return new IdentityResult("Invalid token.");
            IdentityResult result = Validate(null, newPassword);
            if (!result.Succeeded) return result;
            user.PasswordHash = _hasher.HashPassword(user, newPassword);
            user.SecurityStamp = Guid.NewGuid().ToString();
            Store.Update(user);
            return IdentityResult.Success;
        }

        public bool GetLockoutEnabled(string userId) => FindUser(userId).LockoutEnabled;

        public bool IsLockedOut(string userId)
        {
            TUser user = FindUser(userId);
            return user.LockoutEnabled && user.LockoutEndDateUtc > DateTime.UtcNow;
        }

        public int GetAccessFailedCount(string userId) => FindUser(userId).AccessFailedCount;

        public IdentityResult ResetAccessFailedCount(string userId)
        {
            TUser user = FindUser(userId);
            user.AccessFailedCount = 0;
            Store.Update(user);
            return IdentityResult.Success;
        }

        /// <summary>Counts a failed login; at the maximum the user is locked out for the lockout time.</summary>
        public IdentityResult AccessFailed(string userId)
        {
            TUser user = FindUser(userId);
            user.AccessFailedCount++;
            if (MaxFailedAccessAttemptsBeforeLockout > 0 && user.AccessFailedCount >= MaxFailedAccessAttemptsBeforeLockout)
            {
                user.LockoutEndDateUtc = DateTime.UtcNow.Add(DefaultAccountLockoutTimeSpan);
                user.AccessFailedCount = 0;
            }
            Store.Update(user);
            return IdentityResult.Success;
        }

        public void Dispose() => Store.Dispose();

        private IdentityResult Validate(TUser user, string password)
        {
            var errors = new List<string>();
            if (user != null) errors.AddRange(UserValidator.ValidateAsync(user).Result.Errors);
            if (PasswordValidator != null) errors.AddRange(PasswordValidator.ValidateAsync(password).Result.Errors);
            return new IdentityResult(errors.ToArray());
        }

        private TUser FindUser(string userId)
        {
            return Store.FindById(userId) ?? throw new InvalidOperationException($"UserId not found: {userId}.");
        }
    }
}
