using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace LandaRen.Core.Alarms.DataAccess
{
    /// <summary>
    /// Typed tables of alarm definitions and their parameters, filled from the alarm procedures.
    /// </summary>
    [System.ComponentModel.DesignerCategory("code")]
    public class AlarmsDataSet : DataSet
    {
        public AlarmsDataSet()
        {
            DataSetName = "AlarmsDataSet";
            AlarmDefinitions = new AlarmDefinitionsDataTable();
            AlarmParameters = new AlarmParametersDataTable();
            Tables.Add(AlarmDefinitions);
            Tables.Add(AlarmParameters);
        }

        public AlarmDefinitionsDataTable AlarmDefinitions { get; }

        public AlarmParametersDataTable AlarmParameters { get; }

        [Serializable]
        public class AlarmDefinitionsDataTable : DataTable, IEnumerable<AlarmDefinitionsRow>
        {
            public AlarmDefinitionsDataTable()
            {
                TableName = "AlarmDefinitions";
                Columns.Add("AlarmGuid", typeof(Guid));
                Columns.Add("AlarmType", typeof(int));
                Columns.Add("AlarmID", typeof(string));
                Columns.Add("AlarmSource", typeof(string));
                Columns.Add("AlarmMessage", typeof(string));
                Columns.Add("SQLScript", typeof(string));
                Columns.Add("ThresholdValue", typeof(int));
                Columns.Add("SupportsParameters", typeof(bool));
                Columns.Add("IsActive", typeof(bool));
            }

            protected AlarmDefinitionsDataTable(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }

            public IEnumerator<AlarmDefinitionsRow> GetEnumerator()
            {
                foreach (AlarmDefinitionsRow row in Rows)
                {
                    yield return row;
                }
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            protected override DataTable CreateInstance() => new AlarmDefinitionsDataTable();

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new AlarmDefinitionsRow(builder);

            protected override Type GetRowType() => typeof(AlarmDefinitionsRow);
        }

        public class AlarmDefinitionsRow : DataRow
        {
            internal AlarmDefinitionsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public Guid AlarmGuid => (Guid)this["AlarmGuid"];
            public int AlarmType => (int)this["AlarmType"];
            public string AlarmID => (string)this["AlarmID"];
            public string AlarmSource => (string)this["AlarmSource"];
            public string AlarmMessage => (string)this["AlarmMessage"];
            public string SQLScript => (string)this["SQLScript"];
            public int ThresholdValue => (int)this["ThresholdValue"];
            public bool SupportsParameters => (bool)this["SupportsParameters"];
            public bool IsActive => (bool)this["IsActive"];

            public bool IsAlarmMessageNull() => IsNull("AlarmMessage");
            public bool IsSQLScriptNull() => IsNull("SQLScript");
            public bool IsThresholdValueNull() => IsNull("ThresholdValue");
            public bool IsSupportsParametersNull() => IsNull("SupportsParameters");
            public bool IsIsActiveNull() => IsNull("IsActive");
        }

        [Serializable]
        public class AlarmParametersDataTable : DataTable, IEnumerable<AlarmParametersRow>
        {
            public AlarmParametersDataTable()
            {
                TableName = "AlarmParameters";
                Columns.Add("ParameterID", typeof(Guid));
                Columns.Add("AlarmGuid", typeof(Guid));
                Columns.Add("ParameterName", typeof(string));
                Columns.Add("ParameterValue", typeof(string));
            }

            protected AlarmParametersDataTable(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }

            public IEnumerator<AlarmParametersRow> GetEnumerator()
            {
                foreach (AlarmParametersRow row in Rows)
                {
                    yield return row;
                }
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            protected override DataTable CreateInstance() => new AlarmParametersDataTable();

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new AlarmParametersRow(builder);

            protected override Type GetRowType() => typeof(AlarmParametersRow);
        }

        public class AlarmParametersRow : DataRow
        {
            internal AlarmParametersRow(DataRowBuilder builder) : base(builder)
            {
            }

            public Guid ParameterID => (Guid)this["ParameterID"];
            public Guid AlarmGuid => (Guid)this["AlarmGuid"];
            public string ParameterName => this["ParameterName"] as string;
            public string ParameterValue => this["ParameterValue"] as string;
        }
    }
}
