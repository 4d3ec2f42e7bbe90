/*
 * Holds one manifest entry; other code can only set its values, which the serializer still reads
 * through their JsonProperty attributes.
 */
using Newtonsoft.Json;

namespace EltaTo.Models
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ManifestItem
	{
		public ManifestItem() { }

		[JsonProperty("url")]
		public string Url { set; private get; }

		[JsonProperty("contentType")]
		public string ContentType { set; private get; }

		[JsonProperty("data")]
		public string Data { set; private get; }

		[JsonProperty("absoluteUrl")]
		public string AbsoluteUrl { set; private get; }
	}
}
