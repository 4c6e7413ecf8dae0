using System;

namespace eDocument.Model
{
    /// <summary>A refresh token given at log-in; it renews the user's log-in once, until it expires.</summary>
    public class RefreshToken
    {
        public Guid Id { get; set; }
        public string UserId { get; set; }
        public string Token { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ExpiresOn { get; set; }

        /// <summary>The logged-in user (ApiUser as JSON) the renewed log-in is made for.</summary>
        public string ApiUserJson { get; set; }
    }
}
