/*
 * Contact record tied to a user and a team, keyed by a Guid, with optional creation and
 * modification dates.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Trace.Clients.Tracker.Users.Models
{
    [ExcludeFromCodeCoverage]
    public class UserTeamContactData
    {
        /// <summary>
        /// Guid.Empty until assigned; nothing here generates it.
        /// </summary>
        public Guid UserTeamContactID { get; set; }

        public string UserID { get; set; }

        public string TeamID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string EmailAddress { get; set; }

        public string Fax { get; set; }

        public string Company { get; set; }

        public DateTime? DateCreated { get; set; }

        public DateTime? DateModified { get; set; }

        /// <summary>
        /// Integer code that defaults to 0 when unset.
        /// </summary>
        public int ContactType { get; set; }
    }
}
