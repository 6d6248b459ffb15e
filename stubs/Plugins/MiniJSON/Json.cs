// Stands in for MiniJSON (MiniJSON.Json): parsing and writing handed on to System.Text.Json, giving
// the shapes MiniJSON callers cast to: Dictionary<string, object>, List<object>, long, double, string,
// bool and null. Text that is not JSON gives null, as MiniJSON does.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = Convert(p.Value);
				return dict;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			return JsonSerializer.Serialize(Plain(obj));
		}

		/// <summary>Maps any dictionary to string keys and any list to a list, so System.Text.Json writes them.</summary>
		static object Plain(object obj)
		{
			if (obj is IDictionary d) {
				var dict = new Dictionary<string, object>();
				foreach (DictionaryEntry entry in d) dict[entry.Key.ToString()] = Plain(entry.Value);
				return dict;
			}
			if (obj is IList l) {
				var list = new List<object>();
				foreach (object item in l) list.Add(Plain(item));
				return list;
			}
			return obj;
		}
	}
}
