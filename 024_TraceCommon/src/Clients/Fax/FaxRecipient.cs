/*
 * Loads a user's fax recipients from dataset rows and maps them into plain objects.
 */
namespace Trace.Common.Clients.Fax {
    using System;
    using System.Collections.Generic;
    using Trace.Common.Clients.DataAccess;
    using LandaRen.Core;
    using LandaRen.Core.Utilities;
    using log = LandaRen.Core.Utilities.Log;

    public class FaxRecipient {
        public int DialID { get; set; }
        public string GroupName { get; set; }
        public string RecipientName { get; set; }
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Load a collection of FaxRecipient objects based on the userid passed in.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns>A collection of fax recipients, empty on error</returns>
        public static List<FaxRecipient> GetFaxRecipients(string userId, string connectionString) {
            var recipients = new List<FaxRecipient>();

            // An exception is logged rather than thrown. Rows read before the failure stay in the
            // list, so the result may be partial as well as empty.
            try {
                foreach (var row in ClientDataAccess.GetFaxRecipients(userId, connectionString)) {
                    var recipient = LoadRecipientFromRow(row);
                    // A null row is skipped instead of adding a null entry.
                    if (recipient != null) { recipients.Add(recipient); }
                }
            } catch (Exception e) {
                log.LogException(ApplicationEnum.FaxServices, "FaxRecipient.GetFaxRecipients", "User ID: " + userId, e, System.Diagnostics.TraceEventType.Error);
            }

            return recipients;
        }

        private static FaxRecipient LoadRecipientFromRow(Trace.Common.Clients.DataAccess.ClientDataSet.FaxRecipientsRow row) {
            if (row == null) { return null; }

            // A null column becomes an empty string, so the string properties are never null. The
            // row's Description fills GroupName, and DestName fills RecipientName.
            return new FaxRecipient {
                DialID = row.DialID,
                GroupName = row.IsDescriptionNull() ? string.Empty : row.Description,
                PhoneNumber = row.IsPhoneNumNull() ? string.Empty : row.PhoneNum,
                RecipientName = row.IsDestNameNull() ? string.Empty : row.DestName
            };
        }
    }
}
