/*
 * JSON shape returned when an error report is created. System.Text.Json maps each camelCase name
 * onto a property through its attribute, and absent fields keep their defaults (null, zero,
 * DateTime.MinValue).
 */
namespace Trace.Common.AutomatedDocumentIndexing {
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using LandaRen.Core.Utilities;

    public class ErrorReportCreateResponse {
        /// <summary>
        /// This is the only field beyond those of ErrorReportGetResponse. It holds the address the
        /// reply supplies for sending the report's content.
        /// </summary>
        [JsonPropertyName("uploadUrl")]
        public string UploadUrl { get; set; }

        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("externalId")]
        public string ExternalId { get; set; }

        [JsonPropertyName("dateRequested")]
        public DateTime DateRequested { get; set; }

        [JsonPropertyName("dateUpdated")]
        public DateTime DateUpdated { get; set; }

        [JsonPropertyName("trackingNumber")]
        public string TrackingNumber { get; set; }

        [JsonPropertyName("requestedByUserId")]
        public string RequestedByUserId { get; set; }

        [JsonPropertyName("pageNumber")]
        public int PageNumber { get; set; }

        [JsonPropertyName("accountId")]
        public string AccountId { get; set; }

        [JsonPropertyName("status")]
        public string Status { get; set; }
    }
}
