using System.Data;
using Trace.Common.Data;

namespace Trace.Common.Setup.DataAccess
{
    /// <summary>
    /// Typed tables of the FlagMaster queries in FlagDataAccess: one row per flag, with its name,
    /// values and the user, team, department and hospital it is set for.
    /// </summary>
    public static class FlagDataSet
    {
        public class ApplicationFlagsDataTable : TypedDataTable<ApplicationFlagsRow>
        {
            public ApplicationFlagsDataTable() : base("ApplicationFlags", b => new ApplicationFlagsRow(b), ("FlagName", typeof(string)), ("Value_1", typeof(string)))
            {
            }
        }

        public class ApplicationFlagsRow : TypedDataRow
        {
            internal ApplicationFlagsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string FlagName { get => Get<string>("FlagName"); set => Set("FlagName", value); }
            public string Value_1 { get => Get<string>("Value_1"); set => Set("Value_1", value); }
            public bool IsValue_1Null() => IsNull("Value_1");
        }

        public class UserHDTFlagsDataTable : TypedDataTable<TypedDataRow>
        {
            public UserHDTFlagsDataTable() : base("UserHDTFlags", b => new TypedDataRow(b))
            {
            }
        }
    }
}
