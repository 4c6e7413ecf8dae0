using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Trace.Common.Data
{
    /// <summary>
    /// Base of the typed tables of the Trace data sets. The tables are filled by Merge from the
    /// rows a query returns: a declared column takes the value of the column of that name, and
    /// columns the table does not declare are added as they come.
    /// </summary>
    [Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    public abstract class TypedDataTable<TRow> : DataTable, IEnumerable<TRow> where TRow : DataRow
    {
        private readonly Func<DataRowBuilder, TRow> createRow;

        protected TypedDataTable(string tableName, Func<DataRowBuilder, TRow> createRow, params (string Name, Type Type)[] columns)
        {
            this.createRow = createRow;
            TableName = tableName;
            foreach (var column in columns)
            {
                Columns.Add(new DataColumn(column.Name, column.Type));
            }
        }

        public int Count => Rows.Count;

        public TRow this[int index] => (TRow)Rows[index];

        public TRow NewTypedRow() => (TRow)NewRow();

        public IEnumerator<TRow> GetEnumerator()
        {
            foreach (TRow row in Rows)
            {
                yield return row;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        protected override DataTable CreateInstance() => (DataTable)Activator.CreateInstance(GetType());

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => createRow(builder);

        protected override Type GetRowType() => typeof(TRow);
    }

    /// <summary>
    /// Row of the typed tables. Reading a null column throws StrongTypingException, so callers
    /// check the row's IsXxxNull method first. Tables whose rows are only handed on use it as is.
    /// </summary>
    public class TypedDataRow : DataRow
    {
        public TypedDataRow(DataRowBuilder builder) : base(builder)
        {
        }

        protected T Get<T>(string column)
        {
            if (IsNull(column))
            {
                throw new StrongTypingException($"The value for column '{column}' in table '{Table.TableName}' is DBNull.", null);
            }

            return (T)this[column];
        }

        protected void Set(string column, object value) => this[column] = value ?? DBNull.Value;
    }
}
