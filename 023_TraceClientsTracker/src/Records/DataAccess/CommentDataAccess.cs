/*
 * Wraps the stored procedures that read, create and mark deleted the notes attached to a tracking
 * number. Each method opens its own SqlConnection from the stored connection string and disposes
 * it when the call ends. No connection is shared between calls, and an instance holds no state
 * besides that string. Dapper maps the anonymous parameter objects' property names onto the
 * procedure parameters and, for reads, maps result columns onto CommentItem properties by name.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Trace.Clients.Tracker.Records.Models;
using System.Threading.Tasks;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Records.DataAccess
{
    public class CommentDataAccess
    {
        public CommentDataAccess(string conStr)
        {
            ConnectionString = conStr.SanitizeConnectionString();
        }

        private string ConnectionString { get; set; }

        public List<CommentItem> GetComments(int trackingNumber, int? patientId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // PatientId is nullable, and Dapper sends a null here as a database null. The rows
                // are materialized into a list before the using block disposes the connection.
                return connection.Query<CommentItem>("VCNotes_Retrieve", new { TrackingNumber = trackingNumber, PatientId = patientId },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        public void MarkAsDeleted(int noteId, string userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // Nothing is returned, so a caller learns of a failure only through an exception
                // thrown by Execute.
                connection.Execute("VCNotes_MarkDeleted", new { NoteId = noteId, UserId = userId },
                    commandType: CommandType.StoredProcedure);
            }
        }

        public void AddComment(int trackingNumber, int patientNumber, string noteType, string note, string userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // This procedure takes PatientNumber while the read procedure takes PatientId, and
                // each name must match its own procedure's parameter.
                connection.Execute("VCNotes_Create", new { TrackingNumber = trackingNumber, PatientNumber = patientNumber, NoteType = noteType, Note = note, UserId = userId },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Same procedure call as AddComment, but awaited, so the connection is disposed only after
        /// the procedure finishes.
        /// </summary>
        public async Task AddCommentAsync(int trackingNumber, int patientNumber, string noteType, string note, string userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // Asynchronous execution
                await connection.ExecuteAsync("VCNotes_Create", new { TrackingNumber = trackingNumber, PatientNumber = patientNumber, NoteType = noteType, Note = note, UserId = userId }, 
                    commandType: CommandType.StoredProcedure);
            }
        }
    }
}
