/*
 * Checks the menu's refusals and conditions: buying with too little cash, upgrades and
 * customizations that stay locked, tracks and championships that unlock, names that are refused,
 * and how the online and local leaderboards filter, order and page their rows. Each test starts a
 * fresh device with Play.NewDevice and may put scores or kept values in place first. It then
 * drives the menu with text actions through Play.Start and Play.Do, and reads labels, sprites,
 * shown objects and kept values back. Upload puts rows on the online leaderboard that the menu
 * later reads, so it runs before Play.Start.
 */
using System;
using System.Collections.Generic;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;
using UnityEngine;
using Xunit;

// The rules the menu rests on: what may be bought and when, what unlocks, how the leaderboards page and order,
// what is refused; and the country detection.
public class MenuRuleTests {
	/// <summary>
	/// Race opens the track choice and Next moves on from it, so most tests begin with both to
	/// reach the car choice on the first car.
	/// </summary>
	const string Race = "send MenuManager OnRaceClick", Next = "send MenuManager OnNextClick";

	/// <summary>
	/// Drops both the result and any exception, so a failed upload shows only as a row missing from
	/// the leaderboard.
	/// </summary>
	class Ignored : App42CallBack {
		public void OnSuccess(object response) { }
		public void OnException(Exception e) { }
	}

	// A score that another player has put on the online leaderboard.
	internal static void Upload(string player, string track, int score, string time, string country, int vehicle) {
		// The leaderboard rows read these fields: score orders the rows, trackId picks the track,
		// countryCode filters the country view and vehicle picks the car icon (2 gives
		// CarIcon_RX-7 FD in MenuTests).
		Dictionary<string, object> doc = new Dictionary<string, object> {
			{ "playerName", player }, { "trackId", track }, { "trackTime", time }, { "score", score },
			{ "vehicle", vehicle }, { "countryCode", country }, { "appId", "drift-example" } };
		App42API.BuildStorageService().InsertJSONDocument("LEADERBOARD", "leaderboard", doc, new Ignored());
	}

	[Fact]
	public void TooLittleCashForACarOpensTheCoinShop() {
		Play.NewDevice();
		Play.Start(Race, Next, "send MenuManager OnLeftClick", "send MenuManager OnBuyClick");
		Assert.Equal("RX-7 FD", Play.Label("selectionName/Label"));
		Assert.StartsWith("You don't have enough cash to buy this vehicle.", Play.Label("buyLabel"));
		Play.Do("send buyPanel/OkButton OnClick");
		Assert.True(Play.Shown("InAppPurchasePanel"));
		Assert.True(Play.Shown("AdBanner"));
		Assert.Equal("150000", Play.Label("cashLabel"));
		Assert.Null(Play.Kept("vehicle_2"));
		Play.Do("send InAppPurchasePanel/CloseButton OnClick");
		Assert.False(Play.Shown("InAppPurchasePanel"));
	}

	[Fact]
	public void AnUpgradeNeedsThePreviousOnesBought() {
		Play.NewDevice();
		Play.Start(Race, Next, "send MenuManager OnTuningClick", "send MenuManager OnSelectPerformanceClick",
			"send MenuManager OnSelectExhaustPerformanceClick", "send MenuManager OnThumbClick thumbsGrid/referenceEntry2", "send MenuManager OnBuyClick");
		Assert.Equal("Locked\n\nBuy all the previous upgrades to unlock this one\n", Play.Label("buyLabel"));
		Play.Do("send MenuManager OnBuyOkClick");
		Assert.False(Play.Shown("InAppPurchasePanel"));
		Assert.Equal("150000", Play.Label("cashLabel"));
		Assert.Null(Play.Kept("vehicle_0_indexPerfExhaust_1"));
	}

	[Fact]
	public void ACarWithoutTurboIsOfferedATurbocharger() {
		Play.NewDevice();
		Play.Start(Race, Next, "send MenuManager OnTuningClick", "send MenuManager OnSelectPerformanceClick", "send MenuManager OnSelectTurboPerformanceClick");
		Assert.StartsWith("This car is not equipped with a turbocharger", Play.Label("lockedPanel/Label"));
		Play.Do("send MenuManager OnDialogOkClick");
		Assert.StartsWith("Please confirm the purchase of a turbocharger", Play.Label("buyLabel"));
		Play.Do("send MenuManager OnBuyOkClick");
		Assert.Equal("100000", Play.Label("cashLabel"));
		Assert.EndsWith("Yes (0 bar)", Play.Label("carSpecsValues"));
		Assert.Equal("true", Play.Kept("vehicle_0_isTurboAfterMarket_"));
	}

	[Fact]
	public void ACarNotOwnedCannotBeCustomized() {
		Play.NewDevice();
		Play.Start(Race, Next, "send MenuManager OnRightClick", "send MenuManager OnSelectRimsClick");
		Assert.Equal("Locked\n\nBuy this car before applying any customization\n", Play.Label("lockedPanel/Label"));
		Assert.False(Play.Shown("draggablePanel"));
	}

	[Fact]
	public void ALockedTrackBoughtWithCashIsUnlocked() {
		Play.NewDevice();
		Play.Start(Race, "send MenuManager OnLeftClick", Next);
		Assert.StartsWith("Please confirm the purchase of this track", Play.Label("buyLabel"));
		Play.Do("send MenuManager OnBuyOkClick");
		Assert.Equal("110000", Play.Label("cashLabel"));
		Assert.Equal("SelectSelectOnly", Play.Sprite("nextButton"));
		Assert.Equal("true", Play.Kept("track_2"));
		Assert.Equal("0,1,2", CloudVariables.tracksUnlocked);
	}

	[Fact]
	public void ALockedChampionshipNamesTheCupItNeeds() {
		Play.NewDevice();
		Play.Start("send MenuManager OnCareerClick", "send MenuManager OnLeftClick", Next);
		Assert.True(Play.Shown("lockerSprite"));
		Assert.Equal("Locked\n\nYou need the bronze Cup in Rookie Championship\nto unlock Pro Championship", Play.Label("lockedPanel/Label"));
		Assert.Equal("cup_none", Play.Sprite("cupSprite"));
		Play.Do("send lockedPanel/CancelButton OnClick");
		Assert.False(Play.Shown("lockedPanel"));
	}

	[Fact]
	public void AnEmptyNameIsRefused() {
		Play.NewDevice();
		Play.Start("set welcomePlayerName Drift King", "send MenuManager ShowPlayerProfilePanel", "set playerName");
		Assert.Equal("Drift King", Play.Label("welcomePlayerName"));
		Assert.Equal("Drift King", PlayerPrefs.GetString("playerName"));
		Assert.Equal("Drift King", Play.Data.playerName);
	}

	[Fact]
	public void CloudSaveNeedsSignIn() {
		Play.NewDevice();
		Play.Start("send MenuManager OnCloudSaveClick");
		Assert.Equal("\n\nCloud Save Process Failed. Please Try Again Later.", Play.Label("lockedPanel/Label"));
		Assert.False(Play.Object("cloudButton").GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void OptionsLeftWithoutOkAreNotKept() {
		Play.NewDevice();
		Play.Start("set UnitMphChk true");
		Play.Restart();
		Assert.True(Play.Checked("UnitKmhChk"));
		Assert.True(Play.Data.UnitKmh);
	}

	[Fact]
	public void ACompletedCoinPurchaseAddsItsCoinsAndClosesTheShop() {
		Play.NewDevice();
		Play.Start("send MenuManager ShowInAppPurchasePanel");
		Unibiller.RaiseTestPurchaseComplete(Unibiller.AllPurchasableItems[1]);
		Play.Do("wait 0.1");
		Assert.Equal("2150000", Play.Label("cashLabel"));
		Assert.False(Play.Shown("InAppPurchasePanel"));
		Assert.True(CloudVariables.purchaseMade);
	}

	[Fact]
	public void OnlineLeaderboardPagesByFifty() {
		Play.NewDevice();
		for (int i = 1; i <= 52; i++) Upload("Pager" + i, "docks", i, "02:00.000", "NZ", 0);
		Play.Start("send MenuManager ShowPlayerProfilePanel", "send MenuManager OnFlagClick Flag_NZ",
			"send MenuManager ShowAndRenderLeaderboard", "set LeaderboardPanel/leaderboardOnlineCountryChk true");
		Assert.Equal("Pager52", Play.Label("Grid/referenceEntry1/labelUsername"));
		Assert.Equal("Pager3", Play.Label("Grid/referenceEntry50/labelUsername"));
		Play.Do("send MenuManager OnNextPageLeadTrackClick");
		Assert.Equal("51", Play.Label("Grid/referenceEntry1/labelRank"));
		Assert.Equal("Pager2", Play.Label("Grid/referenceEntry1/labelUsername"));
		Assert.Equal("Pager1", Play.Label("Grid/referenceEntry2/labelUsername"));
		Assert.False(Play.Shown("Grid/referenceEntry3"));
		Play.Do("send MenuManager OnPreviousPageLeadTrackClick");
		Assert.Equal("1", Play.Label("Grid/referenceEntry1/labelRank"));
	}

	[Fact]
	public void CountryLeaderboardShowsThePlayersCountryOnly() {
		Play.NewDevice();
		Upload("Hans", "docks", 700000, "01:20.000", "AT", 0);
		Upload("Lena", "docks", 800000, "01:15.000", "CH", 0);
		Play.Start("send MenuManager ShowPlayerProfilePanel", "send MenuManager OnFlagClick Flag_AT",
			"send MenuManager ShowAndRenderLeaderboard", "set LeaderboardPanel/leaderboardOnlineCountryChk true");
		Assert.Equal("AT", Play.Sprite("flagCountry"));
		Assert.Equal("Hans", Play.Label("Grid/referenceEntry1/labelUsername"));
		Assert.Equal("AT", Play.Sprite("Grid/referenceEntry1/SpriteFlag"));
		Assert.False(Play.Shown("Grid/referenceEntry2"));
		// another flag chosen: its country's rows, none here
		Play.Do("send MenuManager OnFlagClick Flag_DE");
		Assert.False(Play.Shown("Grid/referenceEntry1"));
		Assert.Equal("No entries found for this track.", Play.Label("leaderboardError"));
	}

	[Fact]
	public void LocalLeaderboardOrdersTheKeptScoresByPoints() {
		Play.NewDevice();
		string[][] kept = { new[] { "Slow", "300" }, new[] { "Fast", "900" }, new[] { "Other", "999" } };
		for (int i = 0; i < kept.Length; i++) {
			PlayerPrefs.SetString("playerName" + i, kept[i][0]);
			PlayerPrefs.SetString("trackName" + i, i == 2 ? "mountain" : "docks");
			PlayerPrefs.SetString("trackTime" + i, "01:00.000");
			PlayerPrefs.SetInt("trackPoints" + i, int.Parse(kept[i][1]));
			PlayerPrefs.SetString("countryCode" + i, "");
		}
		Play.Start("send MenuManager ShowAndRenderLeaderboard", "set LeaderboardPanel/leaderboardLocalChk true");
		Assert.Equal("Fast", Play.Label("Grid/referenceEntry1/labelUsername"));
		Assert.Equal("900", Play.Label("Grid/referenceEntry1/labelPoints"));
		Assert.Equal("Slow", Play.Label("Grid/referenceEntry2/labelUsername"));
		Assert.Equal("XX", Play.Sprite("Grid/referenceEntry2/SpriteFlag"));
		Assert.False(Play.Shown("Grid/referenceEntry3"));
	}

	[Fact]
	public void ATrackWithoutScoresSaysSoUntilRowsShow() {
		Play.NewDevice();
		Upload("Hans", "docks", 700000, "01:20.000", "AT", 0);
		Play.Start("send MenuManager ShowAndRenderLeaderboard", "send MenuManager OnRightTrackClick");
		Assert.Equal("Mountain Pass", Play.Label("TrackNameLeaderboardLabel"));
		Assert.Equal("No entries found for this track.", Play.Label("leaderboardError"));
		Assert.False(Play.Shown("Grid/referenceEntry1"));
		Play.Do("send MenuManager OnLeftTrackClick");
		Assert.Equal("Hans", Play.Label("Grid/referenceEntry1/labelUsername"));
		Assert.False(Play.Shown("leaderboardError"));
	}

	[Fact]
	public void LocateTakesTheSavedCountry() {
		Play.NewDevice();
		PlayerPrefs.SetString("CountryCode", "jp");
		CountryDetection saved = new GameObject("CountryDetection").AddComponent<CountryDetection>();
		saved.Locate().MoveNext();
		Assert.True(saved.done);
		Assert.Equal("JP", saved.countryCode);
		Assert.Equal("Asia", saved.continentName);
	}
}
