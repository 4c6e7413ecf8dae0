namespace Trace.Integration.Lib.Api.Users.Data {
    using Dapper;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Threading.Tasks;
    using Trace.Integration.Lib.Api.Configuration;

    /// <summary>
    /// Provides the data access resources for interacting with the aldavo database <see cref="Trace.Common.Users"/> tables.
    /// </summary>
    public class UserRepository : IUserRepository {
        /// <summary>
        /// Instance of <see cref="IConfigurationProvider"/> to handle configuration resource access.
        /// </summary>
        private IConfigurationProvider Configuration { get; set; }

        /// <summary>
        /// Constructor for this repository.
        /// </summary>
        /// <param name="configurationProvider"></param>
        public UserRepository(IConfigurationProvider configurationProvider) {
            this.Configuration = configurationProvider;
        }

        /// <summary>
        /// Finds and returns the Trace user RHA_ID value based on the provided <paramref name="userIdentifier"/>.
        /// </summary>
        /// <param name="userIdentifier"></param>
        /// <returns></returns>
        public async Task<string> LookupUserIdFromIdentifier(string userIdentifier) {
            using (SqlConnection conn = new SqlConnection(this.Configuration.Server.AldavoDb)) {
                // Lookups run in a fixed order: exact RHA_ID, then an exact DomainLogon or else the
                // only DomainLogon ending in the value, then EmailAddr. The first match wins and null
                // is returned when nothing matches.
                string query = @"
                DECLARE @FoundUserID VARCHAR(7) = NULL;

                SET @FoundUserID = (SELECT r.RHA_ID FROM vctweb.dbo.RHA r WHERE r.RHA_ID = @UserId)

                IF @FoundUserID IS NOT NULL BEGIN  
                    SELECT @FoundUserID;
                    RETURN;
                END

                SET @FoundUserID = COALESCE(
                    (SELECT r.RHA_ID FROM vctweb.dbo.RHA r WHERE r.DomainLogon = @UserId),
                    (SELECT MIN(r.RHA_ID) FROM vctweb.dbo.RHA r WHERE r.DomainLogon LIKE '%' + @UserId HAVING COUNT(*) = 1))

                IF @FoundUserID IS NOT NULL BEGIN  
                    SELECT @FoundUserID;
                    RETURN;
                END

                SET @FoundUserID = (SELECT r.RHA_ID FROM vctweb.dbo.RHA r WHERE r.DomainLogon = @UserId)

                IF @FoundUserID IS NOT NULL BEGIN  
                    SELECT @FoundUserID;
                    RETURN;
                END

                SET @FoundUserID = (SELECT r.RHA_ID FROM aldavo.dbo.RHA r WHERE r.EmailAddr = @UserId)

                IF @FoundUserID IS NOT NULL BEGIN  
                    SELECT @FoundUserID;
                    RETURN;
                END

                SELECT @FoundUserID;
                ";

                return (await conn.QueryAsync<string>(query, new { UserId = userIdentifier })).FirstOrDefault();
            }
        }
    }
}
