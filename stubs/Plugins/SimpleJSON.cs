// Stand-in for SimpleJSON (Bunny83): JSON.Parse hands the text to System.Text.Json and gives back JSONNode trees read by key, as text.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON {
	public static class JSON {
		public static JSONNode Parse(string text) {
			using (JsonDocument doc = JsonDocument.Parse(text)) return JSONNode.From(doc.RootElement);
		}
	}

	public class JSONNode {
		readonly Dictionary<string, JSONNode> members;
		readonly string value;

		JSONNode(Dictionary<string, JSONNode> members, string value) {
			this.members = members;
			this.value = value;
		}

		internal static JSONNode From(JsonElement e) {
			switch (e.ValueKind) {
				case JsonValueKind.Object:
					Dictionary<string, JSONNode> members = new Dictionary<string, JSONNode>();
					foreach (JsonProperty p in e.EnumerateObject()) members[p.Name] = From(p.Value);
					return new JSONNode(members, "");
				case JsonValueKind.String: return new JSONNode(null, e.GetString());
				case JsonValueKind.Null: return null;
				// A JSON array also lands here and becomes a leaf that holds its raw JSON text,
				// with no elements that can be read. SimpleJSON instead gives a JSONArray, whose
				// elements are read by index.
				default: return new JSONNode(null, e.GetRawText());
			}
		}

		// A missing key gives null, which reads as "" when used as text.
		public JSONNode this[string key] {
			get {
				JSONNode n;
				return members != null && members.TryGetValue(key, out n) ? n : null;
			}
		}

		public string Value { get { return value; } }

		public static implicit operator string(JSONNode node) { return node == null ? "" : node.value; }

		public static bool operator ==(JSONNode a, string b) { return (object)a == null ? b == null || b == "" : a.value == b; }
		public static bool operator !=(JSONNode a, string b) { return !(a == b); }

		public override bool Equals(object obj) { return obj is string s ? this == s : ReferenceEquals(this, obj); }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value; }
	}
}
