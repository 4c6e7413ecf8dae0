/*
 * Holds one row linking a team ID to a transfer profile, filled by Dapper from the team
 * procedures' result columns.
 */
using System;

namespace Trace.Integration.Export.Admin.Profiles.DataAccess
{
    public class TransferProfileTeamItem
    {
        #region Properties

        public Guid TransferProfileTeamID { get; set; }
        public Guid TransferProfileID { get; set; }
        public string TeamID { get; set; }
        public string TeamDescription { get; set; }

        #endregion
    }
}
