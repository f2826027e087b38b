// Stand-in for UniRate (the app-rating prompt): a singleton; there is no network or store here, so a prompt only asks its listeners and logs, and rating opens the store link.
using UnityEngine;

public class UniRate : MonoBehaviour {
	public delegate bool ShouldUniRatePromptForRatingDelegate();
	public event ShouldUniRatePromptForRatingDelegate ShouldUniRatePromptForRating;

	public string marketPackageName = "";
	static UniRate instance;

	public static UniRate Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(UniRate)) as UniRate;
				if (instance == null) {
					GameObject go = new GameObject("UniRateManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<UniRate>();
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Never shows a prompt, unlike UniRate, which shows one when the network is reachable.
	/// </summary>
	public void PromptIfNetworkAvailable() {
		if (ShouldUniRatePromptForRating != null && !ShouldUniRatePromptForRating()) {
			Debug.Log("UniRate: rating prompt deferred by the game");
			return;
		}
		Debug.Log("UniRate: no network, rating prompt not shown");
	}

	void UniRateUserWantToRate() {
		Application.OpenURL("market://details?id=" + marketPackageName);
	}
}
