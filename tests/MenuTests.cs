/*
 * Plays the garage menu end to end: the first run after boot, moving an old local save into cloud
 * variables, options, the profile and flag, car and track choice, and buying cars, upgrades and
 * paint. It also covers handling and gear tuning, career medals, leaderboards, a full race and the
 * shop. Each test starts from Play.NewDevice, or Racing.NewDevice for the race, and may seed kept
 * values before Play.Start; Play.NewPhone stands for another phone that the cloud save should
 * reach. Actions are text: send calls a method on a named object, set moves a control, key presses
 * a key and wait lets time pass. Play.Restart runs the menu again on the same device, so only what
 * was kept survives it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Trollpants.CloudOnce;
using Trollpants.CloudOnce.CloudPrefs;
using UnityEngine;
using Xunit;

// The garage menu from the start (boot scene, menu scene), played with the actions the start reads.
public class MenuTests {
	/// <summary>
	/// Escape backs out of the open panel; from the initial menu it opens the exit panel (see
	/// ShopLinksAndDialogs).
	/// </summary>
	const string Race = "send MenuManager OnRaceClick", Next = "send MenuManager OnNextClick", Escape = "key Escape";

	[Fact]
	public void OldLocalSaveMovesToTheCloudAndLaterRunsLoadTheCloud() {
		Play.NewDevice();
		Play.Seed("cash", "5000");
		Play.Seed("vehicle_1", "true");
		Play.Start();
		Assert.Equal(1, Application.loadedLevel);
		string name = Play.Label("welcomePlayerName");
		Assert.Matches(new Regex("^Drifter_[0-9]+$"), name);
		Assert.Equal("5000", Play.Label("cashLabel"));
		Assert.Equal(5000, CloudVariables.cash);

		Play.Restart("send MenuManager ShowPlayerProfilePanel");
		Assert.Equal(name, Play.Label("welcomePlayerName"));
		Assert.Equal("5000", Play.Label("cashLabel"));
		Assert.Equal("2/3", Play.Label("vehiclesUnlockedLabel"));

		// a first run that saved nothing: the next one starts with the starting cash too
		Play.NewDevice();
		Play.Start();
		// With nothing seeded and nothing bought, cash after the restart must still be the
		// starting 150000 rather than zero.
		Play.Restart();
		Assert.Equal("150000", Play.Label("cashLabel"));
	}

	[Fact]
	public void OptionsAreKeptAndApplied() {
		// OK is what keeps the options. The 0.3 volume is applied at once to the intro music, and
		// after the restart to the loop music. Mph also shows the Supra's 440 Nm as 325 ft lb (440
		// × 0.7376 ≈ 324.5).
		Play.NewDevice();
		Play.Start("set UnitMphChk true", "set musicVolumeSld 0.3", "set showGhostOffChk true", "send OptionsOkButton OnClick");
		Assert.Equal(0.3f, Play.Object("menuMusicIntro").GetComponent<AudioSource>().volume, 3);

		Play.Restart(Race, Next, "send MenuManager OnRightClick");
		Assert.True(Play.Checked("UnitMphChk"));
		Assert.False(Play.Data.showGhost);
		Assert.Equal(0.3f, Play.Object("menuMusicLoop").GetComponent<AudioSource>().volume, 3);
		Assert.Contains("325 ft lb at 4000 RPM", Play.Label("carSpecsValues"));
	}

	[Fact]
	public void SignInSaveToTheCloudAndLoadOnAnotherPhone() {
		// Signing in swaps the button sprite to sign-out and enables the cloud button, and the
		// save carries the new name.
		Play.NewDevice();
		Play.Start("send MenuManager OnSignButtonClick");
		Assert.Equal("GoogleSignOutButton", Play.Sprite("googleSigninSignOutSprite"));
		Assert.True(Play.Object("cloudButton").GetComponent<UIButton>().isEnabled);
		Play.Do("set welcomePlayerName Cloud Rider", "send MenuManager OnCloudSaveClick");
		Assert.Contains("Cloud Save Process Completed Successfully.", Play.Label("lockedPanel/Label"));
		// the first car as an earlier version saved it, with one track
		CloudString car = new CloudString("Vehicle0", PersistenceType.Latest);
		Vehicle older = Vehicle.Deserialize(car.Value);
		// Keeps only the first track result and writes the storage, so the load below must accept
		// a car with a shorter track list.
		older.tracksBestResult = older.tracksBestResult.Take(1).ToArray();
		car.Value = Vehicle.Serialize(older);
		Cloud.Provider.Storage.Save();

		// The new phone starts signed out; signing in and loading bring back the saved name.
		Play.NewPhone();
		Play.Start();
		Assert.Equal("GoogleSignInButton", Play.Sprite("googleSigninSignOutSprite"));
		Play.Do("send MenuManager OnSignButtonClick", "send MenuManager OnCloudLoadClick");
		Assert.Contains("New Data Received From Cloud.", Play.Label("lockedPanel/Label"));
		Assert.Equal("Cloud Rider", Play.Label("welcomePlayerName"));
	}

	[Fact]
	public void TheChosenFlagIsShownAndKept() {
		// The chosen flag shows in both the profile and the welcome panel and is kept as
		// CountryCode. After a restart, CountryDetection reads it and gives the continent.
		Play.NewDevice();
		Play.Start("send MenuManager ShowPlayerProfilePanel", "send MenuManager OnFlagClick Flag_JP");
		Assert.Equal("JP", Play.Sprite("flagProfile"));
		Assert.Equal("JP", Play.Sprite("flagWelcome"));
		Assert.Equal("JP", PlayerPrefs.GetString("CountryCode"));

		Play.Restart();
		Assert.Equal("JP", Play.Sprite("flagWelcome"));
		Assert.Equal("Asia", Object.FindObjectOfType(typeof(CountryDetection)) is CountryDetection c ? c.continentName : null);
	}

	[Fact]
	public void ProfileShowsThePlayerAndTakesANewName() {
		// A new device owns 1 of 3 cars, 2 of 3 tracks and 1 of 2 championships, with 150000 cash
		// and no points. A name set in the profile reaches the label, PlayerPrefs and the cloud
		// variable.
		Play.NewDevice();
		Play.Start("send MenuManager ShowPlayerProfilePanel");
		Assert.Equal("150000", Play.Label("PlayerProfilePanel/cash"));
		Assert.Equal("0", Play.Label("PlayerProfilePanel/totalPoints"));
		Assert.Equal("1/3", Play.Label("vehiclesUnlockedLabel"));
		Assert.Equal("2/3", Play.Label("tracksUnlockedLabel"));
		Assert.Equal("1/2", Play.Label("champsUnlockedLabel"));
		Assert.Equal("Locker", Play.Sprite("carsGrid/referenceEntry2/locker"));

		Play.Do("set playerName Sideways Sam");
		Assert.Equal("Sideways Sam", Play.Label("welcomePlayerName"));
		Assert.Equal("Sideways Sam", PlayerPrefs.GetString("playerName"));
		Assert.Equal("Sideways Sam", CloudVariables.playerName);
	}

	[Fact]
	public void CarChoiceShowsNameCostSpecsAndCharts() {
		// The first car's specs are one line per field, ending in No for turbo. The Supra costs
		// 60000, so the next button becomes buy. Its torque chart labels run from 880 NM, twice
		// the 440 Nm peak, down in steps of 220, and the chart texture holds both red and green
		// pixels.
		Play.NewDevice();
		Play.Start(Race, Next);
		Assert.Equal("Silvia S15", Play.Label("selectionName/Label"));
		Assert.Equal("Front Engine\nRWD \n2.0L SR20DE I4\n250 HP at 6400 RPM\n275 Nm at 4800 RPM\n5\n0.4 secs \n1250 Kg \nNo", Play.Label("carSpecsValues"));

		Play.Do("send MenuManager OnRightClick");
		Assert.Equal("Supra MK4", Play.Label("selectionName/Label"));
		Assert.Equal("60000", Play.Label("selectionNameCost/Label"));
		Assert.Equal("buyIcon", Play.Sprite("nextButton"));
		Assert.Contains("330 HP at 5600 RPM\n440 Nm at 4000 RPM\n6\n", Play.Label("carSpecsValues"));
		Assert.EndsWith("Yes (0.8 bar)", Play.Label("carSpecsValues"));

		Play.Do("send MenuManager OnCarDrop", "send MenuManager OnSelectPerformanceClick");
		Assert.Equal("880 NM\n660 NM\n440 NM\n220 NM\n0 NM", Play.Label("torqueLabel"));
		Color[] chart = Play.Menu.gridTexture.GetPixels();
		Assert.Contains(Color.red, chart);
		Assert.Contains(Color.green, chart);
	}

	[Fact]
	public void BuyingACarWithCash() {
		// Cancel closes the buy panel and spends nothing. OK then takes 60000 of the 150000,
		// leaving 90000, turns the button to GO, and keeps vehicle_1 and the new cash.
		Play.NewDevice();
		Play.Start(Race, Next, "send MenuManager OnRightClick", "send MenuManager OnBuyClick");
		Assert.StartsWith("Please confirm the purchase of this vehicle", Play.Label("buyLabel"));
		Assert.EndsWith("Your current cash: 150000$\nItem cost: 60000$", Play.Label("buyLabel"));
		Play.Do("send buyPanel/CancelButton OnClick");
		Assert.False(Play.Shown("buyPanel"));
		Assert.Equal("150000", Play.Label("cashLabel"));

		Play.Do("send MenuManager OnBuyClick", "send buyPanel/OkButton OnClick");
		Assert.Equal("90000", Play.Label("cashLabel"));
		Assert.Equal("GO_button", Play.Sprite("nextButton"));
		Assert.False(Play.Shown("buyPanel"));
		Assert.Equal("true", Play.Kept("vehicle_1"));
		Assert.Equal("90000", Play.Kept("cash"));
	}

	[Fact]
	public void EngineUpgradeBoughtRaisesThePower() {
		// Engine stage 1 costs 10000 and adds 25 HP (250 to 275). After buying it, cash is 140000,
		// the first thumb turns gold and stage 2 lights. On leaving tuning, torque reads 302 Nm,
		// which matches 275 × 1.1 = 302.5 shown as 302.
		Play.NewDevice();
		Play.Start(Race, Next, "send MenuManager OnTuningClick", "send MenuManager OnSelectPerformanceClick", "send MenuManager OnSelectEnginePerformanceClick");
		Assert.Equal("Engine Stage 1", Play.Label("selectionName/Label"));
		Assert.Equal("10000", Play.Label("selectionNameCost/Label"));
		Assert.Equal("Stages_00", Play.Sprite("thumbsGrid/referenceEntry1/stage"));
		Assert.Equal("Stages_B_01", Play.Sprite("thumbsGrid/referenceEntry2/stage"));
		Assert.Contains("275 HP (+25 HP)", Play.Label("carSpecsValues"));

		Play.Do("send MenuManager OnBuyClick", "send MenuManager OnBuyOkClick");
		Assert.Equal("140000", Play.Label("cashLabel"));
		Assert.Equal("Button_Stage_Gold", Play.Sprite("referenceEntry1/thumbs/thumb0"));
		Assert.Equal("Stages_01", Play.Sprite("thumbsGrid/referenceEntry2/stage"));
		Assert.Equal("true", Play.Kept("vehicle_0_indexPerfEngine_0"));

		Play.Do(Escape);
		Assert.Contains("\n275 HP at 6400 RPM\n302 Nm at 4800 RPM\n", Play.Label("carSpecsValues"));
	}

	[Fact]
	public void HandlingTuningIsShownAndKeptPerCar() {
		// Slider positions map to shown values: front 0.8 gives -2.4°, rear 0.25 gives -0.2°,
		// steering 1 gives 44° and weight 0.6 gives 46:54. After three Escapes and a restart, the
		// first car still holds these settings and the race tyre at index 1.
		Play.NewDevice();
		Play.Start(Race, Next, "send MenuManager OnTuningClick", "send MenuManager OnSelectHandlingClick",
			"send MenuManager OnSelectCamberClick", "set frontCamberSlider 0.8", "set rearCamberSlider 0.25");
		Assert.Equal("-2.4°", Play.Label("frontCamberValue"));
		Assert.Equal("-0.2°", Play.Label("rearCamberValue"));
		Play.Do("send MenuManager OnSelectSteeringAngleClick", "set steeringAngleSlider 1");
		Assert.Equal("44°", Play.Label("steeringAngleValue"));
		Play.Do("send MenuManager OnSelectWeightDistrClick", "set weightDistrSlider 0.6");
		Assert.Equal("46:54", Play.Label("WeightDistrValue"));
		Play.Do("send MenuManager OnSelectTireTypeClick", "send MenuManager OnRaceTireClick", Escape, Escape, Escape);

		Play.Restart(Race, Next, "send MenuManager OnTuningClick", "send MenuManager OnSelectHandlingClick", "send MenuManager OnSelectCamberClick");
		Assert.Equal("-2.4°", Play.Label("frontCamberValue"));
		Assert.Equal(1, Play.Data.vehicles[0].customizations.selectedTireTypeIndex);
		Assert.Equal(0.6f, Play.Data.vehicles[0].customizations.selectedWeightDistrFactor, 3);
	}

	[Fact]
	public void GearRatiosAreShownChangedAndReset() {
		// The first car has five gears, so the sixth slider is hidden; the defaults are 3.3 for
		// first, 0.8 for fifth and 4.1 for the final ratio. Slider 0.8 gives first gear 4.1 and
		// slider 0.5 gives a final ratio of 3. The change survives a restart, and reset puts both
		// back.
		Play.NewDevice();
		Play.Start(Race, Next, "send MenuManager OnTuningClick", "send MenuManager OnSelectTransmissionClick", "send MenuManager OnSelectGearRatiosClick");
		Assert.Equal("3.3", Play.Label("gear1Slider/valueLabel"));
		Assert.Equal("0.8", Play.Label("gear5Slider/valueLabel"));
		Assert.False(Play.Object("gear6Slider").activeSelf);
		Assert.Equal("4.1", Play.Label("finalRatioSlider/valueLabel"));

		Play.Do("set gear1Slider 0.8", "set finalRatioSlider 0.5");
		Assert.Equal("4.1", Play.Label("gear1Slider/valueLabel"));
		Assert.Equal("3", Play.Label("finalRatioSlider/valueLabel"));
		Assert.EndsWith("7500 RPM", Play.Label("RPMLabelGears"));
		Play.Do(Escape, Escape, Escape);

		Play.Restart(Race, Next, "send MenuManager OnTuningClick", "send MenuManager OnSelectTransmissionClick", "send MenuManager OnSelectGearRatiosClick");
		Assert.Equal("4.1", Play.Label("gear1Slider/valueLabel"));
		Play.Do("send MenuManager OnResetGearRatiosClick");
		Assert.Equal("3.3", Play.Label("gear1Slider/valueLabel"));
		Assert.Equal("4.1", Play.Label("finalRatioSlider/valueLabel"));
	}

	[Fact]
	public void BodyColorBoughtPaintsTheCar() {
		// The first colour is owned and the second, at 3000, is not. Buying it leaves 147000,
		// marks it owned, keeps its key and paints the garage car's body material blue.
		Play.NewDevice();
		Play.Start(Race, Next, "send MenuManager OnCustomizationClick", "send MenuManager OnSelectBodyColorClick");
		Assert.Equal("Racing Red", Play.Label("selectionName/Label"));
		Assert.True(Play.Shown("thumbsGrid/referenceEntry1/owned"));
		Assert.False(Play.Shown("thumbsGrid/referenceEntry2/owned"));

		Play.Do("send MenuManager OnThumbClick thumbsGrid/referenceEntry2");
		Assert.Equal("Midnight Blue", Play.Label("selectionName/Label"));
		Assert.Equal("3000", Play.Label("selectionNameCost/Label"));
		Play.Do("send MenuManager OnBuyClick", "send MenuManager OnBuyOkClick");
		Assert.Equal("147000", Play.Label("cashLabel"));
		Assert.True(Play.Shown("thumbsGrid/referenceEntry2/owned"));
		Assert.Equal("true", Play.Kept("vehicle_0_indexBodyColor_1"));
		Material body = Play.Object("Silvia S15_Garage(Clone)/Body").GetComponent<MeshRenderer>().sharedMaterials[0];
		Assert.Equal(Color.blue, body.GetColor("_Color"));
	}

	[Fact]
	public void TrackAndRaceModeChosenThenTheRaceLoads() {
		// Left steps from the training track to Mountain Pass (40000 and not owned, so the button
		// is buy) and then on to Docks; the race mode tick is kept at once. Two Nexts pass the car
		// choice and load level 3, where the menu is gone and Docks is selected track 1 in time
		// attack.
		Play.NewDevice();
		Play.Start(Race);
		Assert.Equal("Track_Training", Play.Sprite("tracksPanel/trackSprite"));
		Assert.False(Play.Shown("RaceModes"));
		Play.Do("send MenuManager OnLeftClick");
		Assert.Equal("Track_Mountain", Play.Sprite("tracksPanel/trackSprite"));
		Assert.Equal("40000", Play.Label("selectionNameCost/Label"));
		Assert.Equal("buyIcon", Play.Sprite("nextButton"));

		Play.Do("send MenuManager OnLeftClick", "set timeAttackRaceChk true");
		Assert.Equal("Track_Docks", Play.Sprite("tracksPanel/trackSprite"));
		Assert.Equal("timeAttackRace", PlayerPrefs.GetString("raceMode"));
		Play.Do(Next, Next);
		Assert.Equal(3, Application.loadedLevel);
		Assert.Null(Object.FindObjectOfType(typeof(MenuManager)));
		Assert.Equal(1, Play.Data.selectedTrack);
		Assert.Equal(RaceMode.timeAttackRace, Play.Data.raceMode);
	}

	[Fact]
	public void CareerShowsMedalsAndUnlocksTheNextChampionship() {
		Play.NewDevice();
		Play.Seed("maxPoints_rookie_docks", "65000");
		Play.Seed("maxPoints_rookie_mountain", "30000");
		Play.Start("send MenuManager OnCareerClick");
		Assert.Equal("Rookie Championship", Play.Label("championshipName"));
		Assert.Equal("medal_gold", Play.Sprite("championshipGrid/referenceEntry1/medalSprite"));
		Assert.Equal("medal_bronze", Play.Sprite("championshipGrid/referenceEntry2/medalSprite"));
		Assert.Equal("cup_bronze", Play.Sprite("cupSprite"));
		Assert.Equal("Best Result: 65000 pts", Play.Label("bestResultLabel"));

		Play.Do("send MenuManager OnSelectChampionshipRaceClick referenceEntry2/trackSprite");
		Assert.Equal("Best Result: 30000 pts", Play.Label("bestResultLabel"));
		Play.Do("send MenuManager OnRightClick");
		Assert.Equal("Pro Championship", Play.Label("championshipName"));
		Assert.False(Play.Shown("lockerSprite"));
		Assert.Equal("false", Play.Kept("championship_1_locked"));
		Play.Do(Next);
		Assert.Equal("Silvia S15", Play.Label("selectionName/Label"));
	}

	[Fact]
	public void OnlineLeaderboardRowsOfOtherPlayers() {
		Play.NewDevice();
		MenuRuleTests.Upload("Kenji", "docks", 900000, "01:10.200", "JP", 1);
		MenuRuleTests.Upload("Greta", "docks", 950000, "01:09.900", "DE", 2);
		Play.Start("send MenuManager ShowAndRenderLeaderboard");
		Assert.Equal("Harbor Docks", Play.Label("TrackNameLeaderboardLabel"));
		Assert.True(Play.Checked("leaderboardOnlineWorldChk"));
		int greta = Enumerable.Range(1, 50).First(i => Play.Label("Grid/referenceEntry" + i + "/labelUsername") == "Greta");
		int kenji = Enumerable.Range(1, 50).First(i => Play.Label("Grid/referenceEntry" + i + "/labelUsername") == "Kenji");
		Assert.True(greta < kenji);
		string row = "Grid/referenceEntry" + greta + "/";
		Assert.Equal(greta.ToString(), Play.Label(row + "labelRank"));
		Assert.Equal("950000", Play.Label(row + "labelPoints"));
		Assert.Equal("01:09.900", Play.Label(row + "labelTime"));
		Assert.Equal("CarIcon_RX-7 FD", Play.Sprite(row + "spriteCar"));
		Assert.Equal("DE", Play.Sprite(row + "SpriteFlag"));
		Assert.Matches(new Regex("^[0-9]{2}-[0-9]{2}-[0-9]{4}$"), Play.Label(row + "labelDate"));
	}

	[Fact]
	public void ARaceScoreIsSubmittedAndKeptWithTheEarlierOnes() {
		// An earlier local score with a name, track and time but no points is kept before the
		// race.
		Racing.NewDevice();
		foreach (string[] kept in new[] { new[] { "playerName0", "Earlier" }, new[] { "trackName0", "docks" }, new[] { "trackTime0", "01:30.000" }, new[] { "countryCode0", "" } })
			PlayerPrefs.SetString(kept[0], kept[1]);
		Play.Start("set welcomePlayerName Racer", "send MenuManager OnCareerClick", Next, Next, "wait 5.5");	// a career race: no leaderboard on the way back
		// Drives to the start point and then two laps. After the results wait, the main menu
		// button and Next lead back to the car choice.
		Play.Do("drive 100 0 1", "enter StartPoint", "drive 80 30 2", "drive 80 -30 2", "drive 80 0 2");
		Play.Do(Racing.Lap);
		Play.Do(Racing.Lap);
		Play.Do("wait 8", "send StatsMainMenuButton OnClick", "wait 1", Next);
		Assert.Equal("Silvia S15", Play.Label("selectionName/Label"));

		// After a restart the new score tops the online board; on the local board it sits above
		// the earlier entry, which has no points.
		Play.Restart("send MenuManager ShowAndRenderLeaderboard");
		Assert.Equal("Racer", Play.Label("Grid/referenceEntry1/labelUsername"));
		Play.Do("set LeaderboardPanel/leaderboardLocalChk true");
		Assert.Equal("Racer", Play.Label("Grid/referenceEntry1/labelUsername"));
		Assert.Equal("Earlier", Play.Label("Grid/referenceEntry2/labelUsername"));
	}

	[Fact]
	public void ShopLinksAndDialogs() {
		// The coin button shows a wait text but leaves the notice hidden and the cash unchanged,
		// and restoring purchases fails. Facebook pays 500 only once: two clicks leave 150500 and
		// keep the facebook500 flag. Escape from the tracks returns to the initial menu, a second
		// Escape opens the exit panel, and OK there asks to quit.
		Play.NewDevice();
		Play.Start("send MenuManager ShowInAppPurchasePanel", "send Buy500000CoinsButton OnClick");
		Assert.Equal("\n\nPlease wait...", Play.Label("lockedPanel/Label"));
		Assert.False(Play.Shown("lockedPanel"));
		Assert.Equal("150000", Play.Label("cashLabel"));
		Play.Do("send RestoreButton OnClick");
		Assert.Equal("\n\nRestoring purchases Failed. Please Try Again Later.", Play.Label("lockedPanel/Label"));

		Play.Do("send MenuManager OnFacebookClick", "wait 2.5", "send MenuManager OnFacebookClick", "wait 2.5");
		Assert.Equal("150500", Play.Label("cashLabel"));
		Assert.False(Play.Shown("facebook500"));
		Assert.Equal("true", PlayerPrefs.GetString("facebook500"));

		Play.Do(Race, Escape);
		Assert.True(Play.Shown("InitialMenu"));
		Play.Do(Escape);
		Assert.True(Play.Shown("exitPanel"));
		Play.Do("send exitPanel/OkButton OnClick");
		Assert.True(Application.quitRequested);
	}
}
