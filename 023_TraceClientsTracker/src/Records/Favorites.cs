using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters;
using LandaRen.Core.Servers;
using Trace.Clients.Tracker.Records.DataAccess;
using Trace.Clients.Tracker.Records.Models;
using LandaRen.Core;
using Trace.Clients.Tracker.Users;
using LandaRen.Core.Utilities;
using Trace.TransactionConversion.Serialization;

namespace Trace.Clients.Tracker.Records
{
    /*
     * Logic: Two types: 
     *      Searches go in the position list only
     *      Worklists can go in the list, and can be assigned to team members. Only worklists have ability to check for new items.
     * 
     * Filter categories:
     *      * Encounter
     *      * Payer Id, Account Number, Admit Date, 
     *          Insurance Id, MedicalRecordNumber, Payer ID, TrackingNumber
     *      * Date
     *      * Patient
     *          Both first and last, Date of Birth, 
     *          Reserved, Urgent, Snooze
     *      * Comments
     *          Categories on comments available:
     *          AccountNumber, AdmitDate, ComplianceDocumentation, HeaderComment, HealthInformationManagement, InsuranceId, LOSDenial, LOSDocumentation, MedicalNecessityDenial, 
     *          MedicalNecessityDocumentation, MedicalRecordNumber, MedicareStepByStep, Payer, PayerID, PayerIDOverProvided, PayerIDUnderProvided, ReviewStatus, SeeComment, SeeSavedComment, ServicesOrdered, 
     *          ServicesRendered, StandardField, TrackingNumber, Transfer, Urgent
     *      
     *      Faxes:
     *      * Sender - From the Fax CSID (Used to include just send)
     *      
     *      * Other
     *          Processed, Remote, All, InDone, InNew, Send, SaveToLog, Record, ReplyRequested, FaxUID, 
     *          FileName, BarCode, Rtf, PageCount, Data, NotificationWin, NotificationPilot, 
     *      * VOD
     *          * Received From
     *          * Sent To
     */

    /// <summary>
    /// Stores and extrapolates search queries in the database
    /// </summary>
    public class Favorites
    {
        /// <summary>
        /// Every instance method reads CurrentServer.VCTWebDb, so the server given here is used for
        /// all database access.
        /// </summary>
        public Favorites(Server currentServer)
        {
            CurrentServer = currentServer;
        }

        private Server CurrentServer { get; set; }

        /// <summary>
        /// Copys a worklist to the user.
        /// </summary>
        public void CopyWorklist(Guid trackerSavedSearchId, string userId)
        {
            // Get the original worklist
            var item = GetSavedSearchOrWorklistEntry(trackerSavedSearchId);

            // If the source entry is missing or cannot be decoded, nothing is copied and the
            // caller gets no signal.
            if (item == null) return;

            var currentUser = new User(CurrentServer, userId);

            // The loaded query is changed for the target user before it is encoded and stored. The
            // team copy below skips this step.
            item.UpdateWithCurrentUser(currentUser);

            // Copy it to the user
            CreateUserWorklist(trackerSavedSearchId, userId, item);
        }

        /// <summary>
        /// Copys a worklist to the team.
        /// </summary>
        public void CopyWorklistToTeam(Guid trackerSavedSearchId, string teamId)
        {
            // Get the original worklist
            var item = GetSavedSearchOrWorklistEntry(trackerSavedSearchId);

            if (item == null) return;

            // Copy it to the team
            CreateTeamWorklist(trackerSavedSearchId, teamId, item);
        }

        /// <summary>
        /// Gets a listing of the search information in the database.
        /// </summary>
        public List<SavedSearchItem> GetSearchListing(string userId)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            return dataAccess.GetSearchListing(userId);
        }

        /// <summary>
        /// Gets a listing of the search information in the database for saved searches.
        /// </summary>
        public List<SavedSearchItem> GetSavedSearchListing(string userId)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            return dataAccess.GetSavedSearchListing(userId);
        }

        /// <summary>
        /// Gets a listing of the search information in the database for worklist searches.
        /// </summary>
        public List<SavedSearchItem> GetWorklists(string userId, string teamId)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            return dataAccess.GetWorklists(userId, teamId);
        }

        /// <summary>
        /// Gets a listing of the search information in the database for worklist searches.
        /// </summary>
        public List<SavedSearchItem> GetWorklists(string userId)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            return dataAccess.GetWorklists(userId);
        }

        /// <summary>
        /// Gets an individual search by its database ID.
        /// </summary>
        public byte[] GetSearchItem(Guid trackerSavedSearchId)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            return dataAccess.GetSearchItem(trackerSavedSearchId);
        }

        /// <summary>
        /// Gets a saved search or a worklist. NOTE: This may return null
        /// if it cannot find the correct data.
        /// </summary>
        public SearchQuery GetSavedSearchOrWorklistEntry(Guid trackerSavedSearchId)
        {
            // A cache hit skips the database entirely. The Update and Delete methods in this class
            // do not touch this cache.
            var (found, value) = TrackerClientCaching.GetSavedTrackerSearch(trackerSavedSearchId);
            if (found)
            {
                return value;
            }

            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);

            try
            {
                var data = dataAccess.GetSearchItem(trackerSavedSearchId);

                // A null or empty row is logged as an error and yields null rather than throwing.
                if (data == null || data.Length == 0)
                {
                    Log.LogDetail(
                        ApplicationEnum.BackEndTracker,
                        "Favorites.GetSavedSearchOrWorklistEntry",
                        $"There is no database data for favorite ID: {trackerSavedSearchId}. This entry may need to be deleted from the database for the user.",
                        null, TraceEventType.Error);
                    return null;
                }


                // Deflate and deserialize
                using (var ms = new MemoryStream(data))
                {
                    // Passing false for leaveOpen means disposing the decoder also disposes ms.
                    // The outer using then disposes it again, which MemoryStream allows.
                    using (var decoder = new DeflateStream(ms, CompressionMode.Decompress, false))
                    {
                        // This must read the exact format EncodeQuery writes: raw deflate wrapping
                        // a BinaryFormatter stream with Simple assembly style. Changing either
                        // side makes stored rows unreadable.
                        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter()
                        {
                            AssemblyFormat = FormatterAssemblyStyle.Simple,
                            // Due to the fact that the serialized enums can mismatch
                            // when a patch occurs, we "bind" the enums to temporary newer ones
                            // This allows us to set full enums on the search
                            Binder = new BinaryFormatterHelper()
                        };

                        var query = (SearchQuery)formatter.Deserialize(decoder);

                        // Only successfully decoded queries are cached. Missing or corrupt rows go
                        // back to the database on every call.
                        TrackerClientCaching.SetSavedTrackerSearch(trackerSavedSearchId, query);

                        return query;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(
                    ApplicationEnum.BackEndTracker,
                    "Favorites.GetSavedSearchOrWorklistEntry",
                    $"Unable to properly deflate and/or deserialize favorite ID: {trackerSavedSearchId}. This entry may be corrupt and may need to be deleted from the database.", ex, TraceEventType.Error);
                return null;

            }
        }

        /// <summary>
        /// Gets the saved searches for the user.
        /// </summary>
        public List<SavedSearchItem> GetSavedSearches(string userId)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            return dataAccess.GetSavedSearches(userId);
        }

        /// <summary>
        /// Gets the user worklists for rearranging.
        /// </summary>
        public List<SavedSearchItem> GetUserWorklistsForRearranging(string userId)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            return dataAccess.GetUserWorklistsForRearranging(userId);
        }

        /// <summary>
        /// Gets a listing of team worklists for ordering.
        /// </summary>
        public List<SavedSearchItem> GetTeamWorklistsForRearranging(string teamId)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            return dataAccess.GetTeamWorklistsForRearranging(teamId);
        }

        /// <summary>
        /// Deletes the saved search from the database.
        /// </summary>
        public void DeleteSavedSearch(Guid trackerSavedSearchId)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            dataAccess.DeleteSavedSearch(trackerSavedSearchId);
        }

        /// <summary>
        /// Deletes the worklist from the database.
        /// </summary>
        public void DeleteUserWorklist(Guid trackerSavedSearchId)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            dataAccess.DeleteUserWorklist(trackerSavedSearchId);
        }
        /// <summary>
        /// Deletes the worklist from the database.
        /// </summary>
        public void DeleteTeamWorklist(Guid trackerSavedSearchId)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            dataAccess.DeleteTeamWorklist(trackerSavedSearchId);
        }

        /// <summary>
        /// Creates the saved search in the database.
        /// </summary>
        public void CreateSavedSearch(string userId, short position, string label, SearchQuery searchEntry)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            // A null or empty label is replaced with "Saved Search". The Update methods store the
            // label exactly as given.
            dataAccess.CreateSavedSearch(userId, position, string.IsNullOrEmpty(label) ? "Saved Search" : label, EncodeQuery(searchEntry));
        }

        /// <summary>
        /// Creates the user worklist in the database.
        /// </summary>
        public void CreateUserWorklist(string userId, string label, SearchQuery searchEntry)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            // A null or empty label is replaced with "Saved Worklist".
            dataAccess.CreateUserWorklist(userId, string.IsNullOrEmpty(label) ? "Saved Worklist" : label, EncodeQuery(searchEntry));
        }

        /// <summary>
        /// Creates the user worklist Guid is used as the key. Only used when assigning worklists.
        /// </summary>
        public void CreateUserWorklist(Guid trackerSavedSearchId, string userId, SearchQuery searchEntry)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            dataAccess.CreateUserWorklist(trackerSavedSearchId, userId, EncodeQuery(searchEntry));
        }

        /// <summary>
        /// Creates the team worklist Guid is used as the key. Only used when assigning worklists.
        /// </summary>
        public void CreateTeamWorklist(Guid trackerSavedSearchId, string teamId, SearchQuery searchEntry)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            dataAccess.CreateTeamWorklist(trackerSavedSearchId, teamId, EncodeQuery(searchEntry));
        }

        /// <summary>
        /// Updates the saved search in the database.
        /// </summary>
        public void UpdateSavedSearch(Guid trackerSavedSearchId, string userId, short position, string label, byte[] searchEntry)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            // The bytes are stored without encoding. They must already be in EncodeQuery's format,
            // or GetSavedSearchOrWorklistEntry will later return null for this id.
            dataAccess.UpdateSavedSearch(trackerSavedSearchId, userId, position, label, searchEntry);
        }

        /// <summary>
        /// Updates the user worklist in the database.
        /// </summary>
        public void UpdateUserWorklist(Guid trackerSavedSearchId, string userId, short position, string label, byte[] searchEntry)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            dataAccess.UpdateUserWorklist(trackerSavedSearchId, userId, position, label, searchEntry);
        }

        /// <summary>
        /// Updates the team worklist in the database.
        /// </summary>
        public void UpdateTeamWorklist(Guid trackerSavedSearchId, string teamId, short position, string label, byte[] searchEntry)
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            dataAccess.UpdateTeamWorklist(trackerSavedSearchId, teamId, position, label, searchEntry);
        }

        /// <summary>
        /// Encodes the query.
        /// </summary>
        public static byte[] EncodeQuery(SearchQuery query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query", "Query cannot be null.");
            }

            byte[] b;
            
            // 4096 is only the starting capacity; the stream grows as needed.
            using (var ms = new MemoryStream(4096))
            {
                // The compressed tail is only written when the DeflateStream is disposed, so
                // ToArray must run after this inner block closes. Reading inside it would give
                // truncated data.
                using (var encoder = new DeflateStream(ms, CompressionMode.Compress, false))
                {
                    // No binder is set on the write side. Enum binding is applied only when
                    // reading.
                    var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter
                    {
                        AssemblyFormat = FormatterAssemblyStyle.Simple
                    };

                    formatter.Serialize(encoder, query);
                }

                // Passing false for leaveOpen closes the MemoryStream when the encoder is
                // disposed. ToArray still returns the bytes after the stream is closed.
                b = ms.ToArray();
            }

            return b;
        }

        /// <summary>
        /// Decodes the query.
        /// </summary>
        public static SearchQuery DecodeQuery(byte[] encodedQuery)
        {
            // An empty array is rejected the same way as null, with ArgumentNullException.
            if (encodedQuery == null || encodedQuery.Length == 0)
            {
                throw new ArgumentNullException("encodedQuery", "Encoded query cannot be null or empty.");
            }

            using (var ms = new MemoryStream(encodedQuery))
            {
                using (var decoder = new DeflateStream(ms, CompressionMode.Decompress, false))
                {
                    var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter
                    {
                        AssemblyFormat = FormatterAssemblyStyle.Simple,
                        // Due to the fact that the serialized enums can mismatch
                        // when a patch occurs, we "bind" the enums to temporary newer ones
                        // This allows us to set full enums on the search
                        Binder = new BinaryFormatterHelper()
                    };

                    // Unlike GetSavedSearchOrWorklistEntry, decode errors propagate to the caller,
                    // and the result is not cached.
                    return (SearchQuery)formatter.Deserialize(decoder);
                }
            }
        }

        /// <summary>
        /// Gets a listing of all searches for the admin view.
        /// </summary>
        public List<AdminSavedSearchItem> AdminGetAllWorklistSearchListing()
        {
            var dataAccess = new FavoritesDataAccess(CurrentServer.VCTWebDb);
            return dataAccess.AdminGetAllWorklistSearchListing();
        }
    }
}
