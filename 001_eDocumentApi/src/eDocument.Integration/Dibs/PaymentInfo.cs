using eDocument.Controls;
using eDocument.Core.Model;
using eDocument.DOM;

namespace eDocument.Integration.Dibs
{
    /// <summary>What a form instance costs: the form's fixed "payment.amount" and the price of each field's value, every item of the repeating containers counted.</summary>
    public static class PaymentInfo
    {
        public static decimal GetAmount(eDoc form, CoreModel model)
        {
            decimal amount = form.Payment?["amount"]?.ToObject<decimal?>() ?? 0m;
            foreach (IField field in FieldSearcher.GetFields(form, model))
                amount += field.Control.GetPrice(field.Value);
            return amount;
        }
    }
}
