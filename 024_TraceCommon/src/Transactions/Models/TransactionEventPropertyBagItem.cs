/*
 * String type and value pair for a transaction event's property bag; the constructor sets both,
 * and the public setters still allow later changes.
 */
namespace Trace.Common.Transactions.Models;

public class TransactionEventPropertyBagItem
{
    public TransactionEventPropertyBagItem(string propertyType, string propertyValue) {
        PropertyType = propertyType;
        PropertyValue = propertyValue;
    }

    public string PropertyType { get; set; }
    public string PropertyValue { get; set; }
}
