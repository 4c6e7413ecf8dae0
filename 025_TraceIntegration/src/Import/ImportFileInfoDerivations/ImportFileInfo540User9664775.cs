/*
 * Import profile tied to a single user. The incoming path is taken as the document image with
 * nothing parsed, and every import is assigned to the user ID fixed in SetProfileID.
 */
using System;

namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    public class ImportFileInfo540User9664775 : BaseClasses.ImportFileInfo
    {
        #region Member Functions
        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            SetImageFilePath(metadataFilePath);
        }

        internal override void SetProfileID()
        {
            ProfileID = new Guid("ECBD245F-9165-42A2-8D39-4C3D2C493113");
            ProfileName = "Import Profile for Lane, Nora 9664775";
            // The user is assigned here rather than in DoParse, and no team is set by this class.
            AssignmentUserID = "9664775";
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
