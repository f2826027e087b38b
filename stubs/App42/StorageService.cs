// Stand-in for App42's StorageService: the JSON document store, kept in a file as the server keeps it (APP42_PATH, else app42.json).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace com.shephertz.app42.paas.sdk.csharp.storage {
	public class Storage {
		public class JSONDocument {
			private readonly string jsonDoc;
			private readonly string createdAt;

			internal JSONDocument(string jsonDoc, string createdAt) {
				this.jsonDoc = jsonDoc;
				this.createdAt = createdAt;
			}

			public string GetJsonDoc() {
				return jsonDoc;
			}

			public string GetCreatedAt() {
				return createdAt;
			}
		}

		private readonly IList<JSONDocument> jsonDocList;

		internal Storage(IList<JSONDocument> jsonDocList) {
			this.jsonDocList = jsonDocList;
		}

		public IList<JSONDocument> GetJsonDocList() {
			return jsonDocList;
		}
	}

	public class StorageService {
		private static string FilePath {
			get { return Environment.GetEnvironmentVariable("APP42_PATH") ?? "app42.json"; }
		}

		// Each collection's documents, as [json, createdAt].
		private static Dictionary<string, List<string[]>> ReadFile() {
			if (!File.Exists(FilePath)) return new Dictionary<string, List<string[]>>();
			return JsonSerializer.Deserialize<Dictionary<string, List<string[]>>>(File.ReadAllText(FilePath));
		}

		private static List<Storage.JSONDocument> Collection(string dbName, string collectionName) {
			List<string[]> docs;
			if (!ReadFile().TryGetValue(dbName + "/" + collectionName, out docs)) return new List<Storage.JSONDocument>();
			return docs.Select(d => new Storage.JSONDocument(d[0], d[1])).ToList();
		}

		public void InsertJSONDocument(string dbName, string collectionName, Dictionary<string, object> json, App42CallBack callBack) {
			// The creation time comes from the local clock at insert; the real App42 service sets
			// createdAt on its server.
			string createdAt = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
			Storage.JSONDocument doc = new Storage.JSONDocument(JsonSerializer.Serialize(json), createdAt);
			Dictionary<string, List<string[]>> collections = ReadFile();
			string name = dbName + "/" + collectionName;
			if (!collections.ContainsKey(name)) collections[name] = new List<string[]>();
			collections[name].Add(new string[] { doc.GetJsonDoc(), createdAt });
			File.WriteAllText(FilePath, JsonSerializer.Serialize(collections));
			if (App42Log.debug) Debug.Log("App42 insert " + dbName + "/" + collectionName + ": " + doc.GetJsonDoc());
			callBack.OnSuccess(new Storage(new List<Storage.JSONDocument> { doc }));
		}

		public void FindDocsWithQueryPagingOrderBy(string dbName, string collectionName, Query query, int max, int offset, string orderByKey, string orderByType, App42CallBack callBack) {
			Comparer<JsonElement> byField = Comparer<JsonElement>.Create((a, b) => CompareField(a, b, orderByKey));
			// The whole collection is read from the file, then filtered, sorted and paged in
			// memory here; the real service does this on its server and returns the results over
			// HTTP.
			var found = Collection(dbName, collectionName).Select(d => (json: JsonSerializer.Deserialize<JsonElement>(d.GetJsonDoc()), doc: d)).Where(x => query.matches(x.json));
			found = orderByType == OrderByType.DESCENDING ? found.OrderByDescending(x => x.json, byField) : found.OrderBy(x => x.json, byField);
			List<Storage.JSONDocument> page = found.Skip(offset).Take(max).Select(x => x.doc).ToList();
			if (App42Log.debug) Debug.Log("App42 find " + dbName + "/" + collectionName + ": " + page.Count + " documents");
			if (page.Count == 0) {
				callBack.OnException(new App42Exception("No document found for the query.", 404, 2608));
			} else {
				callBack.OnSuccess(new Storage(page));
			}
		}

		private static int CompareField(JsonElement a, JsonElement b, string key) {
			JsonElement fa, fb;
			bool hasA = a.TryGetProperty(key, out fa), hasB = b.TryGetProperty(key, out fb);
			if (!hasA || !hasB) return hasA.CompareTo(hasB);
			if (fa.ValueKind == JsonValueKind.Number && fb.ValueKind == JsonValueKind.Number) return fa.GetDouble().CompareTo(fb.GetDouble());
			return string.CompareOrdinal(QueryBuilder.Text(fa), QueryBuilder.Text(fb));
		}
	}
}
