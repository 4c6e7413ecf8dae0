using System.Data;
using Trace.Common.Data;

namespace Trace.Common.Setup.DataAccess
{
    /// <summary>
    /// Hospitals with their departments and teams, as GetHospitalInfrastructure loads them. The
    /// tables declare the columns that are read by name; the others come with the merged rows.
    /// </summary>
    [System.ComponentModel.DesignerCategory("code")]
    public class HospitalDataSet : DataSet
    {
        public HospitalDataSet()
        {
            DataSetName = "HospitalDataSet";
            Tables.Add(Hospitals);
            Tables.Add(Departments);
            Tables.Add(Teams);
        }

        public HospitalsDataTable Hospitals { get; } = new HospitalsDataTable();
        public DepartmentsDataTable Departments { get; } = new DepartmentsDataTable();
        public TeamsDataTable Teams { get; } = new TeamsDataTable();

        public class HospitalsDataTable : TypedDataTable<HospitalsRow>
        {
            public HospitalsDataTable() : base("Hospitals", b => new HospitalsRow(b), ("HospitalID", typeof(string)))
            {
            }
        }

        public class HospitalsRow : TypedDataRow
        {
            internal HospitalsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string HospitalID { get => Get<string>("HospitalID"); set => Set("HospitalID", value); }
        }

        public class DepartmentsDataTable : TypedDataTable<TypedDataRow>
        {
            public DepartmentsDataTable() : base("Departments", b => new TypedDataRow(b))
            {
            }
        }

        public class TeamsDataTable : TypedDataTable<TypedDataRow>
        {
            public TeamsDataTable() : base("Teams", b => new TypedDataRow(b))
            {
            }
        }
    }
}
