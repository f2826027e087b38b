// Stand-in for CodeStage Anti-Cheat Toolkit's PlayerPrefsObscured: values kept in PlayerPrefs under "obscured." + key, as text XOR-ed with a key and base64-encoded.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat {
	public static class PlayerPrefsObscured {
		const string Prefix = "obscured.";
		const byte Key = 0x5A;

		public static bool HasKey(string key) { return PlayerPrefs.HasKey(Prefix + key); }
		public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(Prefix + key); }
		public static void Save() { PlayerPrefs.Save(); }

		public static void SetString(string key, string value) {
			PlayerPrefs.SetString(Prefix + key, Convert.ToBase64String(Flip(Encoding.UTF8.GetBytes(value ?? ""))));
		}

		public static string GetString(string key, string defaultValue = "") {
			if (!HasKey(key)) return defaultValue;
			return Encoding.UTF8.GetString(Flip(Convert.FromBase64String(PlayerPrefs.GetString(Prefix + key))));
		}

		public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }

		public static int GetInt(string key, int defaultValue = 0) {
			int v;
			return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", CultureInfo.InvariantCulture)); }

		public static float GetFloat(string key, float defaultValue = 0f) {
			float v;
			return float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		static byte[] Flip(byte[] bytes) {
			for (int i = 0; i < bytes.Length; i++) bytes[i] ^= Key;
			return bytes;
		}
	}
}
