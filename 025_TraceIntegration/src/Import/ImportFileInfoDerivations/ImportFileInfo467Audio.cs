/*
 * Reads an XML metadata file that describes an audio recording and fills the image path, the audio
 * source IDs, the duration and the recording date from the first FILENAME, DEVICEID, DEVICEALIAS,
 * DURATION and START* children of its root. DoParse must set both source IDs before it calls
 * ResolveTransactionAssignment. That method picks the user and that user's home team. SetProfileID
 * fixes the profile and the transaction codes.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;
using Dapper;
using Trace.Common.Setup;
using Trace.Integration.Import.BaseClasses;
using Trace.Integration.Import.DataAccess;
using LandaRen.Core;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    public class ImportFileInfo467Audio : ImportFileInfo
    {
        #region Member Functions
        /// <summary>
        /// Keeps a ProfileName that is already set and falls back to the built-in name only when it
        /// is null, empty or whitespace.
        /// </summary>
        internal override void SetProfileID()
        {
            ProfileID = new Guid("ADB428D6-433E-498A-A838-CB0790468DAB");
            ProfileName = String.IsNullOrWhiteSpace(ProfileName) ? "Customer Original Audio Profile" : ProfileName;
            TransactionType = "CCM";
            TransactionSubType = "IMP";
            TraceApplicationCode = "DX";
            TransactionStatus = "FINISH";
        }

        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            XDocument doc = XDocument.Load(metadataFilePath);

            // Elements reads only direct children of the root, and the Select just passes each
            // element through. Only the first match is used, so later duplicates are ignored.
            var itemNames = doc.Root.Elements("FILENAME")
                .Select(code => code);

            // With no FILENAME element, an empty string is passed on as the image path.
            SetImageFilePath(itemNames.Any() ? itemNames.ElementAt(0).Value : String.Empty);

            var device = doc.Root.Elements("DEVICEID")
                .Select(code => code);

            // When DEVICEID or DEVICEALIAS is absent, the property keeps whatever value it already
            // had.
            if (device.Any())
            {
                AudioSourceID = device.ElementAt(0).Value;
            }

            var aliases = doc.Root.Elements("DEVICEALIAS")
                .Select(code => code);

            if (aliases.Any())
            {
                AudioSourceAltID = aliases.ElementAt(0).Value;
            }

            var sizes = doc.Root.Elements("DURATION")
                .Select(code => code);
            if (sizes.Any())
            {
                RecordingDuration = sizes.ElementAt(0).Value.ToInt(0);
            }

            var startMonths = doc.Root.Elements("STARTMONTH").Select(code => code);
            string startMonth = startMonths.Any() ? startMonths.ElementAt(0).Value : String.Empty;

            var startDays = doc.Root.Elements("STARTDAY").Select(code => code);
            string startDay = startDays.Any() ? startDays.ElementAt(0).Value : String.Empty;

            var startYears = doc.Root.Elements("STARTYEAR").Select(code => code);
            string startYear = startYears.Any() ? startYears.ElementAt(0).Value : String.Empty;

            var startHours = doc.Root.Elements("STARTHOUR").Select(code => code);
            string startHour = startHours.Any() ? startHours.ElementAt(0).Value : String.Empty;

            var startMinutes = doc.Root.Elements("STARTMINUTE").Select(code => code);
            string startMinute = startMinutes.Any() ? startMinutes.ElementAt(0).Value : String.Empty;

            var startSeconds = doc.Root.Elements("STARTSECOND").Select(code => code);
            string startSecond = startSeconds.Any() ? startSeconds.ElementAt(0).Value : String.Empty;

            // The pieces are joined as raw text with no padding, so if all six elements are
            // missing the string is "// ::".
            string startString = startMonth + "/" + startDay + "/" + startYear + " "
                + startHour + ":" + startMinute + ":" + startSecond;

            DateTime startDate;

            // TryParse reads the string using the current culture's date order. Any string it
            // cannot parse, including "// ::", gives the current local time instead.
            RecordingDate = DateTime.TryParse(startString, out startDate) ? startDate : DateTime.Now;

            ResolveTransactionAssignment();
        }

        /// <summary>
        /// The alias lookup is preferred when an alias is present, and the device ID is used only
        /// if that lookup returns null or whitespace. The team is then looked up for whatever
        /// userID resulted, even an empty one.
        /// </summary>
        private void ResolveTransactionAssignment()
        {
            DocumentTransactionDataAccess da = 
                new DocumentTransactionDataAccess(CurrentServer.AldavoDb);

            string userID = String.Empty;

            if (!String.IsNullOrWhiteSpace(AudioSourceAltID))
            {
                userID = da.GetUserIDByCallCopyDeviceAlias(AudioSourceAltID);
            }

            if (String.IsNullOrWhiteSpace(userID))
            {
                userID = da.GetUserIDByCallCopyDeviceID(AudioSourceID);
            }

            AssignmentUserID = userID;
            AssignmentTeamID = Team.GetHomeTeamIDForUser(userID, CurrentServer.AldavoDb);
        } 
        #endregion
    }
}
