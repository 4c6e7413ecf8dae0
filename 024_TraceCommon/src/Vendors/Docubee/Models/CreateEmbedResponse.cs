/*
 * Reads the url returned by either CreateEmbed call; FieldPlacementTemplates holds two template
 * name strings.
 */
using Newtonsoft.Json;

namespace Trace.Common.Vendors.Docubee.Models
{
	public class CreateEmbedResponse
	{
		[JsonProperty(PropertyName = "url")]
		public string Url { get; set; }
	}

	public static class FieldPlacementTemplates
	{
		public static string TEXT = "TextTemplate";
		public static string DATE = "DateTemplate";
	}
}
