using UnityEngine;

// Scene 0, the boot scene: PersistentData (kept for the whole game, with its loading, saving and splash
// screens and the rating prompt below it) and CountryDetection. PersistentData.Start loads the menu.
public static class BootScene {
	public static void Build() {
		GameObject root = new GameObject("PersistentData");
		PersistentData data = root.AddComponent<PersistentData>();
		GameData.Fill(data);
		data.guiSplashTexture = Gui(root, "guiSplashTexture", true);
		data.guiLoadingTexture = Gui(root, "guiLoadingTexture", false);
		data.guiSavingTexture = Gui(root, "guiSavingTexture", false);
		GameObject rate = new GameObject("UniRateManager");
		rate.transform.parent = root.transform;
		rate.AddComponent<UniRate>().marketPackageName = "com.example.drift";
		rate.AddComponent<MyUniRateEventHandler>();

		new GameObject("CountryDetection").AddComponent<CountryDetection>();
	}

	static GUITexture Gui(GameObject parent, string name, bool shown) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		g.SetActive(shown);
		return g.AddComponent<GUITexture>();
	}
}
