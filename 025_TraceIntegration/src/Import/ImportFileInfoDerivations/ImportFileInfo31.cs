namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    using System;

    using Trace.Integration.Import.BaseClasses;

    using LandaRen.Core;
    using LandaRen.Core.Utilities;

    /// <summary>
    /// Raw import. It only sets the image path and a fixed assignment team.
    /// </summary>
    public class ImportFileInfo31 : ImportFileInfo
    {
        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            this.SetImageFilePath(metadataFilePath);
            // Fixed team ID, matching the profile description set in SetProfileID.
            this.AssignmentTeamID = "1595795";
        }

        internal override void SetProfileID()
        {
            this.ProfileID = Guid.Parse("A1C08F8D-3D3D-4865-835B-22D285B093ED");
            this.ProfileName = "Sample Wellness Center";
            this.ProfileDescription = "Sample Wellness Center raw import for team ID 1595795";
        }

        /// <summary>
        /// this derivation does not need or use the metadata file while
        /// executing, but it could be used after executing in a post processing procedure.
        /// Post processors are abstracted and IFileInfos will have different post
        /// processors, so the following will have to be changed to return true
        /// if a metadata file is being required or used for file info post
        /// processing.
        /// </summary>
        public override bool UsesMetadataFile => false;
    }
}
