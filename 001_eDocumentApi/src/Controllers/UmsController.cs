/*
 * Exposes account-management endpoints over an ASP.NET Identity user store: registration,
 * deletion, profile update, password reset, login, logout and reset-mail. Every action reads its
 * inputs from HttpContext.Current.Request.Params rather than bound parameters. Each action sets
 * validators, lockout options or a token provider on the controller's UserManager just before the
 * Identity call that needs them. Results are mapped to 200 or error responses carrying short
 * message keys such as "invalid-password-ums". SendMail mails a reset link whose token
 * SetNewPassword later consumes, and Login returns a JWT and a refresh token in response headers.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Web;
using System.Web.Http;
using Common.Logging;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security.DataProtection;
using eDocument.Core.Web;
using eDocument.Core.Web.Filters;
using eDocument.Api.Common;
using eDocument.Model;
using eDocument.Server.Common;

namespace eDocument.Api.Controllers
{
    public class UmsController : ApiController
    {
        /// <summary>
        /// Context, store and manager form one chain built in the constructor, so every Identity
        /// call in an action shares the same database context for that controller instance.
        /// </summary>
        private readonly IdentityDbContext dbContext;
        private readonly UserStore<IdentityUser> userStore;
        private readonly UserManager<IdentityUser> userManager;
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IDbFactory _dbFactory;
		/// <summary>
		/// Static so one logger serves all controller instances; error paths log only the first
		/// IdentityResult error, while the client gets a fixed message key.
		/// </summary>
		private static readonly ILog Log = LogManager.GetLogger(typeof(UmsController).FullName);
		
		/// <summary>
		/// Connection string name or connection string handed to IdentityDbContext; the user store
		/// reads and writes through this database, not through _dbFactory.
		/// </summary>
		private string nameOrConnectionString = "eDocumentUms";

		public UmsController(IConfigurationSettings configurationSettings, IDbFactory dbFactory)
		{
			_configurationSettings = configurationSettings;
			// The store wraps this context and the manager wraps the store, so this order of
			// construction is required.
			dbContext = new IdentityDbContext(nameOrConnectionString);
            userStore = new UserStore<IdentityUser>(dbContext);
            userManager = new UserManager<IdentityUser>(userStore);
            // Used only by Login, to persist the refresh token it issues.
            _dbFactory = dbFactory;
		}

        [AllowAnonymous]
        [AcceptVerbs("POST")]
        [Route("ums/register")]
        public HttpResponseMessage Register()
        {
            var username = HttpContext.Current.Request.Params["Username"];
            var password = HttpContext.Current.Request.Params["Password"];
            var repeatPassword = HttpContext.Current.Request.Params["RepeatPassword"];
            var email = HttpContext.Current.Request.Params["Email"];
            if (password != repeatPassword) return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "repeat-password-error-ums");
            var user = new IdentityUser() { UserName = username, Email = email };
            // Must be set before Create so the new account is stored with lockout enabled; Login
            // checks GetLockoutEnabled before counting failed attempts.
            userManager.UserLockoutEnabledByDefault = true;
            userManager.UserValidator = new UserValidator<IdentityUser>(userManager)
            {
                AllowOnlyAlphanumericUserNames = false,
                RequireUniqueEmail = true
            };

            // Example: "abc12!" fails for lack of an uppercase letter, while "Abc12!" passes: six
            // characters, lower, upper and the non-alphanumeric '!'.
            userManager.PasswordValidator = new PasswordValidator
                                            {
                                                RequiredLength = 6,
                                                RequireNonLetterOrDigit = true,
                                                RequireLowercase = true,
                                                RequireUppercase = true,
                                            };

            // Validating up front lets a weak password return "invalid-password-ums" rather than
            // the generic "registration-error-ums" that a failed Create would give.
            var result = userManager.PasswordValidator.ValidateAsync(password).Result;
            HttpResponseMessage returnValue;
            if (result.Succeeded)
            {
                // Create also runs UserValidator, so a duplicate e-mail fails here because of
                // RequireUniqueEmail.
                var createResult = userManager.Create(user, password);
                if (createResult.Succeeded)
                {
                    var okMsg = new JsonMessageResponse<string>("user-successfully-created-ums");
                    returnValue = Request.CreateResponse(HttpStatusCode.OK, okMsg, System.Net.Http.Formatting.JsonMediaTypeFormatter.DefaultMediaType);
                }
                else
                {
                    returnValue = Request.CreateErrorResponse(HttpStatusCode.BadRequest, "registration-error-ums");
                    Log.ErrorFormat("User registration failed - {0}", createResult.Errors.FirstOrDefault());
                }
            }
            else
            {
                returnValue = Request.CreateErrorResponse(HttpStatusCode.BadRequest, "invalid-password-ums");
                Log.ErrorFormat("Password not valid - {0}", result.Errors.FirstOrDefault());
            }

            return returnValue;
        }

        [TokenAuthenticationFilter(true)]
        [AcceptVerbs("POST")]
        [Route("ums/delete")]
        public HttpResponseMessage Delete()
        {
            var email = HttpContext.Current.Request.Params["Email"];
            var user = userManager.FindByEmail(email);
            // When no account has this e-mail, user?.Id is null and cannot match the caller's id,
            // so both an unknown e-mail and another person's e-mail yield 401.
            if (user?.Id != ApiUser.FromPrincipal(User).Id) return Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "no-existing-user-ums");
            // Reached only when the account belongs to the authenticated caller, per the check
            // above.
            var result = userManager.Delete(user);

            HttpResponseMessage returnValue;

            if (result.Succeeded)
            {
                // The success body is a plain formatted sentence, unlike the message keys the
                // other actions return.
                returnValue = Request.CreateResponse(HttpStatusCode.OK, string.Format("User {0} was deleted", user.Email));
            }
            else
            {
                returnValue = Request.CreateErrorResponse(HttpStatusCode.BadRequest, result.Errors.FirstOrDefault());
                Log.ErrorFormat("User deletion failed - {0}", result.Errors.FirstOrDefault());
            }

            return returnValue;
        }

        [TokenAuthenticationFilter(true)]
        [AcceptVerbs("POST")]
        [Route("ums/update")]
        public HttpResponseMessage Update()
        {
            var username = HttpContext.Current.Request.Params["NewUsername"];
            var email = HttpContext.Current.Request.Params["NewEmail"];
            var oldEmail = HttpContext.Current.Request.Params["Email"];
            var user = userManager.FindByEmail(oldEmail);
            // Same ownership rule as Delete: the old e-mail must resolve to the caller's own
            // account.
            if (user?.Id != ApiUser.FromPrincipal(User).Id) return Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "no-existing-user-ums");
            // Both fields are overwritten unconditionally, so a missing NewUsername or NewEmail
            // reaches the validator as null and Update fails.
            user.UserName = username; user.Email = email;
            // RequireUniqueEmail makes Update fail when another account already uses the new
            // e-mail.
            userManager.UserValidator = new UserValidator<IdentityUser>(userManager)
            {
                AllowOnlyAlphanumericUserNames = false,
                RequireUniqueEmail = true
            };
            var result = userManager.Update(user);

            HttpResponseMessage returnValue;

            if (result.Succeeded)
            {
                returnValue = Request.CreateResponse(HttpStatusCode.OK, "user-updated-ums");
            }
            else
            {
                returnValue = Request.CreateErrorResponse(HttpStatusCode.BadRequest, "user-update-failed-ums");
                Log.ErrorFormat("User update failed - {0}", result.Errors.FirstOrDefault());
            }

            return returnValue;
        }

        [AllowAnonymous]
        [AcceptVerbs("POST")]
        [Route("ums/setnewpassword")]        
        public HttpResponseMessage SetNewPassword(string token = null, string email = null)
        {
            var newPassword = HttpContext.Current.Request.Params["NewPassword"];
            var oldPassword = HttpContext.Current.Request.Params["OldPassword"];
            var useremail = HttpContext.Current.Request.Params["Email"];
            // The application name and purpose string match those in SendMail; DPAPI-protected
            // tokens can only be unprotected by a protector built with the same names, so the
            // reset link's token is valid here.
            var dataProtectionProvider = new DpapiDataProtectionProvider("UmsLogin");
            this.userManager.UserTokenProvider = new DataProtectorTokenProvider<IdentityUser>(dataProtectionProvider.Create("UmsToken"));

            if (!string.IsNullOrEmpty(oldPassword))
            {
                if (newPassword != oldPassword) return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "repeat-password-error-ums");
            }
            Log.Info("User email1 is " + email);
            Log.Info("User useremail is " + useremail);
            // A client may send the literal text "null"; it is treated as absent, so the form's
            // Email value is used instead.
            if (email == "null") email = string.Empty;
            if (string.IsNullOrEmpty(email)) email = useremail;
            Log.Info("User email2 is " + email);
            var user = userManager.FindByEmail(email);
            
            var userid = user.Id;
            if (string.IsNullOrEmpty(token))
            {
                token = userManager.GeneratePasswordResetToken(userid);
            }
            else
            {
                // Base64 tokens contain '+', which query-string decoding turns into spaces; after
                // UrlDecode the spaces are mapped back to '+' so the token matches what
                // GeneratePasswordResetToken produced.
                token = System.Web.HttpUtility.UrlDecode(token).Replace(" ", "+");
            }

	        this.userManager.UserValidator = new UserValidator<IdentityUser>(userManager)
	        {
		        AllowOnlyAlphanumericUserNames = false,
		        RequireUniqueEmail = true
	        };

	        userManager.PasswordValidator = new PasswordValidator
	        {
		        RequiredLength = 6,
		        RequireNonLetterOrDigit = true,
		        RequireLowercase = true,
		        RequireUppercase = true,
	        };

	        // Same rules as Register, checked before the reset so a weak password gets
	        // "invalid-password-ums" without consuming the token.
	        var result = userManager.PasswordValidator.ValidateAsync(newPassword).Result;

            HttpResponseMessage returnValue;

            if (result.Succeeded)
            {
                // ResetPassword checks the token against this user id and then stores the new
                // password hash; an expired or mismatched token lands in the failure branch.
                var vResult = userManager.ResetPassword(userid, token, newPassword);
                if (vResult.Succeeded)
                {
                    returnValue = Request.CreateResponse(HttpStatusCode.OK, "password-updated-ums");
                }
                else
                {
                    returnValue = Request.CreateErrorResponse(HttpStatusCode.BadRequest, "password-update-failed-ums");
                    Log.ErrorFormat("Password update failed - {0}", vResult.Errors.FirstOrDefault());
                }
            }
            else
            {
                returnValue = Request.CreateErrorResponse(HttpStatusCode.BadRequest, "invalid-password-ums");
                Log.ErrorFormat("Password not valid - {0}", result.Errors.FirstOrDefault());
            }

            return returnValue;
        }

        [AllowAnonymous]
        [AcceptVerbs("POST")]
        [Route("ums/umslogin")]
        public HttpResponseMessage Login()
        {
            HttpResponseMessage returnValue;
            var username = HttpContext.Current.Request.Params["Username"];
            var password = HttpContext.Current.Request.Params["Password"];
            var cookieTimeoutMinutes = HttpContext.Current.Request.Params["cookieTimeoutMinutes"] != null ? int.Parse(HttpContext.Current.Request.Params["cookieTimeoutMinutes"]) : _configurationSettings.JwtTokenLifetimeMinutes;
            var lockoutTimeMinutes = HttpContext.Current.Request.Params["lockoutTime"] != null ? int.Parse(HttpContext.Current.Request.Params["lockoutTime"]) : 5;
            var failedAttemptsBeforeLockout = HttpContext.Current.Request.Params["maxFailedAttempts"] != null ? int.Parse(HttpContext.Current.Request.Params["maxFailedAttempts"]) : 5;
            var returnUrl = HttpContext.Current.Request.Params["returnUrl"];

            userManager.UserLockoutEnabledByDefault = true;
            userManager.DefaultAccountLockoutTimeSpan = TimeSpan.FromMinutes(lockoutTimeMinutes);
            userManager.MaxFailedAccessAttemptsBeforeLockout = failedAttemptsBeforeLockout;
            // The Username parameter is looked up as an e-mail address, so login is by e-mail, not
            // by UserName.
            var user = userManager.FindByEmail(username);
            if (user == null) return Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "wrong-user-or-password-ums");
            // The lockout check comes before the password check, so a locked account is refused
            // even with the correct password.
            if (userManager.SupportsUserLockout && userManager.IsLockedOut(user.Id))
            {
                return Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "too-many-failed-attempts-ums");
            }
            if (userManager.CheckPassword(user, password))
            {
                // A successful login clears earlier failures, so only consecutive failures count
                // toward lockout.
                if (userManager.SupportsUserLockout && userManager.GetAccessFailedCount(user.Id) > 0)
                {
                    userManager.ResetAccessFailedCount(user.Id);
                }
                try
                {
                    // The token lifetime comes from the ServerConfigurationSettings singleton, not
                    // from the injected settings.
                    var timeout = ServerConfigurationSettings.Instance.JwtTokenLifetimeMinutes;
                    var expiryDate = DateTime.Now.AddMinutes(timeout);
                    // SecurityLevel is fixed at 1 for every account logged in here, and the
                    // display name is the Identity UserName.
                    var apiUser = new ApiUser(user.Id) { Id = user.Id, EMail = user.Email, SecurityLevel = 1, IdleTimeoutMinutes = timeout, DisplayName = user.UserName };
                    var tokenString = apiUser.ToToken(expiryDate, _configurationSettings.JwtTokenKey);
                    returnValue = Request.CreateResponse(HttpStatusCode.OK, "OK", System.Net.Http.Formatting.JsonMediaTypeFormatter.DefaultMediaType);
                    // new Uri throws for a missing or relative returnUrl; the catch below then
                    // turns the already-verified login into a 401.
                    returnValue.Headers.Location = new Uri(returnUrl);
                    // Refresh token generation and storage are delegated to LogInController, so
                    // UMS logins share its refresh flow.
                    var (refreshTokenString, refreshTokenExpiryDate) = LogInController.GenerateRefreshToken();
                    LogInController.SaveRefreshTokenForUser(_dbFactory, apiUser.Id, refreshTokenString, refreshTokenExpiryDate, apiUser);
                    // Both tokens travel in custom headers; no cookie is set on this path.
                    returnValue.Headers.Add("x-edoc-refresh", refreshTokenString);
                    returnValue.Headers.Add("x-edoc-auth", tokenString);
                    return returnValue;
                }
                catch (Exception e)
                {
                    Log.Error($"Feilmelding: {e.Message} InnerException: {e.InnerException}");
                    return Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "wrong-user-or-password-ums");
                }
            }

            // AccessFailed increments the failure count and locks the account once it reaches
            // MaxFailedAccessAttemptsBeforeLockout. For example, with the default of 5, the fifth
            // wrong password locks it for lockoutTimeMinutes.
            if (userManager.SupportsUserLockout && userManager.GetLockoutEnabled(user.Id))
            {
                userManager.AccessFailed(user.Id);
            }

            returnValue = Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "wrong-user-or-password-ums");
            // The header tells the client that no valid session exists after a failed login.
            returnValue.Headers.Add("x-edoc-authexpired", "true");
            return returnValue;
        }

        [AllowAnonymous]
        [AcceptVerbs("POST", "GET")]
        [Route("ums/umslogout")]
        public HttpResponseMessage Logout()
        {
            // The secure flag must match the one the cookie was set with, or the removal cookie
            // may not replace it.
            var isSecure = Request.RequestUri.Scheme == Uri.UriSchemeHttps;
            JwtCookie.Remove(_configurationSettings.JwtCookieName, _configurationSettings.JwtCookieDomain, isSecure);
            // Headers go onto HttpContext.Current.Response, not onto the HttpResponseMessage
            // returned below; the hosting pipeline merges them into the final response.
            AddSessionInfoHeaders();
            return Request.CreateResponse(HttpStatusCode.OK);
        }

        private static void AddSessionInfoHeaders()
        {
            var context = HttpContext.Current;
            var response = context.Response;

            // Reports the session as unauthenticated and drops any remaining-lifetime header set
            // earlier in the request.
            response.Headers.Add("X-edoc-api-auth", "false");
            response.Headers.Remove("X-edoc-api-auth-exp-min");
        }
        [AllowAnonymous]
        [AcceptVerbs("POST", "GET")]
        [Route("ums/umssendmail")]
        public HttpResponseMessage SendMail()
        {
            var username = HttpContext.Current.Request.Params["Username"];
            var urlToRestore = HttpContext.Current.Request.Params["urlToRestore"];
            // The reset page is on this host or on an origin that may call the API (as for CORS).
            if (!Uri.TryCreate(urlToRestore, UriKind.Absolute, out var restoreUri)
                || (restoreUri.Scheme != Uri.UriSchemeHttp && restoreUri.Scheme != Uri.UriSchemeHttps)
                || !(_configurationSettings.IsDebug
                    || _configurationSettings.CorsOrigins.Split(',').Contains(restoreUri.GetLeftPart(UriPartial.Authority))
                    || string.Equals(restoreUri.Host, Request.RequestUri.Host, StringComparison.OrdinalIgnoreCase)))
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "invalid-url-ums");
            
            // Purpose names must stay identical to those in SetNewPassword, or the mailed token
            // cannot be validated there.
            var dataProtectionProvider = new DpapiDataProtectionProvider("UmsLogin");
            this.userManager.UserTokenProvider = new DataProtectorTokenProvider<IdentityUser>(dataProtectionProvider.Create("UmsToken"));
            string userId;
            try
            {
                // FindByEmail returns null for an unknown address, so .Id throws and the catch
                // maps it to 401.
                userId = userManager.FindByEmail(username).Id;
            }
            catch
            {
                return Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "no-existing-user-ums");
            }
            if (userId == null) return Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "no-existing-user-ums");
            // The token is bound to this user id and to the data-protection purposes above.
            var token = userManager.GeneratePasswordResetToken(userId);

            var host = _configurationSettings.SmtpHost;
            // The check comes after token generation, so a missing SMTP host still generates a
            // token but sends no mail.
            if (string.IsNullOrWhiteSpace(host))
            {
                Log.Error("Missing setting: Server.Common.Constants.CONFIG_SMTPHOST");
                return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, "Missing SMTP config");
            }
            var mail = new MailMessage
            {
                From = new MailAddress("noreply@forms-portal.example", "forms-portal.example"),
                IsBodyHtml = true
            };
            // Username is used as the recipient, so it must be an e-mail address; MailAddress
            // throws on an invalid format.
            mail.To.Add(new MailAddress(username));
            mail.Subject = "Password reset - forms-portal.example";
            // URL-encoding keeps '+' and '/' in the token intact inside the query string;
            // SetNewPassword decodes it and restores any '+' that arrives as a space.
            var tokenCode = HttpUtility.UrlEncode(token);

            // The link targets the validated urlToRestore page with token and email as query
            // parameters, which the reset page passes on to ums/setnewpassword.
            mail.Body = $"<a href='{HttpUtility.HtmlAttributeEncode(urlToRestore)}?token={tokenCode}&email={username}'>Klikk linken for å nullstille passord.</a>";

            // Send is synchronous and throws on SMTP failure, so "email-sent-ums" is returned only
            // after the server accepted the message.
            new SmtpClient(host).Send(mail);
            return Request.CreateResponse(HttpStatusCode.OK, "email-sent-ums");
        }
    }
}
