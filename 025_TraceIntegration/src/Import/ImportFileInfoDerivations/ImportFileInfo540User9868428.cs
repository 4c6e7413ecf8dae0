/*
 * Import profile tied to a single user. The incoming path is taken as the document image with
 * nothing parsed, and every import is assigned to the user ID fixed in SetProfileID.
 */
using System;

namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    public class ImportFileInfo540User9868428 : BaseClasses.ImportFileInfo
    {
        #region Member Functions
        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            SetImageFilePath(metadataFilePath);
        }

        internal override void SetProfileID()
        {
            ProfileID = new Guid("ED579705-E639-4280-B9E6-AD463ABE465B");
            ProfileName = "Import Profile for Ford, Ellen 9868428";
            // The user is assigned here rather than in DoParse, and no team is set by this class.
            AssignmentUserID = "9868428";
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
