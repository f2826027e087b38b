/*
 * Builds the garage menu's object tree and fills the fields of an OptionsManager and a MenuManager
 * with the widgets it creates. Build makes and fills the options first, then sets up the menu
 * section by section. It assigns fields directly where a widget needs a particular parent, sprite,
 * group or callback, and otherwise calls Fill, which uses reflection to create a child named after
 * each public object field that is still null. Because Fill skips fields already set, the direct
 * assignments must come before each Fill call, and the last Fill over "Widgets" picks up every
 * menu field left over. The cameras, spawn point, audio and managers live outside the UI root,
 * while each widget hangs under it through Child.
 */
using System;
using System.Reflection;
using UnityEngine;
using WellFired;

// Scene 1, the garage menu, as the scene file holds it: the NGUI root with the panels and the widgets named after the
// MenuManager and OptionsManager fields they fill, the rows and thumbnails that the scripts clone, the parents that
// the scripts walk up to, the toggles in their groups and the widgets' change callbacks; the garage camera, the
// car's spawn point and the menu music.
public static class MenuScene {
	public static void Build() {
		Transform ui = new GameObject("UI Root").transform;
		ui.gameObject.AddComponent<UIRoot>();
		Child<Camera>(ui, "UICamera");

		// The options come first: the menu starts with the volumes that the options load.
		OptionsManager options = new GameObject("OptionsManager").AddComponent<OptionsManager>();
		Transform optionsPanel = Child(ui, "OptionsPanel").transform;
		// Creates every object field of the options, including the toggles grouped below and the
		// two volume sliders the menu listens to at the end.
		Fill(options, optionsPanel);
		// The fifteen option pairs get groups 10 through 24, one per pair. NGUI treats toggles in
		// one group as a radio set, so each on/off pair is exclusive and stays apart from the
		// menu's groups 1 to 3.
		int group = 10;
		foreach (string[] pair in new string[][] {
			new[] { "UnitKmhChk", "UnitMphChk" }, new[] { "leaderboardLocalChk", "leaderboardOnlineChk" }, new[] { "autoSubmitScoreOnChk", "autoSubmitScoreOffChk" },
			new[] { "transmissionAutomaticChk", "transmissionManualChk" }, new[] { "throttleButtonChk", "throttleSliderChk" }, new[] { "autoThrottleOnChk", "autoThrottleOffChk" },
			new[] { "steerButtonsChk", "steerTiltChk" }, new[] { "steerAssistOnChk", "steerAssistOffChk" }, new[] { "musicOnChk", "musicOffChk" },
			new[] { "textureHighQualityChk", "textureLowQualityChk" }, new[] { "antiAliasOnChk", "antiAliasOffChk" }, new[] { "slowMotionOnChk", "slowMotionOffChk" },
			new[] { "shadowsOnChk", "shadowsOffChk" }, new[] { "showGhostOnChk", "showGhostOffChk" }, new[] { "transparentGhostOnChk", "transparentGhostOffChk" } }) {
			// Reads the toggle that the Fill call above placed in the field of that name. A name
			// missing from OptionsManager makes GetField return null and this line throw.
			foreach (string name in pair) ((UIToggle)typeof(OptionsManager).GetField(name).GetValue(options)).group = group;
			group++;
		}
		GameObject optionsOk = Child(optionsPanel, "OptionsOkButton");
		optionsOk.AddComponent<UIButton>();
		optionsOk.AddComponent<UIButtonMessage>().functionName = "SaveOptions";
		optionsOk.AddComponent<SetOkButtonOptionsMenu>();

		GameObject menuObject = new GameObject("MenuManager");
		// The menu object is kept because the panel buttons send their messages to it.
		MenuManager menu = menuObject.AddComponent<MenuManager>();

		Transform initial = Child(ui, "InitialMenu").transform;
		menu.InitialMenu = initial.gameObject;
		menu.welcomePlayerName = Child<UILabel>(initial, "welcomePlayerName");
		menu.flagWelcome = Child<UISprite>(initial, "flagWelcome");
		// Sprite takes the object's name first and the sprite's name second.
		menu.facebook500 = Sprite(initial, "facebook500", "Facebook500");
		menu.buyFullGameButton = Child(initial, "buyFullGameButton");
		Sprite(menu.buyFullGameButton.transform, "LimitedOffer", "LimitedOffer");
		menu.googleSigninSignOutSprite = Child<UISprite>(initial, "googleSigninSignOutSprite");
		menu.cloudButton = Child<UIButton>(initial, "cloudButton");
		menu.cloudButton.gameObject.AddComponent<UISprite>().spriteName = "CloudButton";
		menu.raceButton = Child(initial, "raceButton");
		menu.careerButton = Child(initial, "careerButton");
		Child<UIButtonMessageOpenLink>(initial, "MoreGamesButton").link = "https://play.google.com/store/apps/developer?id=Example";

		Transform select = Child(ui, "selectMenu").transform;
		menu.selectMenu = select.gameObject;
		menu.nextButton = Sprite(select, "nextButton", "SelectSelectOnly");
		// selectionName and selectionNameCost go straight under the UI root, each with a child
		// label called "Label".
		menu.selectionName = Child(ui, "selectionName");
		Child<UILabel>(menu.selectionName.transform, "Label");
		menu.selectionNameCost = Child(ui, "selectionNameCost");
		Child<UILabel>(menu.selectionNameCost.transform, "Label");
		menu.lockerSprite = Sprite(select, "lockerSprite", "Locker");
		menu.lockerSprite.gameObject.SetActive(false);
		// With names given, Fill creates only these six fields, all under selectMenu.
		Fill(menu, select, "selectLabel", "requirementsLabel", "leftArrow", "rightArrow", "rotateButton", "paidOnlySpriteVehicle");
		menu.bottomLeftButtons = Child(select, "bottomLeftButtons");
		menu.carSpecsButton = Child(menu.bottomLeftButtons.transform, "carSpecsButton");
		menu.carDropButton = Child(menu.bottomLeftButtons.transform, "carDropButton");
		menu.bottomRightButtons = Child(select, "bottomRightButtons");
		menu.carTuningButton = Child(menu.bottomRightButtons.transform, "carTuningButton");
		menu.carCustomizationButton = Child(menu.bottomRightButtons.transform, "carCustomizationButton");

		Transform tracks = Child(select, "tracksPanel").transform;
		menu.tracksPanel = tracks.gameObject;
		menu.trackSprite = Child<UISprite>(tracks, "trackSprite");
		Sprite(tracks, "PaidVersionOnlySprite", "PaidVersionOnly");
		Transform raceModes = Child(tracks, "RaceModes").transform;
		// The three race mode toggles share group 3, so only one mode is on at a time.
		menu.driftRaceChk = Toggle(raceModes, "driftRaceChk", 3);
		menu.timeAttackRaceChk = Toggle(raceModes, "timeAttackRaceChk", 3);
		menu.freerideChk = Toggle(raceModes, "freerideChk", 3);

		Transform career = Child(select, "careerPanel").transform;
		menu.careerPanel = career.gameObject;
		menu.championshipGrid = Child<UIGrid>(career, "championshipGrid");
		for (int i = 1; i <= 4; i++) {
			// Four inactive entries, referenceEntry1 to referenceEntry4, each get a track sprite
			// carrying TrackIndex and a medal sprite.
			Transform entry = Child(menu.championshipGrid.transform, "referenceEntry" + i, false).transform;
			Child<UISprite>(entry, "trackSprite").gameObject.AddComponent<TrackIndex>();
			Child<UISprite>(entry, "medalSprite");
		}
		Child<UISprite>(career, "cupSprite");
		Fill(menu, career, "championshipName", "selectionNameLabelChampionship", "bestResultLabel");
		Sprite(career, "PaidVersionOnlySprite", "PaidVersionOnly");

		Transform custom = Child(select, "customizationsPanel").transform;
		menu.customizationsPanel = custom.gameObject;
		menu.customizationsMenu = Child(custom, "customizationsMenu");
		Fill(menu, custom, "tuningMenu", "performanceMenu", "handlingMenu", "transmissionMenu");
		menu.changeRimColorButton = Child(menu.customizationsMenu.transform, "changeRimColorButton");
		menu.changeTireButton = Child(menu.customizationsMenu.transform, "changeTireButton");
		menu.draggablePanel = Child(custom, "draggablePanel");
		menu.thumbsGrid = Child<UIGrid>(menu.draggablePanel.transform, "thumbsGrid");
		// The thumb template carries ThumbIndex. Under it sit four sprites thumb0 to thumb3 inside
		// "thumbs", an owned marker, a background and a hidden stage sprite.
		Transform thumb = Child<ThumbIndex>(menu.thumbsGrid.transform, "referenceEntryThumb").transform;
		menu.referenceEntryThumb = thumb.gameObject;
		Transform thumbs = Child(thumb, "thumbs").transform;
		for (int i = 0; i < 4; i++) Child<UISprite>(thumbs, "thumb" + i);
		Sprite(thumb, "owned", "Owned");
		Sprite(thumb, "background", "backgroundSelected");
		Child<UISprite>(thumb, "stage").gameObject.SetActive(false);

		// Panel makes an inactive panel. The rear slider and both value labels reach the same
		// camber panel through the front slider's parent.
		menu.frontCamberSlider = Slider(Panel(custom, "CamberPanel"), "frontCamberSlider", menu.OnChangeFrontCamberClick);
		menu.frontCamberValue = Child<UILabel>(menu.frontCamberSlider.transform.parent, "frontCamberValue");
		menu.rearCamberSlider = Slider(menu.frontCamberSlider.transform.parent, "rearCamberSlider", menu.OnChangeRearCamberClick);
		menu.rearCamberValue = Child<UILabel>(menu.frontCamberSlider.transform.parent, "rearCamberValue");
		menu.steeringAngleSlider = Slider(Panel(custom, "SteeringAnglePanel"), "steeringAngleSlider", menu.OnChangeSteeringAngleClick);
		menu.steeringAngleValue = Child<UILabel>(menu.steeringAngleSlider.transform.parent, "steeringAngleValue");
		menu.weightDistrSlider = Slider(Panel(custom, "WeightDistrPanel"), "weightDistrSlider", menu.OnChangeWeightDistrClick);
		menu.WeightDistrValue = Child<UILabel>(menu.weightDistrSlider.transform.parent, "WeightDistrValue");
		menu.tireTypePanel = Panel(custom, "tireTypePanel").gameObject;
		Transform gears = Panel(custom, "gearRatiosPanel");
		menu.gearRatiosPanel = gears.gameObject;
		// The number of callbacks sets how many sliders exist: six, named gear1Slider to
		// gear6Slider. Each calls the callback at its own index on change.
		EventDelegate.Callback[] gearChanges = { menu.OnChange1GearRatioClick, menu.OnChange2GearRatioClick, menu.OnChange3GearRatioClick,
			menu.OnChange4GearRatioClick, menu.OnChange5GearRatioClick, menu.OnChange6GearRatioClick };
		menu.gearRatiosSlider = new UISlider[gearChanges.Length];
		for (int i = 0; i < gearChanges.Length; i++) menu.gearRatiosSlider[i] = Slider(gears, "gear" + (i + 1) + "Slider", gearChanges[i]);
		menu.finalRatioSlider = Slider(gears, "finalRatioSlider", menu.OnChangeFinalRatioClick);
		Fill(menu, gears, "speedLabel", "RPMLabelGears");
		// Each ratio slider gets its own valueLabel child, the final drive slider included.
		foreach (UISlider slider in menu.gearRatiosSlider) Child<UILabel>(slider.transform, "valueLabel");
		Child<UILabel>(menu.finalRatioSlider.transform, "valueLabel");

		// The three nested children are carSpecsPanel, carSpecsFrame and carSpecsBox, and the box
		// holds the background and the values label.
		Transform specsBox = Child(Child(Child(select, "carSpecsPanel").transform, "carSpecsFrame").transform, "carSpecsBox").transform;
		Sprite(specsBox, "carSpecsBackground", "SpecsFrame");
		menu.carSpecsValues = Child<UILabel>(specsBox, "carSpecsValues");
		// The grid object starts inactive, and Fill gives it only the power, torque and RPM
		// labels.
		menu.gridGameObject = Child(select, "gridGameObject", false);
		Fill(menu, menu.gridGameObject.transform, "powerLabel", "torqueLabel", "RPMLabel");
		menu.gridTexture = new Texture2D(256, 128) { name = "GridTexture" };
		// Gray lines on black run every 32 pixels across and every 16 up: x = 0, 32 … 224 and y =
		// 0, 16 … 112, eight lines each way.
		for (int x = 0; x < 256; x++) for (int y = 0; y < 128; y++) menu.gridTexture.SetPixel(x, y, x % 32 == 0 || y % 16 == 0 ? Color.gray : Color.black);

		Transform profile = Child(ui, "PlayerProfilePanel", false).transform;
		menu.PlayerProfilePanel = profile.gameObject;
		menu.playerName = Child<UILabel>(profile, "playerName");
		Fill(menu, profile, "flagProfile", "totalPoints", "cash", "vehiclesUnlockedLabel", "tracksUnlockedLabel", "champsUnlockedLabel");
		// Row returns the grid and hands back its template entry through out. The entry carries a
		// picture sprite named car, track or champ, plus a locker sprite.
		menu.carsGrid = Row(profile, "carsGrid", "referenceEntryCar", "car", out menu.referenceEntryCar);
		menu.tracksGrid = Row(profile, "tracksGrid", "referenceEntryTrack", "track", out menu.referenceEntryTrack);
		menu.champsGrid = Row(profile, "champsGrid", "referenceEntryChamp", "champ", out menu.referenceEntryChamp);
		Transform countries = Child(profile, "Countries").transform;
		foreach (string[] country in new string[][] { new[] { "DE", "Germany" }, new[] { "AT", "Austria" }, new[] { "US", "United States" },
			new[] { "JP", "Japan" }, new[] { "NZ", "New Zealand" } }) {
			// A code such as JP gives an entry Country_JP with a Name label and a sprite Flag_JP
			// whose sprite name is "JP".
			Transform entry = Child(countries, "Country_" + country[0]).transform;
			Child<UILabel>(entry, "Name").text = country[1];
			Sprite(entry, "Flag_" + country[0], country[0]);
		}

		Transform board = Child(ui, "LeaderboardPanel", false).transform;
		menu.LeaderboardPanel = board.gameObject;
		// The leaderboard has two radio sets. The source (world, country, local) is group 1 and
		// the race type (drift, time attack) is group 2.
		menu.leaderboardOnlineWorldChk = Toggle(board, "leaderboardOnlineWorldChk", 1);
		menu.leaderboardOnlineCountryChk = Toggle(board, "leaderboardOnlineCountryChk", 1);
		menu.leaderboardLocalChk = Toggle(board, "leaderboardLocalChk", 1);
		menu.leaderboardDriftRaceChk = Toggle(board, "leaderboardDriftRaceChk", 2);
		menu.leaderboardTimeAttackRaceChk = Toggle(board, "leaderboardTimeAttackRaceChk", 2);
		menu.flagWorld = Sprite(board, "flagWorld", "World");
		Fill(menu, board, "flagCountry", "TrackNameLeaderboardLabel");
		// The scroll view holds a grid, and the grid holds the row template with five labels and
		// two sprites.
		Transform rows = Child<UIGrid>(Child<UIScrollView>(board, "ScrollView").transform, "Grid").transform;
		Transform row = Child(rows, "referenceEntry").transform;
		foreach (string label in new[] { "labelRank", "labelUsername", "labelTime", "labelPoints", "labelDate" }) Child<UILabel>(row, label);
		Child<UISprite>(row, "spriteCar");
		Child<UISprite>(row, "SpriteFlag");
		menu.leaderboardError = Child<UILabel>(board, "leaderboardError").gameObject;
		menu.leaderboardError.SetActive(false);

		menu.lockedPanel = Child(ui, "lockedPanel", false);
		Child<UILabel>(menu.lockedPanel.transform, "Label");
		// Both buttons of the locked dialog send their handler and then close it. The buy panel's
		// OK only sends OnBuyOkClick and leaves the panel open.
		PanelButton(menu.lockedPanel, "OkButton", menuObject, "OnDialogOkClick", true);
		PanelButton(menu.lockedPanel, "CancelButton", menuObject, "OnDialogCancelClick", true);
		menu.buyPanel = Child(ui, "buyPanel", false);
		menu.buyLabel = Child<UILabel>(menu.buyPanel.transform, "buyLabel");
		PanelButton(menu.buyPanel, "OkButton", menuObject, "OnBuyOkClick", false);
		PanelButton(menu.buyPanel, "CancelButton", menuObject, "OnBuyCancelClick", true);
		menu.InAppPurchasePanel = Child(ui, "InAppPurchasePanel", false);
		Child<UILabel>(menu.InAppPurchasePanel.transform, "Title").text = "Coin Shop";
		Child<Ads>(menu.InAppPurchasePanel.transform, "AdBanner").gameObject.AddComponent<UISprite>().spriteName = "RemoveAds";
		// Button and handler names come from the amount, so 500000 gives Buy500000CoinsButton
		// calling OnBuy500000CoinsClick. None of these buttons closes the shop.
		foreach (string coins in new[] { "500000", "2000000", "5000000", "15000000", "30000000" })
			PanelButton(menu.InAppPurchasePanel, "Buy" + coins + "CoinsButton", menuObject, "OnBuy" + coins + "CoinsClick", false);
		PanelButton(menu.InAppPurchasePanel, "RestoreButton", menuObject, "OnRestorePurchases", false);
		// An empty handler with close set makes a button that only hides the shop.
		PanelButton(menu.InAppPurchasePanel, "CloseButton", menuObject, string.Empty, true);
		// Sets these four MenuManager fields by name to inactive children of the UI root, which
		// the buttons below need. Each must be a GameObject field, or SetValue throws.
		foreach (string panel in new[] { "buyPanelFreeVersion", "SubmitScorePanel", "exitPanel", "adSampleTexture" })
			typeof(MenuManager).GetField(panel).SetValue(menu, Child(ui, panel, false));
		PanelButton(menu.buyPanelFreeVersion, "OkButton", menuObject, "OnFullVersionClick", true);
		PanelButton(menu.buyPanelFreeVersion, "CancelButton", menuObject, string.Empty, true);
		PanelButton(menu.SubmitScorePanel, "OkButton", menuObject, "SubmitScore", true);
		PanelButton(menu.SubmitScorePanel, "CancelButton", menuObject, string.Empty, true);
		// Exit's OK sends ExitApplication without closing the panel, and each Cancel here only
		// closes its panel.
		PanelButton(menu.exitPanel, "OkButton", menuObject, "ExitApplication", false);
		PanelButton(menu.exitPanel, "CancelButton", menuObject, string.Empty, true);

		menu.cashRoot = Child(ui, "cashRoot");
		menu.cashLabel = Child<UILabel>(menu.cashRoot.transform, "cashLabel");

		menu.spawnPosition = new GameObject("spawnPosition");
		// The rotating platform is a child of the spawn point, outside the UI root.
		menu.rotatingPlatform = Child(menu.spawnPosition.transform, "rotatingPlatform").transform;
		Camera camera = new GameObject("MainCamera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 1.5f, -6f);
		PitchCamera pitch = camera.gameObject.AddComponent<PitchCamera>();
		pitch.spawnPosition = menu.spawnPosition;
		string[] views = { "Car", "Body", "Rims", "Tires", "Engine", "Chassis", "Wheels", "Intro" };
		pitch.cameraLocations = new CameraLocation[views.Length];
		// The eight locations each lie 0.25 further along z than the one before, 5 for "Car" and 6
		// for "Engine". Every location but "Car" sets attractorAroundY and stopCarRotation.
		for (int i = 0; i < views.Length; i++)
			pitch.cameraLocations[i] = new CameraLocation { name = views[i], position = new Vector3(0f, 1f, 5f + i * 0.25f), eulerAngles = new Vector3(10f, 200f, 0f),
				rotation = Quaternion.identity, carEulerAngleY = 30f, attractorAroundY = i > 0, attractorAroundX = true, stopCarRotation = i > 0,
				minimumDistance = -1f, maximumDistance = 3f, minimumPitch = -10f, maximumPitch = 30f };
		// The last location, "Intro", moves onto the camera's start position (0, 1.5, -6).
		pitch.cameraLocations[views.Length - 1].position = camera.transform.position;

		Transform audio = new GameObject("MenuAudio").transform;
		// Each sound gets a clip named after it, with length 8 for the intro, 60 for the loop and
		// 1 for the cash sound.
		menu.menuMusicIntro = Music(audio, "menuMusicIntro", 8f);
		menu.menuMusicLoop = Music(audio, "menuMusicLoop", 60f);
		menu.cashSound = Music(audio, "cashSound", 1f);
		menu.introSequence = new GameObject("introSequence").AddComponent<USSequencer>();

		Transform rest = Child(ui, "Widgets").transform;
		// Every menu field still null here gets a child under "Widgets", and anything set above
		// stays as it is.
		Fill(menu, rest);
		// These sliders exist because the options were filled at the start.
		EventDelegate.Add(options.musicVolumeSld.onChange, menu.OnSliderMusicVolumeChange);
		EventDelegate.Add(options.soundsVolumeSld.onChange, menu.OnSliderSoundsVolumeChange);
		// Each name label is mapped to a callback that sends the matching submit message to the
		// menu object.
		Host.Submits[menu.playerName] = () => menuObject.SendMessage("OnPlayerNameSubmit");
		Host.Submits[menu.welcomePlayerName] = () => menuObject.SendMessage("OnWelcomePlayerNameSubmit");
	}

	// For each Unity object field (of those named, if any) that the scene has not set yet, a widget named after the field.
	// Not PersistentData, which the scripts find, nor the car, which the menu loads.
	internal static void Fill(MonoBehaviour target, Transform parent, params string[] only) {
		foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			Type type = field.FieldType;
			// currentVehicle is skipped by name, and PersistentData fields are skipped by type.
			if (field.GetValue(target) != null || type == typeof(PersistentData) || field.Name == "currentVehicle") continue;
			// With no names every field passes; with names, only the listed ones do, and a name
			// matching no field creates nothing.
			if (only.Length > 0 && Array.IndexOf(only, field.Name) < 0) continue;
			// Fields of any type other than these three, such as a texture, get no child.
			if (type == typeof(GameObject)) field.SetValue(target, Child(parent, field.Name));
			else if (type == typeof(Transform)) field.SetValue(target, Child(parent, field.Name).transform);
			else if (typeof(Component).IsAssignableFrom(type)) field.SetValue(target, Child(parent, field.Name).AddComponent(type));
		}
	}

	// A panel's button: sends its handler to the menu (none if empty) and, if asked, then closes the panel.
	static void PanelButton(GameObject panel, string name, GameObject menu, string handler, bool close) {
		// Button and Activate each add a UIButton only when the object has none. Calling both
		// leaves one UIButton beside a UIButtonMessage and a UIButtonActivate.
		GameObject button = Button(panel.transform, name, menu, handler);
		if (close) Activate(button, panel, false);
	}

	internal static GameObject Button(Transform parent, string name, GameObject target, string function) {
		return Button(Child(parent, name), function, target);
	}

	internal static GameObject Button(GameObject button, string function, GameObject target) {
		if (button.GetComponent<UIButton>() == null) button.AddComponent<UIButton>();
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
		return button;
	}

	internal static GameObject Activate(GameObject button, GameObject target, bool state) {
		if (button.GetComponent<UIButton>() == null) button.AddComponent<UIButton>();
		// With state false, a click deactivates the target panel.
		UIButtonActivate activate = button.AddComponent<UIButtonActivate>();
		activate.target = target;
		activate.state = state;
		return button;
	}

	static UIGrid Row(Transform parent, string grid, string entry, string picture, out GameObject reference) {
		UIGrid g = Child<UIGrid>(parent, grid);
		reference = Child(g.transform, entry);
		Child<UISprite>(reference.transform, picture);
		Sprite(reference.transform, "locker", "Locker");
		return g;
	}

	static Transform Panel(Transform parent, string name) {
		// Every panel made here starts inactive and has a PaidVersionOnlySprite child.
		Transform panel = Child(parent, name, false).transform;
		Sprite(panel, "PaidVersionOnlySprite", "PaidVersionOnly");
		return panel;
	}

	static UISlider Slider(Transform parent, string name, EventDelegate.Callback onChange) {
		UISlider slider = Child<UISlider>(parent, name);
		// The callback is appended to the slider's onChange list.
		EventDelegate.Add(slider.onChange, onChange);
		return slider;
	}

	static UIToggle Toggle(Transform parent, string name, int group) {
		UIToggle toggle = Child<UIToggle>(parent, name);
		toggle.group = group;
		return toggle;
	}

	static AudioSource Music(Transform parent, string name, float length) {
		AudioSource source = Child<AudioSource>(parent, name);
		source.clip = new AudioClip(name, length);
		return source;
	}

	internal static UISprite Sprite(Transform parent, string name, string sprite) {
		UISprite s = Child<UISprite>(parent, name);
		s.spriteName = sprite;
		return s;
	}

	internal static T Child<T>(Transform parent, string name) where T : Component {
		return Child(parent, name).AddComponent<T>();
	}

	internal static GameObject Child(Transform parent, string name, bool active = true) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		// An object made inactive stays off until a script enables it, and its children are
		// inactive in the hierarchy whatever their own flag.
		g.SetActive(active);
		return g;
	}
}
