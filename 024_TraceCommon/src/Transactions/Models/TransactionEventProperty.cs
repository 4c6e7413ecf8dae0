using System.Collections.Generic;
using Newtonsoft.Json;

namespace Trace.Common.Transactions.Models
{
    /// <summary>
    /// A row of TransactionEventProperties: one set of typed values of a rule, kept in
    /// PropertyValue as a JSON list of {"PropertyType", "PropertyValue"} items, e.g.
    /// [{"PropertyType":"DNIS","PropertyValue":"5551234"},{"PropertyType":"FaxNumber","PropertyValue":"5559876"}].
    /// </summary>
    public class TransactionEventProperty
    {
        public int TransactionEventPropertyID { get; set; }
        public int TransactionEventRuleID { get; set; }
        public string PropertyValue { get; set; }

        /// <summary>
        /// The items of PropertyValue; a blank value gives an empty bag.
        /// </summary>
        public TransactionEventPropertyBag GetPropertyBag()
        {
            return new TransactionEventPropertyBag
            {
                Properties = string.IsNullOrWhiteSpace(PropertyValue)
                    ? new List<TransactionEventPropertyBagItem>()
                    : JsonConvert.DeserializeObject<List<TransactionEventPropertyBagItem>>(PropertyValue)
            };
        }
    }

    public class TransactionEventPropertyBag
    {
        public List<TransactionEventPropertyBagItem> Properties { get; set; }
    }
}
