/*
 * General profile for customer files that come with a metadata file. It sets only the profile ID,
 * name and description, and it leaves parsing and UsesMetadataFile to ImportFileInfo.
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
    public class ImportFileInfoDefault : ImportFileInfo
    {
        #region Member Functions
        internal override void SetProfileID()
        {
            ProfileID = new Guid("E6E17FCA-1BF6-4A68-936D-5A0DBABF1C0B");
            ProfileName = "Default Document Profile";
            ProfileDescription = "The default profile used for any customer providing metadata files that meet the Trace specification.";
        }
        #endregion
    }
}
