using System;
using System.Configuration;
using System.Data;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using Trace.Common.Users.DataAccess;
using Trace.Common.Users.Models;
using Trace.Common.Email;
using System.Linq;
using System.Collections.Generic;

namespace Trace.Common.Users
{
    /// <summary>
    /// Static helpers sanitize the connection string they are given. Instance methods use
    /// CurrentServer's AldavoDb or VCTWebDb.
    /// </summary>
    [Serializable]
    public class User
    {
        #region Constructor & Properties
    
        public User(Server server)
        {
            CurrentServer = server;
        }

        protected Server CurrentServer { get; }

        public string UserID { get; set; }
    
        #endregion Constructor & Properties
        
        #region Static Methods

        /// <summary>
        /// Update the LastUsedDate for the user.
        /// THis is called during authentication when the user successfully logs in.
        /// </summary>
        public static void UpdateLastUsedDate(string userId, string aldavoDb)
        {
            var data = new UserDataAccess(aldavoDb.SanitizeConnectionString());
            data.UpdateLastUsedDate(userId);
        }

        /// <summary>
        /// Records the details of a login attempt to a database log.
        /// </summary>
        public static void AuditLoginAttempt(LoginAuditAttempt attempt, string connectionString)
        {
            var data = new UserDataAccess(connectionString.SanitizeConnectionString());
            data.AuditLoginAttempt(attempt);
        }

        /// <summary>
        /// Counts failed attempts from this IP address; UserDataAccess applies the 15-minute
        /// window.
        /// </summary>
        public static int GetFailedLoginCountFromLast15Min(string ipAddress, string connectionString)
        {
            var data = new UserDataAccess(connectionString.SanitizeConnectionString());
            return data.GetFailedLoginCountFromLast15Min(ipAddress);
        }

        /// <summary>
        /// Gets the new UserId when needed. This is when an email address is passed.
        /// </summary>
        public static string UserIdFromEmail(string connectionString, string userId)
        {
            var data = new UserDataAccess(connectionString.SanitizeConnectionString());
            return data.GetUserRhaFromEmail(userId);
        }

        public static string UserIdFromUserIdentifier(string connectionString, string userIdentifier)
        {
            var data = new UserDataAccess(connectionString.SanitizeConnectionString());
            return data.GetUserRhaFromIdentifier(userIdentifier);
        }

        /// <summary>
        /// Gets a list of users with or without the restriction of them having an active status.
        /// </summary>
        /// <param name="onlyActive">When true, excludes users with terminated/inactive status.</param>
        public IEnumerable<UserItem> GetUsers(bool onlyActive)
        {
            var data = new UserDataAccess(CurrentServer.AldavoDb);
            return data.GetUsers(onlyActive);
        }

        /// <summary>
        /// Verify that the user exists in the database, and return true if the passed in password
        /// matches the one in the database.  This is for the limited web version of Maintenance.
        /// </summary>
        public static bool ValidateTraceUserForPasswordChange(string connectionString, string userId, string password)
        {
            var data = new UserDataAccess(connectionString.SanitizeConnectionString());
            return data.LoginCredentialsCorrect(userId, password);
        }
        #endregion Static Methods

        #region Public Methods
    
        public DataTable GetAllHospitalUsers()
        {
            var data = new UserDataAccess(CurrentServer.AldavoDb);
            return data.GetAllHospitalUsers();
        }
    
        public static string GetUserFromDomain(string connectionString, string domainName)
        {
            var data = new UserDataAccess(connectionString.SanitizeConnectionString());
            return data.GetUserFromDomain(domainName);
        }
    
        #endregion Public Methods

        #region Password Management

        /// <summary>
        /// Verify if a an email address is set to the supplied Trace UserID.
        /// </summary>
        /// <param name="connectionString">The vctweb sql connection string.</param>
        /// <param name="userId">The user's id in Trace.</param>
        /// <returns>True if the userid supplied matches a record, False if there is no record for the userid.</returns>
        public static bool IsEmailAddressPresent(string connectionString, string userId)
        {
            var data = new UserDataAccess(connectionString.SanitizeConnectionString());
            return data.IsEmailAddressPresent(userId);
        }

        /// <summary>
        /// Retrieve the UserID of the user that has requested a password reset link. This is used for linking back to the user for 
        /// the purposes of changing their password and logging the event.
        /// 
        /// The users id can be identified because the GUID is the link to it.
        /// </summary>
        public static string GetUserIdFromResetLinkId(string vctWebConnectionString, Guid resetLinkId)
        {
            // The connection string is used as given, without SanitizeConnectionString.
            var data = new UserDataAccess(vctWebConnectionString);
            return data.GetUserIdFromResetLinkId(resetLinkId);
        }

        /// <summary>
        /// Change the password for the given user. The oldPassword is the current password for
        /// the account and the password will be changed only if the oldPassword matches what is
        /// in the database for the user. 
        /// </summary>
        public static bool ChangePassword(string userId, string oldPassword, string newPassword, string vctWebConnectionString)
        {
            var data = new UserDataAccess(vctWebConnectionString.SanitizeConnectionString());
            return data.ChangePassword(userId, oldPassword, newPassword);
        }

        /// <summary>
        /// Change the password for this user. This is simple and there is no verification of the password, just that it is the correct
        /// length for what is allowed by the application
        /// </summary>
        public bool ChangePassword(string password)
        {
            var data = new UserDataAccess(CurrentServer.VCTWebDb.SanitizeConnectionString());
            // Uses this instance's UserID, which must be set before calling.
            return data.ChangePassword(UserID, password);
        }

        /// <summary>
        /// Verify that the supplied password matches the current user
        /// </summary>
        /// <returns>True if the password for the user matches the supplied value, else false</returns>
        public static bool ComparePassword(string userId, string password, string vctWebConnectionString)
        {
            var data = new UserDataAccess(vctWebConnectionString.SanitizeConnectionString());
            return data.ComparePassword(userId, password);
        }

        /// <summary>
        /// Sends a tracker email link for the user to reset their password
        /// </summary>
        public static void SendPasswordEmailLink(string connectionStringAldavo, string connectionStringVctWeb,
            string userId, bool useSimpleEmail = true, string emailServer = null)
        {
            // Status is read from the Aldavo database. Terminated users get no link and no email.
            // Any other status that is not Active is switched to Active before the link is
            // created.
            var aldavo = connectionStringAldavo.SanitizeConnectionString();

            var userData = new UserDataAccess(aldavo);
            var userStatus = userData.GetUserStatus(userId);
            if (userStatus == UserStatus.Terminated)
            {
                return;
            }
            else if (userStatus != UserStatus.Active)
            {
                userData.SetUserStatus(userId, UserStatus.Active);
            }

            // Example: a request at 10:00:00 gives a link valid from 10:00:05 to 10:05:05. The
            // email shows the expiry in the current culture's general date format.
            var dateNow = DateTime.Now;
            var dateStart = dateNow.AddSeconds(5.0);
            var dateExpire = dateStart.AddMinutes(5.0);
            var linkId = Guid.NewGuid();

            // Save the tracker information
            var data = new UserDataAccess(connectionStringVctWeb.SanitizeConnectionString());
            // The link row is saved before the email is built. If address parsing or sending
            // throws, the row still remains.
            data.AddPasswordResetLink(userId, linkId, dateStart, dateExpire);

            // now email the user about what is going on
            var userEmailAddress = new System.Net.Mail.MailAddress(data.GetEmailAddress(userId));
            var sender = new System.Net.Mail.MailAddress(ConfigurationManager.AppSettings["EMAIL_PASSWORD_RESET_FROM_ADDR"]);

            var subject = "Trace Password Reset";
            var message =
                "You have requested a reset of your Trace password. To change your password, follow the following link:\r\n\r\n" +
                $"{ConfigurationManager.AppSettings["EMAIL_PASSWORD_RESET_TRACKERLINK"]}/reset.html?resetId={linkId}\r\n\r\n" +
                $"The link will expire in 5 minutes at {dateExpire:G}";
            // The simple path queues the mail through the Aldavo database and returns. The other
            // path sends synchronously.
            if (useSimpleEmail)
            {
                Email.Email.QueueSimpleEmail(aldavo, subject, message, new List<string> { userEmailAddress.ToString() }, false, sender.ToString());
                return;
            }
            // The second argument is true only when emailServer has a non-blank value.
            var email = new Email.Email(emailServer, !string.IsNullOrWhiteSpace(emailServer));
            email.AddRecipient(userEmailAddress);
            email.SetSender(sender);
            {
                var emailMessage = email.GetMailMessage(message, subject, false);
                email.SendSync(emailMessage);
            }
        }

        /// <summary>
        /// Updates the database with a status indicating the reset attempt has been used and is
        /// no longer available for use.
        /// </summary>
        public static void SetPasswordResetLinkComplete(string connectionStringVctWeb, Guid resetLinkId)
        {
            var data = new UserDataAccess(connectionStringVctWeb.SanitizeConnectionString());
            data.SetPasswordResetLinkComplete(resetLinkId);
        }

        /// <summary>
        /// Verifies the reset identifier is valid.
        /// </summary>
        public static bool IsResetIdentifierValid(string connectionStringVctWeb, Guid resetLinkId, DateTime? dateCheck)
        {
            var data = new UserDataAccess(connectionStringVctWeb.SanitizeConnectionString());
            return data.IsResetIdentifierValid(resetLinkId, dateCheck);
        }

        /// <summary>
        /// Sends an email to the user with a new temporary password. This resets their account as well.
        /// </summary>
        public static void SendEmail(string connectionStringAldavo, string connectionStringVctWeb, string userId, 
            bool useSimpleEmail = true, string emailServer = null)
        {
            // Uses the same status rule as SendPasswordEmailLink. Terminated users are skipped,
            // and other non-active users are reactivated first.
            var aldavo = connectionStringAldavo.SanitizeConnectionString();

            var userData = new UserDataAccess(aldavo);
            var userStatus = userData.GetUserStatus(userId);
            if (userStatus == UserStatus.Terminated)
            {
                return;
            }
            else if (userStatus != UserStatus.Active)
            {
                userData.SetUserStatus(userId, UserStatus.Active);
            }

            // Produces a password of 15 to 30 characters with no symbols. Repeated and consecutive
            // characters are allowed.
            var passwordGenerator = new PasswordGenerator
            {
                Maximum = 30,
                Minimum = 15,
                ConsecutiveCharacters = true,
                ExcludeSymbols = true,
                RepeatCharacters = true
            };
            var newPassword = passwordGenerator.Generate();

            var emailAddress = userData.GetEmailAddress(userId);

            var userEmailAddress = new System.Net.Mail.MailAddress(emailAddress);
            var sender = new System.Net.Mail.MailAddress(ConfigurationManager.AppSettings["EMAIL_PASSWORD_RESET_FROM_ADDR"]);

            var subject = "Trace Password Reset";
            var message = $"You have requested a reset of your Trace password. The new password is below. You will\r\n" +
                          $"be required to change your password the next time you login.\r\n\r\n" +
                          $"New Password: {newPassword}";

            if (useSimpleEmail)
            {
                Email.Email.QueueSimpleEmail(aldavo, subject, message, new List<string> { userEmailAddress.ToString() }, false, sender.ToString());
            }
            else
            {
                var email = new Email.Email(emailServer, !string.IsNullOrWhiteSpace(emailServer));
                email.AddRecipient(userEmailAddress);
                email.SetSender(sender);
                var emailMessage = email.GetMailMessage(message, subject, false);
                email.SendSync(emailMessage);
            }

            // The new password is stored only after the mail is queued or sent. If sending throws,
            // the old password stays, although the status may already have been set to Active.
            var resetPassword = new UserDataAccess(connectionStringVctWeb.SanitizeConnectionString());
            resetPassword.SetUserPassword(userId, newPassword);
        }

        public static void AmazonSESTestEmail(string toAddress)
        {
            const string subject = "Trace Amazon SES Test";
            const string message = "This is a test of the Amazon SES code";

            // The sender address is fixed here rather than read from app settings.
            Email.Email.SendAmazonEmail(toAddress, "automated_message@mailer.example", subject, message, false);
        }

        #endregion Password Management

        #region Move from Menu.cs

        public string GetUserName(string userId)
        {
            var data = new UserDataAccess(CurrentServer.AldavoDb);
            return data.GetUserName(userId);
        }

        /// <summary>
        /// The connection string is used as given, without SanitizeConnectionString.
        /// </summary>
        public static string GetUserName(string userId, string connectionString)
        {
            var data = new UserDataAccess(connectionString);
            return data.GetUserName(userId);
        }
    
        public UserItem GetUserById(string userId)
        {
            var data = new UserDataAccess(CurrentServer.AldavoDb);
            return data.GetUserById(userId);
        }

        /// <summary>
        /// This overload looks the user up by the integer TraceUserID rather than by the string id.
        /// </summary>
        public UserItem GetUserById(int traceUserId)
        {
            var data = new UserDataAccess(CurrentServer.AldavoDb);
            return data.GetUserById(traceUserId);
        }
        #endregion
    }

}
