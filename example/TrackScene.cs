/*
 * Registers three track builders with Engine by level index, and the two music clips under their
 * resource paths. Each builder turns a closed loop of corner points into a full track scene. Build
 * first works out the first straight's direction, its right-hand side and the loop's bounding box.
 * It then creates the ground objects, the race manager, the HUD and the panels, and the optional
 * intro and overview cameras. The order matters: each wiring step uses objects made before it. The
 * small helpers at the end create positioned objects and box triggers.
 */
using System;
using System.Reflection;
using UnityEngine;
using WellFired;
using static MenuScene;

// The track scenes (levels 2, 3 and 4: the levelIndex of each track in GameData), as a scene file holds them: the ground
// (start line, checkpoints in their container, waypoints, walls, replay camera zones, a grandstand, particles, light), the
// RaceManager under a parent that has a parent (its Awake detaches that parent), the race HUD, pause, options, stats and
// dialog panels under the NGUI root with the widgets named after the fields they fill, the race camera and the music.
// The player's car is not in the scene: RaceManager loads the chosen vehicle's prefab.
public static class TrackScene {
	/// <summary>
	/// Both paths are registered as clips in Register and also handed to RaceAudioManager as its
	/// background music list.
	/// </summary>
	public static readonly string[] Songs = { "Music/Drift_Night", "Music/Harbor_Lights" };

	public static void Register() {
		// Loop(0,0,0,150,150,150,150,0) gives the corners (0,0), (0,150), (150,150), (150,0): a
		// 150 m square driven first along +z. The flags are, in order: intro flight, reverse
		// waypoints and overview camera.
		Engine.RegisterScene(2, () => Build(Loop(0, 0, 0, 150, 150, 150, 150, 0), false, false, true));		// Training Ground
		Engine.RegisterScene(3, () => Build(Loop(0, 0, 0, 300, 120, 300, 120, 0), false, false, false));		// Harbor Docks
		// Five corners. This is the only track with both the intro flight and a reverse waypoint
		// path.
		Engine.RegisterScene(4, () => Build(Loop(0, 0, 0, 250, 80, 330, 200, 250, 200, 0), true, true, false));	// Mountain Pass
		// Substring(6) drops the six-character "Music/" prefix, so "Music/Drift_Night" gives a
		// clip named "Drift_Night".
		foreach (string song in Songs) Resources.Register(song, new AudioClip(song.Substring(6), 40f));
	}

	// The loop's corners on the ground (x, z pairs), in the track's driving order.
	static Vector3[] Loop(params float[] xz) {
		// The x and z values are read in pairs. Integer division drops a trailing unpaired value,
		// so nine numbers would still give four corners.
		Vector3[] corners = new Vector3[xz.Length / 2];
		for (int i = 0; i < corners.Length; i++) corners[i] = new Vector3(xz[2 * i], 0f, xz[2 * i + 1]);
		return corners;
	}

	/// <summary>
	/// The first two corners must differ. Their difference sets the start straight's direction, and
	/// it is normalized and fed to LookRotation.
	/// </summary>
	static void Build(Vector3[] path, bool intro, bool reverseWaypoints, bool overview) {
		// The cross product of up with the forward direction points to the driver's right. For d0
		// = (0,0,1) it gives (1,0,0).
		Vector3 d0 = (path[1] - path[0]).normalized, right = Vector3.Cross(Vector3.up, d0);
		Quaternion along = Quaternion.LookRotation(d0);
		// The bounding box of the corners on the ground. For Harbor Docks, min is (0,0,0) and max
		// is (300,0,120), so the center is (150,0,60).
		Vector3 min = path[0], max = path[0];
		foreach (Vector3 p in path) {
			min = new Vector3(Mathf.Min(min.x, p.x), 0f, Mathf.Min(min.z, p.z));
			max = new Vector3(Mathf.Max(max.x, p.x), 0f, Mathf.Max(max.z, p.z));
		}
		Vector3 center = (min + max) * 0.5f;

		// the ground
		new GameObject("Directional Light").AddComponent<Light>();
		new GameObject("ParticleTrack").AddComponent<ParticleSystem>();
		// the start line halfway along the first straight, the grid 10 m before it either way
		float straight = (path[1] - path[0]).magnitude;
		// On the Training Ground the straight runs 150 m from (0,0) to (0,150), so the start line
		// sits at z 75. The grid is at z 65 facing +z, and the reverse grid is at z 85 facing -z.
		Vector3 start = path[0] + d0 * straight * 0.5f;
		GameObject spawn = Place("spawnPosition", null, start - d0 * 10f, along);
		GameObject spawnReverse = Place("spawnPositionReverse", null, start + d0 * 10f, Quaternion.LookRotation(-d0));
		Transform startLine = Place("StartLine", null, start, along).transform;
		// A trigger 16 m wide, 4 m high and 1 m deep, set across the road at the start line.
		CheckPoint startPoint = Trigger("StartPoint", startLine, startLine.position, along, new Vector3(16f, 4f, 1f)).AddComponent<CheckPoint>();
		Particles(startLine, "StartParticles", ParticleColorChanger.ParticleType.StartRace);
		Particles(startLine, "FinishParticles", ParticleColorChanger.ParticleType.EndRace);
		Transform checkPoints = new GameObject("CheckPoints").transform;
		// One checkpoint per remaining segment, at its midpoint and facing along it. The last one
		// wraps back to path[0]. The first segment has the start line instead, so four corners
		// give CheckPoint1 to CheckPoint3.
		for (int i = 1; i < path.Length; i++) {
			Vector3 a = path[i], b = path[(i + 1) % path.Length];
			Trigger("CheckPoint" + i, checkPoints, (a + b) * 0.5f, Quaternion.LookRotation(b - a), new Vector3(16f, 4f, 1f)).AddComponent<CheckPoint>();
		}
		GameObject waypoints = Waypoints("Waypoints", path, false);
		GameObject waypointsReverse = reverseWaypoints ? Waypoints("WaypointsReverse", path, true) : null;
		// Walls run only along the first straight, 8 m to either side of it. They are centered on
		// the start line at the straight's midpoint, and their length equals the straight, so they
		// span it end to end.
		foreach (float side in new float[] { -8f, 8f }) {
			BoxCollider wall = Place(side < 0 ? "WallLeft" : "WallRight", null, start + right * side, along).AddComponent<BoxCollider>();
			wall.size = new Vector3(1f, 2f, straight);
			wall.gameObject.layer = 8;
		}
		Transform replayCams = new GameObject("ReplayCams").AddComponent<ReplayCamManager>().transform;
		for (int i = 1; i < path.Length; i++) {
			// Each corner except path[0] gets a 40 by 40 m replay zone. Its camera sits 15 m
			// further out from the loop's center and 6 m up.
			Transform zone = Trigger("ReplayZone" + i, replayCams, path[i], Quaternion.identity, new Vector3(40f, 10f, 40f)).transform;
			zone.gameObject.AddComponent<ReplayTrigger>();
			Place("ReplayCam" + i, zone, path[i] + (path[i] - center).normalized * 15f + Vector3.up * 6f, Quaternion.identity).AddComponent<ReplayCam>();
		}
		// The grandstand trigger sits 30 m past the start line, and its crowd 12 m to the right.
		GameObject grandstand = Trigger("Grandstand", null, start + d0 * 30f, along, new Vector3(16f, 6f, 30f));
		grandstand.AddComponent<OnTriggerDisable>().transforms = new Transform[0];
		Place("Crowd", grandstand.transform, grandstand.transform.position + right * 12f, along);
		Child<ParticleSystem>(grandstand.transform, "Fireworks");

		// the race manager, its replays and its audio
		GameObject managers = new GameObject("Managers");
		managers.transform.parent = new GameObject("Track").transform;
		GameObject raceObject = new GameObject("RaceManager");
		raceObject.transform.parent = managers.transform;
		RaceManager race = raceObject.AddComponent<RaceManager>();
		raceObject.AddComponent<ReplayManager>();
		RaceAudioManager audio = raceObject.AddComponent<RaceAudioManager>();
		raceObject.AddComponent<AudioSource>();
		// Each name must be a public field of RaceAudioManager. Otherwise GetField returns null
		// and the SetValue call throws.
		foreach (string clip in new[] { "raceCountDown", "raceCheckPoint", "raceStart", "raceWon", "raceLost", "pointsEarned" })
			typeof(RaceAudioManager).GetField(clip).SetValue(audio, new AudioClip(clip, 1f));
		audio.backgroundMusics = Songs;
		audio.loopBackgroundMusic = true;
		race.carPlaceHolder = new GameObject("CarPlaceHolder");
		race.spawnPosition = spawn;
		race.spawnPositionReverse = spawnReverse;
		race.waypointContainer = waypoints;
		race.waypointContainerReverse = waypointsReverse;
		race.startPoint = startPoint;
		race.checkPointsContainer = checkPoints.gameObject;
		race.previousLevelIndex = 1;
		// The three photo-mode textures go to viewport positions: right-bottom, top-center and
		// left-top.
		race.shareTexture = PhotoButton("shareTexture", 0.85f, 0.05f);
		race.logoTexture = PhotoButton("logoTexture", 0.4f, 0.85f);
		race.goBackTexture = PhotoButton("goBackTexture", 0.05f, 0.85f);

		Camera camera = new GameObject("MainCamera").AddComponent<Camera>();
		// The MainCamera tag is what Unity's Camera.main looks up.
		camera.tag = "MainCamera";
		Child<ParticleSystem>(camera.transform, "SlowMotionParticles");

		// the HUD
		Transform ui = new GameObject("UI Root").transform;
		ui.gameObject.AddComponent<UIRoot>();
		Child<Camera>(ui, "UICamera");
		UIManager manager = Child<UIManager>(ui, "UIManager");
		manager.raceManager = race;
		Transform hud = Child(ui, "RaceUI").transform;
		manager.raceUI = hud.gameObject;
		Transform topLeft = Child(hud, "TopLeftUI").transform;
		race.TopLeftUI = topLeft.gameObject;
		race.timer = Child<UILabel>(topLeft, "timer");
		race.currentTimer = Child<UILabel>(topLeft, "currentTimer");
		race.lapCounter = Child<UILabel>(topLeft, "lapCounter");
		race.bestTimer = Child<UILabel>(Child(topLeft, "BestTimePanel").transform, "bestTimer");
		race.bestScoreLabel = Child<UILabel>(Child(topLeft, "BestScorePanel").transform, "bestScoreLabel");
		// The race manager and the UI manager share one label for the total points.
		race.totalPointsLabel = manager.totalPointsLabel = Child<UILabel>(topLeft, "totalPointsLabel");
		Button(topLeft, "PauseButton", raceObject, "EnablePauseMode");
		Button(hud, "ReplayPauseButton", raceObject, "ToggleReplayStatus");
		race.counter = Child<UILabel>(hud, "counter");
		race.timeLeftTimer = Child<UILabel>(hud, "timeLeftTimer");
		race.timeLeftTimer.gameObject.SetActive(false);
		race.LoadingLabel = Label(hud, "LoadingLabel", "Loading...");
		manager.partialPointsLabel = Child<UILabel>(hud, "partialPointsLabel");
		race.wrongDirection = Sprite(hud, "wrongDirection", "WrongWay").gameObject;
		Label(race.wrongDirection.transform, "WrongWayLabel", "WRONG WAY!");
		race.wrongDirection.SetActive(false);
		Transform bottom = Child(hud, "BottomUI").transform;
		race.BottomUI = bottom.gameObject;
		Fill(manager, Child(bottom, "Dashboard").transform, "speedLabel", "RPM_Needle", "RPM_Label", "gearLabel", "driftAngleLabel");
		Fill(manager, bottom, "shiftButtons", "leftRightButtons", "handbrakeButton", "handbrakeRightButton", "buttonControls");
		manager.sliderControls = Child(bottom, "sliderControls", false);
		manager.throttleSlider = Child<UISlider>(manager.sliderControls.transform, "ThrottleSlider");
		manager.throttleSlider.gameObject.AddComponent<ThrottleSliderController>();
		manager.throttleSlider.gameObject.AddComponent<OnStartSendMessage>().functionName = "SliderRelease";

		MiniMapManager map = Child<MiniMapManager>(hud, "MiniMap");
		UISprite mapSprite = Sprite(map.transform, "miniMap", "Map");
		// The locators mark the map's world area, 20 m beyond the bounding box. For Harbor Docks
		// they are at (-20, 140) top-left and (320, -20) bottom-right.
		mapSprite.width = mapSprite.height = 200;
		map.miniMap = mapSprite.transform;
		map.carPositionMarker = Sprite(map.transform, "carPositionMarker", "CarMarker").transform;
		map.ghostPositionMarker = Sprite(map.transform, "ghostPositionMarker", "GhostMarker").transform;
		map.ghostPositionMarker.gameObject.SetActive(false);
		map.trackLocatorTopLeft = Place("trackLocatorTopLeft", null, new Vector3(min.x - 20f, 0f, max.z + 20f), Quaternion.identity).transform;
		map.trackLocatorBottomRight = Place("trackLocatorBottomRight", null, new Vector3(max.x + 20f, 0f, min.z - 20f), Quaternion.identity).transform;
		race.miniMapManager = manager.miniMapManager = map;

		audio.backgroundMusicTitle = Child(hud, "MusicTitle");
		Sprite(audio.backgroundMusicTitle.transform, "Speaker", "Speaker");
		Child<UILabel>(audio.backgroundMusicTitle.transform, "SongTitle");

		// the panels
		GameObject modal = Child(ui, "ModalPanel", false);
		ModalPanelManager dialog = modal.AddComponent<ModalPanelManager>();
		dialog.label = Child<UILabel>(modal.transform, "ModalLabel");
		dialog.buttonOK = Button(modal.transform, "ModalOkButton", raceObject, string.Empty);
		Activate(Child(modal.transform, "ModalCancelButton"), modal, false);

		OptionsManager options = new GameObject("OptionsManager").AddComponent<OptionsManager>();
		GameObject optionsPanel = Child(ui, "OptionsPanel", false);
		Fill(options, optionsPanel.transform);
		// Every public UIToggle field of OptionsManager is put in a radio group, two at a time.
		// toggles++ / 2 gives groups 10, 10, 11, 11 and so on. The pairing follows the order
		// GetFields returns the fields in, and Fill must have set every toggle first or GetValue
		// gives null.
		int toggles = 0;
		foreach (FieldInfo field in typeof(OptionsManager).GetFields())
			if (field.FieldType == typeof(UIToggle)) ((UIToggle)field.GetValue(options)).group = 10 + toggles++ / 2;
		EventDelegate.Add(options.musicVolumeSld.onChange, audio.OnSliderMusicVolumeChange);
		EventDelegate.Add(options.soundsVolumeSld.onChange, audio.OnSliderSoundsVolumeChange);
		GameObject optionsOk = Button(optionsPanel.transform, "OptionsOkButton", null, "SaveOptions");
		optionsOk.AddComponent<SetOkButtonOptionsMenu>();
		Activate(optionsOk, optionsPanel, false);
		Activate(Button(optionsPanel.transform, "OptionsCancelButton", raceObject, "OnCancelVolumeChange"), optionsPanel, false);

		GameObject pause = Child(ui, "PausePanel", false);
		race.pausePanel = manager.pauseMenu = pause;
		Label(pause.transform, "PausedLabel", "PAUSED");
		Activate(Button(pause.transform, "ResumeButton", raceObject, "DisablePauseMode"), pause, false);
		// Restart and Quit first show the modal confirmation panel. The "RestartRace" or
		// "QuitRace" name is passed along with the modal.
		Button(Activate(Child(pause.transform, "RestartButton"), modal, true), "RestartRace", modal);
		Button(Activate(Child(pause.transform, "QuitButton"), modal, true), "QuitRace", modal);
		Button(pause.transform, "MainMenuButton", raceObject, "MainMenu");
		Button(pause.transform, "PhotoButton", raceObject, "EnablePhotoMode");
		Activate(Child(pause.transform, "OptionsButton"), optionsPanel, true);

		GameObject stats = Child(ui, "RaceStatsPanel", false);
		Fill(stats.AddComponent<RaceStatsManager>(), stats.transform);
		Button(stats.transform, "ReplayButton", raceObject, "StartReplay");
		Button(stats.transform, "StatsRestartButton", raceObject, "RestartRace");
		Button(stats.transform, "StatsMainMenuButton", raceObject, "MainMenu");
		race.raceStatsPanel = manager.raceStatsPanel = stats;

		race.infoPanel = Child(ui, "infoPanel", false);
		Child<UILabel>(race.infoPanel.transform, "infoLabel");
		Activate(Child(race.infoPanel.transform, "infoOkButton"), race.infoPanel, false);

		// a flight around the track before the race, skipped by a tap or a swipe
		if (intro) {
			USSequencer sequence = new GameObject("IntroSequence").AddComponent<USSequencer>();
			// The intro camera orbits the spawn point at 90 m distance, 30 m up and pitched 25
			// degrees. Tapping or dragging its label sends StartRace to the UI manager.
			sequence.Duration = 8f;
			OrbitCamera orbit = Child<Camera>(sequence.transform, "IntroCamera").gameObject.AddComponent<OrbitCamera>();
			orbit.spawnPosition = spawn;
			orbit.enableCameraRotation = true;
			orbit.distance = 90f;
			orbit.y = 30f;
			orbit.pitch = 25f;
			UIButtonDragMessage swipe = Label(orbit.transform, "IntroSwipeArea", "Tap or swipe to start").gameObject.AddComponent<UIButtonDragMessage>();
			swipe.target = manager.gameObject;
			swipe.functionName = "StartRace";
			manager.introSequence = sequence;
		}
		// the training ground's overview camera (not rendering unless switched on), turned by a drag
		if (overview) {
			Camera view = new GameObject("TrackOverviewCamera").AddComponent<Camera>();
			// The camera starts disabled. Its orbit is limited to 30 m either side of the loop's
			// center, across the first straight, and to 40 to 200 m of distance.
			view.enabled = false;
			OrbitCamera_old orbit = view.gameObject.AddComponent<OrbitCamera_old>();
			orbit.view = view;
			orbit.orbitCenter = Place("OrbitCenter", null, center, Quaternion.identity).transform;
			orbit.orbitMin = Place("OrbitMin", null, center - right * 30f, Quaternion.identity).transform;
			orbit.orbitMax = Place("OrbitMax", null, center + right * 30f, Quaternion.identity).transform;
			orbit.initDistance = 120f;
			orbit.initAngles = new Vector2(30f, 10f);
			orbit.distanceMinMax = new Vector2(40f, 200f);
			orbit.centerDistanceEffectMinMax = new Vector2(40f, 200f);
		}
	}

	static GameObject Waypoints(string name, Vector3[] path, bool reversed) {
		GameObject container = new GameObject(name);
		container.AddComponent<WaypointEditor>();
		// There are n + 1 waypoints because the last one repeats path[0] and closes the loop.
		// Reversed, k runs 0, 3, 2, 1, 0 for four corners, so the reverse path starts and ends at
		// the first corner too.
		for (int i = 0; i <= path.Length; i++) {
			int k = reversed ? (path.Length - i) % path.Length : i % path.Length;
			Place("Waypoint" + i, container.transform, path[k], Quaternion.identity);
		}
		return container;
	}

	static GameObject Trigger(string name, Transform parent, Vector3 position, Quaternion rotation, Vector3 size) {
		GameObject g = Place(name, parent, position, rotation);
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// The box's center is raised by half its height, so the trigger stands on the ground from
		// its position upward. The Ignore Raycast layer keeps it out of raycasts.
		box.center = new Vector3(0f, size.y * 0.5f, 0f);
		box.size = size;
		g.layer = LayerMask.NameToLayer("Ignore Raycast");
		return g;
	}

	static void Particles(Transform parent, string name, ParticleColorChanger.ParticleType type) {
		ParticleColorChanger changer = Child<ParticleSystem>(parent, name).gameObject.AddComponent<ParticleColorChanger>();
		changer.particleType = type;
		// Start particles are given green and end particles red; both colors are set on both
		// changers.
		changer.startRaceColor = Color.green;
		changer.endRaceColor = Color.red;
	}

	// A full-screen GUITexture button of the photo mode, at this viewport position.
	static GUITexture PhotoButton(string name, float x, float y) {
		GUITexture texture = Place(name, null, new Vector3(x, y, 0f), Quaternion.identity).AddComponent<GUITexture>();
		texture.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
		// The texture starts inactive, so it stays hidden until photo mode turns it on.
		texture.gameObject.SetActive(false);
		return texture;
	}

	static UILabel Label(Transform parent, string name, string text) {
		UILabel label = Child<UILabel>(parent, name);
		label.text = text;
		return label;
	}

	static GameObject Place(string name, Transform parent, Vector3 position, Quaternion rotation) {
		GameObject g = new GameObject(name);
		// The parent is set before the world position and rotation, so these stay world values
		// under any parent. A null parent leaves the object at the root.
		g.transform.parent = parent;
		g.transform.position = position;
		g.transform.rotation = rotation;
		return g;
	}
}
