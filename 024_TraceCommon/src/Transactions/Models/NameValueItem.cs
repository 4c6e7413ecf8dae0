/*
 * Pairs a string name with a string value; both start as null.
 */
namespace Trace.Common.Transactions.Models;

public class NameValueItem
{
    public string Name { get; set; }
    public string Value { get; set; }
}
