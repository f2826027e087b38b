// Stand-in for CloudOnce's DataManager: the device copy of the cloud values, kept in PlayerPrefs under "CloudOnce." + key.
using System.Collections.Generic;
using UnityEngine;

namespace Trollpants.CloudOnce.Internal {
	public static class DataManager {
		private const string prefix = "CloudOnce.";
		private static readonly HashSet<string> keys = new HashSet<string>();

		internal static IEnumerable<string> Keys {
			get { return keys; }
		}

		internal static void Register(string key) {
			keys.Add(key);
		}

		internal static bool Has(string key) {
			return PlayerPrefs.HasKey(prefix + key);
		}

		internal static string Get(string key, string defaultValue) {
			keys.Add(key);
			return PlayerPrefs.GetString(prefix + key, defaultValue);
		}

		internal static void Set(string key, string value) {
			keys.Add(key);
			PlayerPrefs.SetString(prefix + key, value);
		}

		public static void SaveToDisk() {
			PlayerPrefs.Save();
		}
	}
}
