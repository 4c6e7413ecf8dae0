/*
 * Import profile tied to a single user. The incoming path is taken as the document image with
 * nothing parsed, and every import is assigned to the user ID fixed in SetProfileID.
 */
using System;

namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    public class ImportFileInfo540User1879227 : BaseClasses.ImportFileInfo
    {
        #region Member Functions
        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            SetImageFilePath(metadataFilePath);
        }

        internal override void SetProfileID()
        {
            ProfileID = new Guid("5B5D9026-A22F-4DAE-8C20-785F35E10A6A");
            ProfileName = "Import Profile for Doe, Jane 1879227";
            // The user is assigned here rather than in DoParse, and no team is set by this class.
            AssignmentUserID = "1879227";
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
