/*
 * Holds one user's record as returned by User.GetUsers and User.GetUserById; it only carries data
 * and has no behavior of its own.
 */
using System;

namespace Trace.Common.Users.Models
{
    public class UserItem
    {
        public int TraceUserID { get; set; }
        public string RHA_ID { get; set; }
        public string PIN { get; set; }
        /// <summary>
        /// Active is a string rather than a bool, so callers compare its text instead of testing it
        /// as a flag.
        /// </summary>
        public string Active { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddr { get; set; }
        public string AlphaPageEmail { get; set; }
        public string TextMessageEmail { get; set; }
        public string HomeTeam { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }        
        /// <summary>
        /// LastUsedDate is a string, unlike the nullable CreateDate and LastUpdate, so no date
        /// parsing happens on it here.
        /// </summary>
        public string LastUsedDate { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? LastUpdate { get; set; }
        public int TeamMasterId { get; set; }        
    }
}
