using System;
using System.Data;
using Trace.Common.Data;

namespace Trace.Common.Printers.DataAccess
{
    /// <summary>
    /// Typed table of the printer queries in PrintDataAccess.
    /// </summary>
    public static class PrintDataSet
    {
        public class PrintersDataTable : TypedDataTable<PrintersRow>
        {
            public PrintersDataTable() : base("Printers", b => new PrintersRow(b),
                ("PrinterID", typeof(int)), ("PrinterName", typeof(string)), ("IsValid", typeof(bool)), ("IsRetired", typeof(bool)),
                ("CreatedBy", typeof(string)), ("DateCreated", typeof(DateTime)), ("RetiredBy", typeof(string)), ("DateRetired", typeof(DateTime)))
            {
            }
        }

        public class PrintersRow : TypedDataRow
        {
            internal PrintersRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int PrinterID { get => Get<int>("PrinterID"); set => Set("PrinterID", value); }
            public string PrinterName { get => Get<string>("PrinterName"); set => Set("PrinterName", value); }
            public bool IsValid { get => Get<bool>("IsValid"); set => Set("IsValid", value); }
            public bool IsRetired { get => Get<bool>("IsRetired"); set => Set("IsRetired", value); }
            public string CreatedBy { get => Get<string>("CreatedBy"); set => Set("CreatedBy", value); }
            public DateTime DateCreated { get => Get<DateTime>("DateCreated"); set => Set("DateCreated", value); }
            public string RetiredBy { get => Get<string>("RetiredBy"); set => Set("RetiredBy", value); }
            public DateTime DateRetired { get => Get<DateTime>("DateRetired"); set => Set("DateRetired", value); }
            public bool IsPrinterNameNull() => IsNull("PrinterName");
            public bool IsIsValidNull() => IsNull("IsValid");
            public bool IsIsRetiredNull() => IsNull("IsRetired");
            public bool IsCreatedByNull() => IsNull("CreatedBy");
            public bool IsDateCreatedNull() => IsNull("DateCreated");
            public bool IsRetiredByNull() => IsNull("RetiredBy");
            public bool IsDateRetiredNull() => IsNull("DateRetired");
        }
    }
}
