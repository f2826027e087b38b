// Stand-in for the game's AdMob wrapper GoogleMobileAdsUnity and Google's BannerView/InterstitialAd: no ads here; a shown interstitial is logged and closed on the next frame.
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class GoogleMobileAdsUnity : MonoBehaviour {
	public static BannerView bannerView;
	public static InterstitialAd interstitial;

	InterstitialAd shown;

	public static void RequestBanner() { bannerView = new BannerView(); }
	public static void ShowBanner() { if (bannerView != null) bannerView.Show(); }
	public static void HideBanner() { if (bannerView != null) bannerView.Hide(); }
	public static void DestroyBanner() { if (bannerView != null) bannerView.Destroy(); }
	public static void RequestInterstitial() { interstitial = new InterstitialAd(); }

	// The closing waits a frame, as the real ad closes after Show has returned.
	internal static void CloseLater(InterstitialAd ad) {
		GameObject go = new GameObject("InterstitialAd");
		DontDestroyOnLoad(go);
		go.AddComponent<GoogleMobileAdsUnity>().shown = ad;
	}

	void Update() {
		InterstitialAd ad = shown;
		shown = null;
		Destroy(gameObject);
		if (ad != null) ad.Close();
	}
}

namespace GoogleMobileAds.Api {
	public class BannerView {
		public bool visible;

		public void Show() { visible = true; Debug.Log("Ads: banner shown (no ads here)"); }
		public void Hide() { visible = false; }
		public void Destroy() { visible = false; }
	}

	public class InterstitialAd {
		public event EventHandler<EventArgs> OnAdClosed;
		bool loaded = true;

		public bool IsLoaded() { return loaded; }

		public void Show() {
			Debug.Log("Ads: interstitial shown (no ads here)");
			GoogleMobileAdsUnity.CloseLater(this);
		}

		public void Destroy() { loaded = false; }

		internal void Close() {
			Debug.Log("Ads: interstitial closed");
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}
	}
}
