namespace Trace.Common.Transactions.Faxes.Models
{
    /// <summary>
    /// The data element an audit row of a fax is written against.
    /// </summary>
    public enum DataElement : short
    {
        TranStatus = 1
    }
}
