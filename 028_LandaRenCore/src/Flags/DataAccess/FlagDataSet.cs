using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace LandaRen.Core.Flags.DataAccess
{
    /// <summary>
    /// Typed data set of application flags: one row per flag name with its value. The flags table
    /// is serializable on its own, as the voice service sends it with the sign-in result.
    /// </summary>
    [System.ComponentModel.DesignerCategory("code")]
    public class FlagDataSet : DataSet
    {
        public FlagDataSet()
        {
            DataSetName = "FlagDataSet";
            ApplicationFlags = new ApplicationFlagsDataTable();
            Tables.Add(ApplicationFlags);
        }

        public ApplicationFlagsDataTable ApplicationFlags { get; }

        [Serializable]
        public class ApplicationFlagsDataTable : DataTable, IEnumerable<ApplicationFlagsRow>
        {
            public ApplicationFlagsDataTable()
            {
                TableName = "ApplicationFlags";
                Columns.Add(new DataColumn("FlagName", typeof(string)));
                Columns.Add(new DataColumn("Value_1", typeof(string)));
                InitVars();
            }

            protected ApplicationFlagsDataTable(SerializationInfo info, StreamingContext context) : base(info, context)
            {
                InitVars();
            }

            public DataColumn FlagNameColumn { get; private set; }

            public DataColumn Value_1Column { get; private set; }

            public ApplicationFlagsRow this[int index] => (ApplicationFlagsRow)Rows[index];

            public ApplicationFlagsRow AddApplicationFlagsRow(string flagName, string value1)
            {
                var row = (ApplicationFlagsRow)NewRow();
                row.FlagName = flagName;
                row[Value_1Column] = (object)value1 ?? DBNull.Value;
                Rows.Add(row);
                return row;
            }

            public IEnumerator<ApplicationFlagsRow> GetEnumerator()
            {
                foreach (ApplicationFlagsRow row in Rows)
                {
                    yield return row;
                }
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            protected override DataTable CreateInstance() => new ApplicationFlagsDataTable();

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ApplicationFlagsRow(builder);

            protected override Type GetRowType() => typeof(ApplicationFlagsRow);

            private void InitVars()
            {
                FlagNameColumn = Columns["FlagName"];
                Value_1Column = Columns["Value_1"];
            }
        }

        public class ApplicationFlagsRow : DataRow
        {
            private readonly ApplicationFlagsDataTable table;

            internal ApplicationFlagsRow(DataRowBuilder builder) : base(builder)
            {
                table = (ApplicationFlagsDataTable)Table;
            }

            public string FlagName
            {
                get => (string)this[table.FlagNameColumn];
                set => this[table.FlagNameColumn] = value;
            }

            /// <summary>
            /// Throws StrongTypingException when the value is null; check IsValue_1Null first.
            /// </summary>
            public string Value_1
            {
                get
                {
                    if (IsValue_1Null())
                    {
                        throw new StrongTypingException("The value for column 'Value_1' in table 'ApplicationFlags' is DBNull.", null);
                    }

                    return (string)this[table.Value_1Column];
                }
                set => this[table.Value_1Column] = value;
            }

            public bool IsValue_1Null() => IsNull(table.Value_1Column);
        }
    }
}
