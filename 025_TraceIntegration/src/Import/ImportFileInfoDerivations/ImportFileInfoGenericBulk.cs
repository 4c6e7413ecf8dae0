/*
 * Profile for bulk imports without metadata. Each incoming path is used as the document image, and
 * the import is assigned to the user and team that the caller passes in.
 */
using System;
using Trace.Integration.Import.BaseClasses;

namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    public class ImportFileInfoGenericBulk : ImportFileInfo
    {
        #region Member Functions
        internal override void SetProfileID()
        {
            ProfileID = new Guid("EA019D9B-F2D3-421B-97B8-2508290EB0A9");
            ProfileName = "Generic Bulk Import";
            ProfileDescription = "Built-in profile for bulk generic document import.";
        }

        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            SetImageFilePath(metadataFilePath);
            // The caller's IDs are copied exactly as given, with no lookup or check.
            AssignmentUserID = genericImportUserId;
            AssignmentTeamID = genericImportTeamId;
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
