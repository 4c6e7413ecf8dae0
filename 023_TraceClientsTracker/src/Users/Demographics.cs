using System;
using System.Data;
using System.Data.SqlClient;
using Dapper;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using Trace.Clients.Tracker.Users.DataAccess;

namespace Trace.Clients.Tracker.Users
{
    /// <summary>
    /// The user's name and contact details from the Aldavo account details; Save writes them back.
    /// </summary>
    [Serializable]
    public class Demographics
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string EmailAddr { get; set; }

        public string Phone { get; set; }

        public string Fax { get; set; }

        public string AlphaPageEmail { get; set; }

        public string TextMessageEmail { get; set; }

        /// <summary>
        /// A user without an Aldavo row gets empty demographics.
        /// </summary>
        public static Demographics GetUserDemographics(Server currentServer, string userId)
        {
            var dataAccess = new AccountDetailsDataAccess(currentServer.AldavoDb);
            var data = dataAccess.GetAldavoUserAccountDetails(userId);
            if (data == null)
            {
                return new Demographics();
            }

            return new Demographics
            {
                FirstName = data.FirstName,
                LastName = data.LastName,
                EmailAddr = data.EmailAddr,
                Phone = data.Phone,
                Fax = data.Fax,
                AlphaPageEmail = data.AlphaPageEmail,
                TextMessageEmail = data.TextMessageEmail
            };
        }

        public void Save(Server currentServer, string userId)
        {
            using (var conn = new SqlConnection(currentServer.AldavoDb.SanitizeConnectionString()))
            {
                conn.Execute("Tracker_RHA_UpdateDemographics", new
                {
                    UserId = userId,
                    FirstName,
                    LastName,
                    EmailAddr,
                    Phone,
                    Fax,
                    AlphaPageEmail,
                    TextMessageEmail
                }, commandType: CommandType.StoredProcedure);
            }
        }
    }
}
