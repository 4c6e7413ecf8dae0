using System.Data;
using Trace.Common.Data;

namespace Trace.Common.Transactions.DataAccess
{
    /// <summary>
    /// Typed table of the confirmation profile queries in ConfirmationDataAccess.
    /// </summary>
    public static class ConfirmationDataSet
    {
        public class ConfirmationProfilesDataTable : TypedDataTable<ConfirmationProfilesRow>
        {
            public ConfirmationProfilesDataTable() : base("ConfirmationProfiles", b => new ConfirmationProfilesRow(b),
                ("ConfirmationProfileID", typeof(int)), ("ConfirmationProfileName", typeof(string)), ("TeamID", typeof(string)),
                ("DateScheduledFieldID", typeof(int)), ("IsActive", typeof(bool)))
            {
            }
        }

        public class ConfirmationProfilesRow : TypedDataRow
        {
            internal ConfirmationProfilesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ConfirmationProfileID { get => Get<int>("ConfirmationProfileID"); set => Set("ConfirmationProfileID", value); }
            public string ConfirmationProfileName { get => Get<string>("ConfirmationProfileName"); set => Set("ConfirmationProfileName", value); }
            public string TeamID { get => Get<string>("TeamID"); set => Set("TeamID", value); }
            public int DateScheduledFieldID { get => Get<int>("DateScheduledFieldID"); set => Set("DateScheduledFieldID", value); }
            public bool IsActive { get => Get<bool>("IsActive"); set => Set("IsActive", value); }
            public bool IsConfirmationProfileNameNull() => IsNull("ConfirmationProfileName");
            public bool IsTeamIDNull() => IsNull("TeamID");
            public bool IsDateScheduledFieldIDNull() => IsNull("DateScheduledFieldID");
            public bool IsIsActiveNull() => IsNull("IsActive");
        }
    }
}
