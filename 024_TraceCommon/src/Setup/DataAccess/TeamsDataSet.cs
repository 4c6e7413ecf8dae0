using System.Data;
using Trace.Common.Data;

namespace Trace.Common.Setup.DataAccess
{
    /// <summary>
    /// Typed tables of the team queries in TeamDataAccess.
    /// </summary>
    public static class TeamsDataSet
    {
        public class TeamsDataTable : TypedDataTable<TeamsRow>
        {
            public TeamsDataTable() : base("Teams", b => new TeamsRow(b), ("Team", typeof(string)))
            {
            }
        }

        public class TeamsRow : TypedDataRow
        {
            internal TeamsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Team { get => Get<string>("Team"); set => Set("Team", value); }
        }

        public class TeamDetailsDataTable : TypedDataTable<TypedDataRow>
        {
            public TeamDetailsDataTable() : base("TeamDetails", b => new TypedDataRow(b))
            {
            }
        }
    }
}
