/*
 * JSON shape of a fetched training request. Its fields and names match ErrorReportGetResponse
 * exactly, and each camelCase name is bound through an attribute.
 */
namespace Trace.Common.AutomatedDocumentIndexing {
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using LandaRen.Core.Utilities;

    public class TrainingRequestGetResponse {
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

        /// <summary>
        /// A page number missing from the JSON deserializes as 0.
        /// </summary>
        [JsonPropertyName("pageNumber")]
        public int PageNumber { get; set; }

        [JsonPropertyName("accountId")]
        public string AccountId { get; set; }

        [JsonPropertyName("status")]
        public string Status { get; set; }
    }
}
