using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using LandaRen.Core.Utilities;

namespace Trace.Common.Documents
{
    /// <summary>
    /// A document a team keeps for reuse, such as a page attached to outgoing faxes. The file
    /// itself lies in the user document folder under FileName.
    /// </summary>
    public class UserDocument
    {
        public int DocumentID { get; set; }
        public string DocumentName { get; set; }
        public string FileName { get; set; }
        public DocumentAssignmentUseTypes UseType { get; set; }

        /// <summary>
        /// The documents assigned to the team for the given use; All lists every use.
        /// </summary>
        public static List<UserDocument> GetAssignedDocuments(string teamId, DocumentAssignmentUseTypes useType, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                return connection.Query<UserDocument>("UserDocuments_GetAssignedDocuments",
                    new { TeamID = teamId, UseType = (int)useType },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }
    }
}
