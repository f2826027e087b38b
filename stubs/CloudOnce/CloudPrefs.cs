// Stand-in for CloudOnce's cloud variables (CloudString, CloudInt, CloudBool): a value under a key, kept by the DataManager.
using System.Globalization;
using Trollpants.CloudOnce.Internal;

namespace Trollpants.CloudOnce.CloudPrefs {
	public class CloudString {
		private readonly string key;
		private readonly string defaultValue;

		/// <summary>
		/// The persistence type is ignored here; in CloudOnce it decides which value wins when
		/// local and cloud data are merged.
		/// </summary>
		public CloudString(string key, PersistenceType persistenceType, string defaultValue = "") {
			this.key = key;
			this.defaultValue = defaultValue;
			DataManager.Register(key);
		}

		public string Value {
			get { return DataManager.Get(key, defaultValue); }
			set { DataManager.Set(key, value); }
		}
	}

	public class CloudInt {
		private readonly string key;
		private readonly int defaultValue;

		public CloudInt(string key, PersistenceType persistenceType, int defaultValue = 0) {
			this.key = key;
			this.defaultValue = defaultValue;
			DataManager.Register(key);
		}

		public int Value {
			get { return DataManager.Has(key) ? int.Parse(DataManager.Get(key, ""), CultureInfo.InvariantCulture) : defaultValue; }
			set { DataManager.Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		}
	}

	public class CloudBool {
		private readonly string key;
		private readonly bool defaultValue;

		public CloudBool(string key, PersistenceType persistenceType, bool defaultValue = false) {
			this.key = key;
			this.defaultValue = defaultValue;
			DataManager.Register(key);
		}

		public bool Value {
			get { return DataManager.Has(key) ? DataManager.Get(key, "") == "true" : defaultValue; }
			set { DataManager.Set(key, value ? "true" : "false"); }
		}
	}
}
