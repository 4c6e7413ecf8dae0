using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using LandaRen.Core.Utilities;

namespace Trace.Common.Transactions.Faxes.Notes
{
    /// <summary>
    /// A saved note a user picks from, e.g. for the message of a fax cover sheet. Admin notes are
    /// assigned to the user's team, user notes belong to the user.
    /// </summary>
    public class Note
    {
        public Guid NoteId { get; set; }
        public string UserID { get; set; }
        public NoteTypes NoteType { get; set; }
        public NoteSources NoteSource { get; set; }
        public string NoteText { get; set; }

        public static List<Note> GetAssignedNotes(string userId, NoteTypes noteType, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                return connection.Query<Note>("Notes_GetAssignedNotes",
                    new { UserID = userId, NoteType = (int)noteType },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }
    }
}
