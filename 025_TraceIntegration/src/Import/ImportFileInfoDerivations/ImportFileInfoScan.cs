/*
 * Profile for user scans. The scanned file is its own image, and its file name holds the scanning
 * user's ID before the first underscore. The import is assigned to that user and to that user's
 * home team.
 */
using System;
using Trace.Integration.Import.BaseClasses;
using LandaRen.Core.Utilities;
using System.IO;
using Trace.Integration.Import.DataAccess;
using Trace.Common.Documents;
using LandaRen.Core;
using Trace.Common.Setup;

namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    public class ImportFileInfoScan : ImportFileInfo
    {
        #region Member Functions
        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            SetImageFilePath(metadataFilePath);

            //attributing user
            String[] userSplitPieces = Path.GetFileName(metadataFilePath).Split(new char[] { '_' });
            // For example, "12345_scan.pdf" gives "12345". A name without "_" makes the whole file
            // name, extension included, the user ID.
            AssignmentUserID = userSplitPieces[0];

            // This must follow the line above, because the team is looked up from
            // AssignmentUserID.
            AssignmentTeamID = Team.GetHomeTeamIDForUser(AssignmentUserID, CurrentServer.AldavoDb);
        }

        internal override void SetProfileID()
        {
            ProfileID = new Guid("C21074E1-EAC4-4C15-94AC-48F1FD542D55");
            ProfileName = "User Scans Profile";
            ProfileDescription = "The profile used for processing user scans.";
        }
        #endregion

        #region Properties
        public override Boolean UsesMetadataFile
        {
            get { return false; }
        }
        #endregion
    }
}
