using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using eDocument.Model;
using eDocument.Server.Common;
using Newtonsoft.Json.Linq;

namespace eDocument.Integration.Dibs
{
    /// <summary>
    /// The DIBS (Nets Easy) payment API at the address of the settings, with the secret key of the customer's
    /// "netsEasy" properties.
    /// </summary>
    public class DibsController
    {
        /// <summary>
        /// Whether the payment holds money: charged and not refunded, or reserved and not cancelled. False when DIBS
        /// does not know the payment; other failures throw, so that nothing is given up on a passing fault.
        /// </summary>
        public static async Task<bool> IsPaymentOk(string paymentId, Customer customer)
        {
            JObject properties = customer.JsonProperties != null ? JObject.Parse(customer.JsonProperties) : null;
            string secretKey = properties?["netsEasy"]?["secretKey"]?.ToString();
            if (string.IsNullOrWhiteSpace(secretKey))
                throw new InvalidOperationException($"The customer {customer.Username} has no netsEasy secretKey.");

            using var client = new HttpClient { BaseAddress = new Uri(ServerConfigurationSettings.Instance.DibsUrl) };
            using var request = new HttpRequestMessage(HttpMethod.Get, "v1/payments/" + Uri.EscapeDataString(paymentId));
            request.Headers.TryAddWithoutValidation("Authorization", secretKey);
            using HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.NotFound)
                return false;
            response.EnsureSuccessStatusCode();

            JToken summary = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false))["payment"]?["summary"];
            decimal Amount(string name) => summary?[name]?.Value<decimal?>() ?? 0;
            return Amount("chargedAmount") > 0
                ? Amount("chargedAmount") > Amount("refundedAmount")
                : Amount("reservedAmount") > Amount("cancelledAmount");
        }
    }
}
