/*
 * JSON shape of a fetched error report. The attributes bind camelCase names for System.Text.Json,
 * and fields missing from the reply stay null, zero or DateTime.MinValue.
 */
namespace Trace.Common.AutomatedDocumentIndexing {
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization;

    public class ErrorReportGetResponse {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("externalId")]
        public string ExternalId { get; set; }

        [JsonPropertyName("dateRequested")]
        public DateTime DateRequested { get; set; }

        [JsonPropertyName("dateUpdated")]
        public DateTime DateUpdated { get; set; }

        /// <summary>
        /// The tracking number arrives as a string here, while the database methods elsewhere take
        /// it as an int, so callers must convert it.
        /// </summary>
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
