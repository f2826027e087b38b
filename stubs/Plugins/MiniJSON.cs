// Stand-in for MiniJSON (Calvin Rien): jsonDecode gives Hashtable/ArrayList/double/string/bool/null, jsonEncode writes them back; System.Text.Json does the reading and writing.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Json;

public class MiniJSON {
	// As MiniJSON: null when the text is not JSON.
	public static object jsonDecode(string json) {
		if (json == null) return null;
		try {
			using (JsonDocument doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
		} catch (JsonException) {
			return null;
		}
	}

	public static string jsonEncode(object json) {
		using (MemoryStream stream = new MemoryStream()) {
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream)) Write(writer, json);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	static object Read(JsonElement e) {
		switch (e.ValueKind) {
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Read(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	static void Write(Utf8JsonWriter writer, object value) {
		if (value == null) {
			writer.WriteNullValue();
		} else if (value is string s) {
			writer.WriteStringValue(s);
		} else if (value is bool b) {
			writer.WriteBooleanValue(b);
		} else if (value is IDictionary dict) {
			writer.WriteStartObject();
			foreach (DictionaryEntry entry in dict) {
				writer.WritePropertyName(entry.Key.ToString());
				Write(writer, entry.Value);
			}
			writer.WriteEndObject();
		} else if (value is IEnumerable items) {
			writer.WriteStartArray();
			foreach (object item in items) Write(writer, item);
			writer.WriteEndArray();
		} else if (value is char || value is Enum) {
			writer.WriteStringValue(value.ToString());
		} else {
			writer.WriteNumberValue(Convert.ToDouble(value));
		}
	}
}
