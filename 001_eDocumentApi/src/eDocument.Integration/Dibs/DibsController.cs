using System;
using System.Threading.Tasks;
using eDocument.Model;

namespace eDocument.Integration.Dibs
{
    /// <summary>The DIBS payment service.</summary>
    public class DibsController
    {
        public static Task<bool> IsPaymentOk(string paymentId, Customer customer)
        {
            throw new NotImplementedException();
        }
    }
}
