/*
 * Import profile tied to a single user. The incoming path is taken as the document image with
 * nothing parsed, and every import is assigned to the user ID fixed in SetProfileID.
 */
using System;

namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    public class ImportFileInfo540User4449670 : BaseClasses.ImportFileInfo
    {
        #region Member Functions
        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            SetImageFilePath(metadataFilePath);
        }

        internal override void SetProfileID()
        {
            ProfileID = new Guid("D33C790A-50BF-4535-9F73-C3C99D54AD14");
            ProfileName = "Import Profile for Lowe, Ruth - 4449670";
            // The user is assigned here rather than in DoParse, and no team is set by this class.
            AssignmentUserID = "4449670";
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
