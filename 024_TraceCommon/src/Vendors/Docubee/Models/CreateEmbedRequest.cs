/*
 * Request models for the two DocubeeApi.CreateEmbed overloads. CreateFieldPlacementEmbedRequest
 * needs Domain, DocumentId and Configuration; Configuration is serialized whole into the payload,
 * so the JsonProperty names on it and on its mapped-data and role items are the exact JSON keys
 * sent. CreateSigningEmbedRequest needs Domain, ProcessId and SignerId, which are copied into the
 * payload one by one, so they carry no attributes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Trace.Common.Vendors.Docubee.Models
{
	public class CreateFieldPlacementConfiguration
	{
		[JsonProperty(PropertyName = "mappedData")]
		public List<CreateFieldPlacementConfigurationMappedData> MappedData { get; set; }

		[JsonProperty(PropertyName = "roles")]
		public List<CreateFieldPlacementConfigurationRole> Roles { get; set; }
	}

	public class CreateFieldPlacementConfigurationMappedData
	{
		[JsonProperty(PropertyName = "id")]
		public string Id { get; set; }

		[JsonProperty(PropertyName = "label")]
		public string Label { get; set; }

		[JsonProperty(PropertyName = "templates")]
		public List<string> Templates { get; set; }
	}

	public class CreateFieldPlacementConfigurationRole
	{
		[JsonProperty(PropertyName = "displayName")]
		public string DisplayName { get; set; }

		[JsonProperty(PropertyName = "formRoleId")]
		public string FormRoleId { get; set; }
	}

	public class CreateSigningEmbedRequest
	{
		public string Domain { get; set; }
		public string ProcessId { get; set; }
		public string SignerId { get; set; }
	}

	public class CreateFieldPlacementEmbedRequest
	{
		public string Domain { get; set; }
		public string DocumentId { get; set; }
		public CreateFieldPlacementConfiguration Configuration { get; set; }
	}
}
