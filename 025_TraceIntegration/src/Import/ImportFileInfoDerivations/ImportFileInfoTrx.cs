/*
 * Imports a finished transcription. A JSON file is deserialized into a Transcription, and the PDF
 * with the same path and base name becomes the document image. The import is linked to the
 * transcription's tracking number, assigned to its user and that user's home team, and a
 * notification is queued for the same user. SetProfileID fixes the DOC/TRX transaction codes with
 * status FINISH.
 */
using System;
using System.Data.SqlClient;
using Dapper;
using Trace.Integration.Import.BaseClasses;
using Trace.Common;
using Trace.Common.Documents;
using LandaRen.Core;
using System.IO;
using LandaRen.Core.Utilities;
using Trace.Common.Transactions.Transcriptions;
using Newtonsoft.Json;
using Trace.Integration.Import.DataAccess;
using Trace.Common.Setup;

namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    public class ImportFileInfoTrx : ImportFileInfo
    {
        #region Member Functions 
        internal override void SetProfileID()
        {
            ProfileID = new Guid("024BB1FE-0746-440F-8DE6-DA3C8A222004");
            ProfileName = "Transcription Document Profile";
            ProfileDescription = "The profile used for transcription results processing.";
            TransactionType = "DOC";
            TransactionSubType = "TRX";
            TraceApplicationCode = "DX";
            TransactionStatus = "FINISH";          
        }

        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            Transcription transcription = JsonConvert.DeserializeObject<Transcription>(File.ReadAllText(metadataFilePath));

            // For example, "in/123.json" becomes "in/123.pdf", so the PDF must sit beside the JSON
            // file under the same name.
            this.SetImageFilePath(Path.ChangeExtension(metadataFilePath, ".pdf"));
            this.RelatedTrackingNumber = transcription.TrackingNumber;

            this.AssignmentUserID = transcription.UserID;
            // AssignmentUserID must be set first, because both the team lookup and the
            // notification recipient below read it.
            this.AssignmentTeamID = Team.GetHomeTeamIDForUser(this.AssignmentUserID, CurrentServer.AldavoDb);

            ImportNotificationRecipient notifRecipient = new ImportNotificationRecipient();
            notifRecipient.NotificationRecipientType = ImportNotificationRecipientTypes.User;
            notifRecipient.NotificationRecipientID = this.AssignmentUserID;
            this.NotificationList.Add(notifRecipient);
        }
        #endregion
    }
}
