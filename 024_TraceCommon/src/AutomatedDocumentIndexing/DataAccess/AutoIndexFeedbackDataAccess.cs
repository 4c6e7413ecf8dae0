using System.Data;
using System.Data.SqlClient;
using Dapper;
using LandaRen.Core.Utilities;

namespace Trace.Common.AutomatedDocumentIndexing.DataAccess
{
    /// <summary>
    /// Stores the users' ratings of automated indexing results.
    /// </summary>
    public class AutoIndexFeedbackDataAccess
    {
        private readonly string connectionString;

        public AutoIndexFeedbackDataAccess(string connectionString)
        {
            this.connectionString = connectionString.SanitizeConnectionString();
        }

        public void InsertAutoIndexFeedback(int trackingNumber, int? patientNumber, int pageNumber, string userId, AutoIndexFeedbackType feedback, string feedbackComment)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Execute("DocumentIndexingFeedback_Insert",
                    new { trackingNumber, patientNumber, pageNumber, userId, feedbackType = (int)feedback, feedbackComment },
                    commandType: CommandType.StoredProcedure);
            }
        }
    }
}
