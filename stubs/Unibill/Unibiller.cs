// Stand-in for Unibill's Unibiller (Outlinekit): a billing stand-in that reads the inventory and always answers unpaid.
using System;
using System.Collections.Generic;
using System.IO;
using Unibill;

public enum UnibillState {
	SUCCESS
}

public class PurchasableItem {
	public string Id { get; private set; }
	public string name { get; private set; }

	internal PurchasableItem(string id, string name) {
		Id = id;
		this.name = name;
	}
}

public class PurchaseEvent {
	public PurchasableItem PurchasedItem { get; private set; }
	public string Receipt { get; private set; }

	internal PurchaseEvent(PurchasableItem item, string receipt) {
		PurchasedItem = item;
		Receipt = receipt;
	}
}

public class Unibiller {
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseDeferred;
	public static event Action<bool> onTransactionsRestored;

	public static UnibillConfiguration UnibillConfiguration { get; private set; }
	private static readonly Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();

	public static PurchasableItem[] AllPurchasableItems {
		get { return UnibillConfiguration == null ? new PurchasableItem[0] : UnibillConfiguration.AllPurchasableItems.ToArray(); }
	}

	public static void Initialise(List<PurchasableItem> runtimeItems) {
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", "unibillInventory.json");
		UnibillConfiguration = new UnibillConfiguration(File.ReadAllText(path));
		if (runtimeItems != null) {
			UnibillConfiguration.AllPurchasableItems.AddRange(runtimeItems);
		}
		// Ready is reported at once with SUCCESS; Unibill reports it only after the store has
		// answered, and can report an error state instead.
		if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
	}

	// No store here: every purchase ends unpaid.
	public static void initiatePurchase(PurchasableItem item, string developerPayload) {
		if (onPurchaseFailed != null) onPurchaseFailed(item);
	}

	/// <summary>
	/// Restoring always reports false at once; Unibill reports the store's result.
	/// </summary>
	public static void restoreTransactions() {
		if (onTransactionsRestored != null) onTransactionsRestored(false);
	}

	public static int GetPurchaseCount(PurchasableItem item) {
		int count;
		return purchaseCounts.TryGetValue(item.Id, out count) ? count : 0;
	}

	// For tests only: acts as if the store had completed a purchase of the item.
	public static void RaiseTestPurchaseComplete(PurchasableItem item) {
		purchaseCounts[item.Id] = GetPurchaseCount(item) + 1;
		if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent(item, "test"));
	}
}
