/*
 * Import profile tied to a single user. The incoming path is taken as the document image with
 * nothing parsed, and every import is assigned to the user ID fixed in SetProfileID.
 */
using System;

namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    public class ImportFileInfo540User3679468 : BaseClasses.ImportFileInfo
    {
        #region Member Functions
        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            SetImageFilePath(metadataFilePath);
        }

        internal override void SetProfileID()
        {
            ProfileID = new Guid("A0E9C162-82B3-4DFA-91B7-23077455AB4F");
            ProfileName = "Import Profile for Poe, Ann 3679468";
            // The user is assigned here rather than in DoParse, and no team is set by this class.
            AssignmentUserID = "3679468";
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
