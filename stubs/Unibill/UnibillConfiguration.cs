// Stand-in for Unibill's inventory configuration: the purchasable items and virtual currencies of unibillInventory.json.
using System.Collections.Generic;
using System.Text.Json;

namespace Unibill {
	public class VirtualCurrency {
		public string currencyId;
		public Dictionary<string, decimal> mappings = new Dictionary<string, decimal>();
	}

	public class UnibillConfiguration {
		internal List<PurchasableItem> AllPurchasableItems = new List<PurchasableItem>();
		private readonly List<VirtualCurrency> currencies = new List<VirtualCurrency>();

		internal UnibillConfiguration(string json) {
			using (JsonDocument doc = JsonDocument.Parse(json)) {
				foreach (JsonElement item in doc.RootElement.GetProperty("items").EnumerateArray()) {
					AllPurchasableItems.Add(new PurchasableItem(item.GetProperty("id").GetString(), item.GetProperty("name").GetString()));
				}
				foreach (JsonElement c in doc.RootElement.GetProperty("currencies").EnumerateArray()) {
					VirtualCurrency currency = new VirtualCurrency { currencyId = c.GetProperty("id").GetString() };
					foreach (JsonProperty m in c.GetProperty("mappings").EnumerateObject()) {
						currency.mappings[m.Name] = m.Value.GetDecimal();
					}
					currencies.Add(currency);
				}
			}
		}

		public VirtualCurrency getCurrency(string id) {
			return currencies.Find(c => c.currencyId == id);
		}
	}
}
