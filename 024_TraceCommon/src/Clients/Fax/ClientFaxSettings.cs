/*
 * Gathers all fax-related settings for one user into a single object: coversheet notes,
 * recipients, favorites, the hospital address book and blacklisted numbers.
 */
namespace Trace.Common.Clients.Fax {
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using Trace.Common.Clients.DataAccess;
    using Trace.Common.Transactions.Faxes.Notes;
    using LandaRen.Core;
    using LandaRen.Core.Utilities;
    using Note = Trace.Common.Transactions.Faxes.Notes.Note;

    public class ClientFaxSettings {
        public List<Note> CoversheetNotes { get; set; }
        public List<FaxRecipient> FaxRecipients { get; set; }
        public List<FaxFavorite> FaxFavorites { get; set; }
        public List<FaxAddressBook> FaxDestinations { get; set; }
        public List<string> BlacklistNumbers { get; set; }

        public static ClientFaxSettings GetFaxSettings(string userId, string connectionString) {
            try {
                // The hospital ID is resolved first because the address book is keyed by hospital,
                // not by user.
                var hospitalId = ClientDataAccess.GetHospitalIdForUser(userId, connectionString);

                return new ClientFaxSettings {
                    CoversheetNotes = Note.GetAssignedNotes(userId, NoteTypes.FaxCoversheetNote, connectionString),
                    FaxRecipients = FaxRecipient.GetFaxRecipients(userId, connectionString),
                    FaxFavorites = FaxFavorite.GetFaxFavorites(userId, connectionString),
                    FaxDestinations = FaxAddressBook.GetFaxDestinations(hospitalId, connectionString),
                    BlacklistNumbers = ClientDataAccess.GetBlacklistNumbers(userId, connectionString)
                };
            } catch (Exception e) {
                // Any exception from the lookups makes the whole result null instead of a partial
                // object, so callers must check for null. The recipient and favorite loaders catch
                // their own errors and return lists, so their failures do not reach this point.
                Log.LogException(ApplicationEnum.FaxServices, "ClientFaxSettings.GetFaxSettings", "User ID: " + userId, e, System.Diagnostics.TraceEventType.Error);
                return null;
            }
        }
    }
}
