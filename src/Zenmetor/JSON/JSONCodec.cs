using Newtonsoft.Json;

namespace Zenmetor.JSON
{
	/// <summary>
	/// Turns objects into JSON and back: public fields and properties, lists, dictionaries,
	/// DateTime and enums. A list that holds subclasses of its item type marks itself with
	/// [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)].
	/// </summary>
	public static class JSONCodec
	{
		public static string Encode(object obj, bool pretty = false)
		{
			return JsonConvert.SerializeObject(obj, pretty ? Formatting.Indented : Formatting.None);
		}

		public static T Decode<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
