/*
 * Profile for documents that arrive with no metadata file. UsesMetadataFile returns false and
 * DoParse only records the incoming path as the image, so no user, team, patient or destination is
 * derived here.
 */
using System;
using System.Data.SqlClient;
using Dapper;
using Trace.Integration.Import.BaseClasses;
using Trace.Common;
using Trace.Common.Documents;
using LandaRen.Core;
using LandaRen.Core.Utilities;
using Trace.Integration.Import.DataAccess;

namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    public class ImportFileInfoRaw : ImportFileInfo
    {
        #region Member Functions
        internal override void SetProfileID()
        {
            ProfileID = new Guid("21028BD4-69D4-48FE-8665-AF235D72780C");
            ProfileName = "Raw Document Profile (no metadata)";
            ProfileDescription = "The profile used when no metadata file is to be provided by the customer.";
        }

        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            // Despite its name, metadataFilePath holds the document itself for this profile.
            SetImageFilePath(metadataFilePath);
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
