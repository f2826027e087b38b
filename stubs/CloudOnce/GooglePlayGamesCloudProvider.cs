// Stand-in for CloudOnce's Google Play provider: signs in a local player at once; its cloud is a local JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Trollpants.CloudOnce.Internal {
	public abstract class CloudServiceSingletonBase<T> where T : class, new() {
		private static T instance;

		public static T Instance {
			get { return instance ?? (instance = new T()); }
		}
	}
}

namespace Trollpants.CloudOnce.Internal.Providers {
	public class GooglePlayGamesCloudProvider : CloudServiceSingletonBase<GooglePlayGamesCloudProvider> {
		public static bool IsGuestUserDefault;

		public event Action OnInitializeComplete;
		public event Action<bool> OnCloudSaveComplete;
		public event Action<bool> OnCloudLoadComplete;
		public event Action<string[]> OnNewCloudValues;

		public bool IsSignedIn { get; private set; }
		public bool CloudSaveEnabled { get; private set; }
		public CloudStorage Storage { get; private set; }

		public GooglePlayGamesCloudProvider() {
			CloudSaveEnabled = true;
			Storage = new CloudStorage(this);
		}

		/// <summary>
		/// Signs in at once and fires OnInitializeComplete before returning, whereas CloudOnce
		/// signs in through Google Play Games and reports completion later.
		/// </summary>
		public void Initialize(bool activateCloudSave) {
			CloudSaveEnabled = activateCloudSave;
			IsSignedIn = true;
			Debug.Log("Signed in as the local player");
			if (OnInitializeComplete != null) OnInitializeComplete();
		}

		public void SignOut() {
			IsSignedIn = false;
		}

		internal void SaveComplete(bool success) {
			if (OnCloudSaveComplete != null) OnCloudSaveComplete(success);
		}

		internal void LoadComplete(string[] changedKeys, bool success) {
			if (changedKeys.Length > 0 && OnNewCloudValues != null) OnNewCloudValues(changedKeys);
			if (OnCloudLoadComplete != null) OnCloudLoadComplete(success);
		}
	}

	public class CloudStorage {
		private readonly GooglePlayGamesCloudProvider provider;

		internal CloudStorage(GooglePlayGamesCloudProvider provider) {
			this.provider = provider;
		}

		private static string FilePath {
			get { return Environment.GetEnvironmentVariable("CLOUDSAVE_PATH") ?? "cloudsave.json"; }
		}

		private static Dictionary<string, string> ReadFile() {
			if (!File.Exists(FilePath)) return new Dictionary<string, string>();
			return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath));
		}

		private bool Available {
			get { return provider.IsSignedIn && provider.CloudSaveEnabled; }
		}

		public void Save() {
			DataManager.SaveToDisk();
			if (!Available) {
				provider.SaveComplete(false);
				return;
			}
			Dictionary<string, string> values = ReadFile();
			foreach (string key in DataManager.Keys) {
				if (DataManager.Has(key)) values[key] = DataManager.Get(key, "");
			}
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
			provider.SaveComplete(true);
		}

		public void Load() {
			if (!Available) {
				provider.LoadComplete(new string[0], false);
				return;
			}
			List<string> changed = new List<string>();
			foreach (KeyValuePair<string, string> pair in ReadFile()) {
				if (!DataManager.Has(pair.Key) || DataManager.Get(pair.Key, "") != pair.Value) {
					DataManager.Set(pair.Key, pair.Value);
					changed.Add(pair.Key);
				}
			}
			if (changed.Count > 0) DataManager.SaveToDisk();
			provider.LoadComplete(changed.ToArray(), true);
		}
	}
}
