/*
 * Runs whole races from the menu by sending text actions to the game host and then checking
 * labels, objects, saved prefs and component state. Racing holds the action sequences shared
 * across the tests (menu to race, one lap) and reads the current scene's RaceManager and the
 * player's car. RaceTests covers the race from countdown to results, time attack and free ride,
 * the ghost and replay, pause, photo, options, cameras, audio and effects. Each test begins with
 * Racing.NewDevice so that prefs, cloud files and plugin statics start empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat;
using UnityEngine;
using Xunit;

// The race from the menu: the track scenes of the start, the car driven, its triggers and hits, as the start's actions do.
public static class Racing {
	/// <summary>
	/// These are menu button handlers invoked by name.
	/// </summary>
	public const string Race = "send MenuManager OnRaceClick", Right = "send MenuManager OnRightClick", Next = "send MenuManager OnNextClick";
	// From the menu to a drift race on Harbor Docks (2 laps), past the countdown.
	public static readonly string[] Docks = { Race, Right, Next, Next, "wait 5.5" };
	/// <summary>
	/// Checkpoints in track order followed by the end line, which is the sequence that completes a
	/// lap.
	/// </summary>
	public static readonly string[] Lap = { "enter CheckPoint1", "enter CheckPoint2", "enter CheckPoint3", "enter EndPoint" };

	// A new device; the ad plugin's interstitial (a static of the plugin) goes with the old one.
	public static void NewDevice() {
		Play.NewDevice();
		// The interstitial lives in a static that Play's Quit does not clear, so it is reset here.
		GoogleMobileAdsUnity.interstitial = null;
	}

	/// <summary>
	/// Looked up on every access, because each scene load brings a new RaceManager.
	/// </summary>
	public static RaceManager Manager { get { return (RaceManager)UnityEngine.Object.FindObjectOfType(typeof(RaceManager)); } }
	public static GameObject Car { get { return Manager.playerCar; } }
	public static T On<T>() { return Car.GetComponent<T>(); }
	public static Transform Part(string name) { return Car.transform.Find(name); }
	/// <summary>
	/// Takes the first integer in the label, sign included, e.g. "150000$" gives 150000 and "-1234
	/// points" gives -1234.
	/// </summary>
	public static int Number(string label) { return int.Parse(Regex.Match(Play.Label(label), "-?[0-9]+").Value); }
	public static bool Recorded(SnapShot snapShot, Vector3 position) {
		// Matches when a recorded body position lies within 1 cm (squared distance under 0.0001)
		// of the given position.
		return snapShot.bodyPositions.Any(p => ((Vector3)p - position).sqrMagnitude < 0.0001f);
	}
}

// A race, its scoring, modes, ghost and replay, pause, HUD, cameras, audio and effects.
public class RaceTests {
	const string Race = Racing.Race, Right = Racing.Right, Next = Racing.Next;

	[Fact]
	public void TheRaceCountsDownCountsLapsAndKeepsTheResult() {
		Racing.NewDevice();
		// Restart runs Quit before starting, so the race below begins from a fresh process with
		// the prefs the first start left.
		Play.Start();	// a first start that only shows the menu
		Play.Restart(Race, Right, Next, Next, "wait 2.5");
		// Scene index 3 is the Harbor Docks track; 2.5 s into the intro the counter shows 3.
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal("3", Play.Label("counter"));
		Play.Do("wait 1");
		Assert.Equal("2", Play.Label("counter"));
		Play.Do("wait 1");
		Assert.Equal("1", Play.Label("counter"));
		Play.Do("wait 1");
		Assert.Equal("GO!", Play.Label("counter"));
		Assert.Equal("1/2", Play.Label("lapCounter"));
		float start = Racing.Car.transform.position.z;
		// 100 km/h is 27.8 m/s, and over 0.1 s that is about 2.8 m. The z value is parsed from the
		// "car at (x, z)" line that drive reports.
		string drove = Play.Do("drive 100 0 0.1");	// 2.8 m
		Assert.InRange(int.Parse(Regex.Match(drove, "car at \\(-?[0-9]+, (-?[0-9]+)\\)").Groups[1].Value) - start, 2f, 4f);

		// mistakes: the end line before the checkpoints, then the first checkpoint driven the wrong way
		Play.Do("drive 100 0 1", "enter StartPoint", "enter EndPoint", "drive 50 180 2", "enter CheckPoint1");
		Assert.Equal("1/2", Play.Label("lapCounter"));
		Assert.True(Play.Shown("wrongDirection"));
		Assert.False(Play.Object("CheckPoint1").GetComponent<CheckPoint>().passed);

		// The wait before EndPoint keeps the lap time realistic so the race-time verdict is "OK!".
		Play.Do("drive 100 0 2", "enter CheckPoint1", "drive 90 25 3", "drive 90 0 1", "enter CheckPoint2", "enter CheckPoint3", "wait 10", "enter EndPoint");
		Assert.Equal("2/2", Play.Label("lapCounter"));
		Assert.False(Play.Shown("wrongDirection"));
		Play.Do(Racing.Lap);
		Play.Do("wait 8");
		Assert.Equal("Race Statistics for Harbor Docks", Play.Label("RaceStatsPanel/trackName"));
		int total = Racing.Number("RaceStatsPanel/totalPoints"), cash = Racing.Number("RaceStatsPanel/cashEarned");
		Assert.True(total > 0);
		// Earned cash is the total divided by 200 in integer division, e.g. 45678 gives 228.
		Assert.Equal(total / 200, cash);
		Assert.EndsWith("(OK!)", Play.Label("RaceStatsPanel/raceTime"));
		Assert.Equal(total.ToString(), Play.Label("bestScoreLabel"));
		// 150000 is the new device's starting cash.
		Assert.Equal((150000 + cash) + "$", Play.Label("RaceStatsPanel/cashTotal"));

		Play.Do("send StatsMainMenuButton OnClick", "wait 1");
		Assert.Equal((150000 + cash).ToString(), Play.Label("cashLabel"));
		// After the restart only Race and two Nexts are needed, and the best score and cash come
		// back from saved data.
		Play.Restart(Race, Next, Next, "wait 1");
		Assert.Equal(total.ToString(), Play.Label("bestScoreLabel"));
		Assert.Equal(total, (int)Play.Data.totalPoints);
		Assert.Equal(150000 + cash, (int)Play.Data.cash);
	}

	[Fact]
	public void DriftsScoreWithCombosAndAHitLosesThePartialPoints() {
		Racing.NewDevice();
		Play.Start(Racing.Docks);
		PointsManager points = Racing.On<PointsManager>();
		Play.Do("drive 100 0 1", "enter StartPoint", "drive 80 20 1.5", "drive 80 -20 1.5");
		// During a drift the label is an empty line, the combo line, and the partial points.
		Assert.Matches("^\nDrift Combo x[0-9]+\n[0-9]+$", Play.Label("partialPointsLabel"));
		Assert.Equal("drift angle: 20", Play.Label("driftAngleLabel"));
		Play.Do("drive 80 0 1");
		// A straight second banks the drift points.
		int banked = points.totalPoints;
		Assert.True(banked > 0);
		Assert.Equal(banked + " points", Play.Label("totalPointsLabel"));

		// mistake: a drift the wrong way scores nothing
		Play.Do("drive 60 160 2");
		Assert.Equal(string.Empty, Play.Label("partialPointsLabel"));
		Assert.Equal(banked, (int)points.totalPoints);

		Play.Do("drive 80 0 1", "enter Grandstand", "drive 80 25 0.6");
		int partial = points.partialPoints;
		// Hitting the right wall throws sparks on that side and shows the lost partial points in
		// the label.
		Assert.Contains("sparks on the right", Play.Do("collide WallRight"));
		Assert.Equal("\nPoints Lost!\n" + partial, Play.Label("partialPointsLabel"));
		Play.Do("drive 80 0 1", "wait 2");
		// The lost drift is not banked.
		Assert.True(points.totalPoints < banked + partial);
		Assert.InRange(points.bestDriftAngle, 24.5f, 25.5f);
		Assert.InRange(points.bestDriftSpeed, 79f, 81f);
		Assert.True(points.bestCombo >= 2);
	}

	[Fact]
	public void TimeAttackScoresTheTimeAndFreeRideHasNoLaps() {
		Racing.NewDevice();
		// The time-attack checkbox is set on the track screen before confirming.
		Play.Start(Race, Right, "set timeAttackRaceChk true", Next, Next, "wait 5.5", "drive 120 0 1");
		Assert.Equal("00:00:00", Play.Label("timer"));
		Assert.True(Play.Shown("BestTimePanel"));
		Assert.False(Play.Shown("BestScorePanel"));
		Play.Do("drive 120 0 1", "enter StartPoint", "drive 100 20 3", "drive 100 0 5", "enter CheckPoint1", "wait 8", "enter CheckPoint2", "wait 8", "enter CheckPoint3", "wait 8", "enter EndPoint");
		Assert.StartsWith("NEW BEST LAP TIME FOR Silvia S15!", Play.Label("partialPointsLabel"));
		float best = Racing.Manager.bestLapTimer;

		// mistake: a slower second lap is no best lap
		Play.Do("wait 5", "enter CheckPoint1", "wait 10", "enter CheckPoint2", "wait 10", "enter CheckPoint3", "wait 10", "enter EndPoint", "wait 7");
		// A slower lap leaves the best lap unchanged, both in memory and in the obscured pref,
		// compared to 3 decimals.
		Assert.Equal(best, (float)Racing.Manager.bestLapTimer);
		Assert.Equal(best, PlayerPrefsObscured.GetFloat("bestLapTime_docks_0", 0f), 3);
		float multiplier = Play.Data.tracks[1].timeMultiplier;
		// Time attack points are 400000 times the multiplier cubed, truncated, e.g. 0.9 gives
		// 291600.
		Assert.Equal((int)(400000 * Mathf.Pow(multiplier, 3)), Racing.Number("timeAttackPoints"));

		// free ride on the training ground: no laps, no clock, no wrong way
		Play.Do("send StatsMainMenuButton OnClick", "wait 1", Race, "send MenuManager OnLeftClick", Next, Next, "wait 5.5", "drive 80 30 3");
		// Scene 2 is the training ground, reached with the left arrow.
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal("N/A", Play.Label("lapCounter"));
		Assert.Equal(string.Empty, Play.Label("timer"));
		Assert.False(Play.Shown("BestTimePanel") || Play.Shown("BestScorePanel"));
		Assert.Contains("Drift Combo", Play.Label("partialPointsLabel"));
		Play.Do("drive 60 180 2");
		Assert.False(Play.Shown("wrongDirection"));
		// the training ground's overview camera orbits its centre
		Transform overview = Play.Object("TrackOverviewCamera").transform;
		// A point 120 units along the camera's forward direction lies within 30 of OrbitCenter, so
		// the camera looks at the centre from above.
		Assert.True((overview.position + overview.forward * 120f - Play.Object("OrbitCenter").transform.position).magnitude <= 30f);
		Assert.True(overview.position.y > 10f);

		// Escape pauses the game, and quitting needs the modal's confirmation before the menu
		// (scene 1) loads.
		Play.Do("key Escape", "send QuitButton OnClick", "send ModalOkButton OnClick", "wait 1");
		Assert.Equal(1, Application.loadedLevel);
		Assert.False(Play.Data.submitScore);
	}

	[Fact]
	public void TheBestRaceIsSavedAsAGhostRacedAgainstAndReplayed() {
		Racing.NewDevice();
		Play.Start(Racing.Docks);
		Play.Do("drive 100 0 1", "enter StartPoint", "drive 90 25 3", "drive 90 0 2");
		Play.Do(Racing.Lap);
		Play.Do("wait 5");
		Play.Do(Racing.Lap);
		Play.Do("wait 8");
		// The ghost is kept in plain PlayerPrefs under a key built from track, car index and mode.
		string ghost = PlayerPrefs.GetString("replay_docks_0_driftRace", string.Empty);
		Assert.NotEqual(string.Empty, ghost);

		ReplayManager replay = Racing.Manager.replayManager;
		Play.Do("send ReplayButton OnClick", "wait 1");
		Assert.False(Play.Shown("RaceStatsPanel"));
		Assert.True(replay.isPlaying && !replay.isGhostMode);
		Vector3 before = Racing.Car.transform.position;
		Play.Do("wait 1");
		Assert.NotEqual(before, Racing.Car.transform.position);
		// Playback puts the car at positions taken from the loaded snapshot.
		Assert.True(Racing.Recorded(replay.playbackSnapShot, Racing.Car.transform.position));
		Assert.True(Play.Shown("ReplayPauseButton"));
		Play.Do("send ReplayPauseButton OnClick");
		before = Racing.Car.transform.position;
		Play.Do("wait 1");
		Assert.Equal(before, Racing.Car.transform.position);

		// The restart needs 6.5 s to pass the intro and countdown. The ghost appears only once
		// StartPoint is crossed.
		Play.Do("key Escape", "send StatsRestartButton OnClick", "wait 6.5", "drive 100 0 1");
		Assert.False(Play.Shown("Ghost"));
		Play.Do("enter StartPoint", "drive 60 0 2");
		GameObject car = Play.Object("Ghost");
		Assert.True(car.activeInHierarchy);
		Assert.True(Play.Shown("ghostPositionMarker"));
		Assert.True(Racing.Recorded(Racing.Manager.replayManager.playbackSnapShot, car.transform.position));
		// The ghost runs its own recorded line, apart from the player's car.
		Assert.True(car.transform.position != Racing.Car.transform.position);

		// mistake: a slower race leaves the ghost as it was
		Play.Do(Racing.Lap);
		Play.Do(Racing.Lap);
		Play.Do("wait 8");
		// Only a better race overwrites the saved ghost.
		Assert.Equal(ghost, PlayerPrefs.GetString("replay_docks_0_driftRace", string.Empty));
	}

	[Fact]
	public void PausePhotoRestartMainMenuAndQuit() {
		Racing.NewDevice();
		Play.Start(Racing.Docks);
		Play.Do("drive 100 0 1", "enter StartPoint", "key Escape");
		string time = Play.Label("timer");
		Vector3 at = Racing.Car.transform.position;
		Play.Do("wait 2");
		Assert.True(Play.Shown("PausePanel"));
		Assert.Equal(time, Play.Label("timer"));
		// While paused the timer label and the car position do not change.
		Assert.Equal(at, Racing.Car.transform.position);
		Play.Do("send ResumeButton OnClick", "wait 1");
		Assert.False(Play.Shown("PausePanel"));
		Assert.NotEqual(time, Play.Label("timer"));

		// The cutoff is set one second early so that a file written during this test still passes
		// the timestamp check.
		DateTime shot = DateTime.Now.AddSeconds(-1);
		Play.Do("send PauseButton OnClick", "send PhotoButton OnClick");
		// For the photo the UI camera is hidden and only the share and go-back textures show.
		Assert.False(Play.Shown("UICamera"));
		Assert.True(Play.Shown("shareTexture") && Play.Shown("goBackTexture"));
		Play.Do("tap 600 300");	// mistake: beside the buttons
		Assert.True(Play.Shown("shareTexture"));
		// The top-right tap hits share, which writes a PNG into persistentDataPath.
		Play.Do("tap 1150 70", "wait 1");
		Assert.Contains(Directory.GetFiles(Application.persistentDataPath, "*.png"), f => File.GetLastWriteTime(f) >= shot);
		// The bottom-left tap goes back to the pause panel with the UI.
		Play.Do("tap 120 650");
		Assert.True(Play.Shown("UICamera") && Play.Shown("PausePanel"));
		Assert.False(Play.Shown("shareTexture"));

		Play.Do("send RestartButton OnClick");
		Assert.Equal("Are you sure you want to restart the race?", Play.Label("ModalLabel"));
		Play.Do("send ModalOkButton OnClick", "wait 1");
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(RaceStatus.notStarted, Racing.Manager.raceStatus);
		// A restart begins at normal time scale, though it was ordered from the pause menu.
		Assert.Equal(1f, Time.timeScale);
		Play.Do("wait 5", "send PauseButton OnClick", "send QuitButton OnClick");
		Assert.Equal("Are you sure you want to quit the race?", Play.Label("ModalLabel"));
		Play.Do("send ModalOkButton OnClick", "wait 1");
		Assert.Equal(1, Application.loadedLevel);

		// The pause menu's main-menu button loads the menu without a confirmation modal.
		Play.Do(Race, Next, Next, "wait 5.5", "send PauseButton OnClick", "send MainMenuButton OnClick", "wait 1");
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void IntroDashboardAndThrottleSliderFollowTheCarAndTheOptions() {
		Racing.NewDevice();
		// Options are set to mph units and the throttle slider, then a further track is bought and
		// raced (scene 4), stopping inside the intro.
		Play.Start("set UnitMphChk true", "set throttleSliderChk true", "send OptionsOkButton OnClick",
			Race, Right, Right, Next, "send MenuManager OnBuyOkClick", Next, Next, "wait 3");
		Assert.Equal(4, Application.loadedLevel);
		Assert.True(Play.Shown("IntroSwipeArea"));
		Assert.False(Play.Shown("RaceUI"));
		OrbitCamera flight = Play.Object("IntroCamera").GetComponent<OrbitCamera>();
		// The intro orbit starts at (0, 30, -90) rotated 25 degrees about the x axis.
		Assert.True((Quaternion.Euler(25f, 0f, 0f) * new Vector3(0f, 30f, -90f) - flight.transform.position).magnitude < 0.001f);
		Play.Do("key Escape");	// mistake: no pause during the intro
		Assert.False(Play.Shown("PausePanel"));

		Play.Do("drag IntroSwipeArea 40 0", "wait 5.5");
		Assert.True(Play.Shown("RaceUI"));
		Assert.False(Play.Shown("IntroCamera"));
		// The start particles turn red once the race is running; before the start they are green.
		Assert.Equal(Color.red, Play.Object("StartParticles").GetComponent<ParticleSystem>().startColor);
		Assert.Equal("0 mph", Play.Label("speedLabel"));
		Assert.True(Play.Shown("ThrottleSlider"));
		Assert.False(Play.Shown("buttonControls"));
		UISlider slider = Play.Object("ThrottleSlider").GetComponent<UISlider>();
		MobileCarController controller = Racing.On<MobileCarController>();
		Assert.Equal(0f, slider.value);

		Play.Do("set ThrottleSlider 0.85", "drive 100 0 2");
		// A throttle slider set to 0.85 reads 1 after driving, and the controller's throttle is
		// full.
		Assert.Equal(1f, slider.value);
		Assert.Equal(1f, controller.throttle);
		// 100 km/h is 27.78 m/s, and 27.78 × 2.237 = 62.1, which rounds to 62.
		Assert.Equal("62 mph", Play.Label("speedLabel"));
		Assert.Equal(Mathf.Round(Racing.Car.GetComponent<Rigidbody>().velocity.magnitude * 2.237f) + " mph", Play.Label("speedLabel"));
		Assert.Equal("3", Play.Label("gearLabel"));
		Assert.Equal(Mathf.Round(Racing.On<Drivetrain>().rpm) + string.Empty, Play.Label("RPM_Label"));
		// Releasing the slider drops the throttle to 0.
		Play.Do("send ThrottleSlider SliderRelease", "drive 30 0 1");
		Assert.Equal(0f, controller.throttle);
		Assert.Equal(Mathf.Round(Racing.Car.GetComponent<Rigidbody>().velocity.magnitude * 2.237f) + " mph", Play.Label("speedLabel"));
		Assert.Equal("1", Play.Label("gearLabel"));
	}

	[Fact]
	public void CamerasFollowChangeAndAreKept() {
		Racing.NewDevice();
		Play.Start(Racing.Docks);
		CarCameras cameras = Racing.On<CarCameras>();
		Transform view = Camera.main.transform;
		Play.Do("drive 100 0 1");
		Assert.True(view.position.z < Racing.Car.transform.position.z && view.position.y > 1f);

		Play.Do("key C");
		Assert.Equal(1, cameras.activeCameraIndex);
		Assert.True((view.position - Racing.Part("HoodCamera").position).magnitude < 0.01f);
		// The chosen camera is saved to an obscured pref, and a later race picks it up again.
		Assert.Equal(1, PlayerPrefsObscured.GetInt("activeCameraIndex", 0));
		// From the hood camera (1) one press reaches 3, so index 2 is skipped.
		Play.Do("key C");	// the replay camera is passed over
		Assert.Equal(3, cameras.activeCameraIndex);
		float turn = cameras.x;
		Play.Do("drag MainCamera 200 0 1");	// the free orbit turns with the right button
		Assert.NotEqual(turn, cameras.x);
		// Two presses from 3 land on 1 again, so the cycle wraps around.
		Play.Do("key C", "key C");
		Assert.Equal(1, cameras.activeCameraIndex);

		Play.Do("enter StartPoint");
		Play.Do(Racing.Lap);
		Play.Do(Racing.Lap);
		// The replay zone trigger switches to the stand-still camera at ReplayCam2's position.
		Play.Do("wait 8", "send ReplayButton OnClick", "enter ReplayZone2");
		Assert.Equal(CarCameras.Types.StandStill, cameras.myActiveCamera.type);
		Assert.Equal(Play.Object("ReplayCam2").transform.position, view.position);

		Play.Do("key Escape", "send StatsMainMenuButton OnClick", "wait 1", Race, Next, Next, "wait 1");
		Assert.Equal(1, Racing.On<CarCameras>().activeCameraIndex);

		// the garage camera flies to the car's view, and a press and drag pitches it
		Play.Do("send PauseButton OnClick", "send MainMenuButton OnClick", "wait 1", Race, Next, "wait 4");
		PitchCamera garage = Camera.main.GetComponent<PitchCamera>();
		Assert.True(garage.cameraOnPosition);
		Assert.True((Camera.main.transform.position - garage.targetPosition).magnitude < 0.01f);
		float pitch = garage.cameraLocations[garage.activeLocation].pitch;
		// The rotate press must come before the drag for the drag to change the pitch.
		Play.Do("send MainCamera OnRotatePress", "drag MainCamera 0 3");
		Assert.NotEqual(pitch, garage.cameraLocations[garage.activeLocation].pitch);
		float distance = garage.cameraLocations[garage.activeLocation].distance;
		// Scrolling changes the zoom distance of the current location.
		Play.Do("scroll 1");
		Assert.NotEqual(distance, garage.cameraLocations[garage.activeLocation].distance);

		// the training ground's overview camera turns with a drag
		Play.Do("key Escape", "send MenuManager OnLeftClick", Next, Next, "wait 5.5");
		OrbitCamera_old overview = Play.Object("TrackOverviewCamera").GetComponent<OrbitCamera_old>();
		float azimuth = overview.azimuthAngle;
		Play.Do("drag TrackOverviewCamera 200 0");
		Assert.NotEqual(azimuth, overview.azimuthAngle);
	}

	[Fact]
	public void MusicVolumesMinimapSparksLightsAndTrackEffects() {
		Racing.NewDevice();
		Play.Start(Race, Right, Next, Next, "wait 1");
		RaceAudioManager audio = Play.Object("RaceManager").GetComponent<RaceAudioManager>();
		Assert.Equal("Drift Night", Play.Label("SongTitle"));
		Assert.True(audio.backgroundMusicSource.isPlaying);
		// The brake lights are on while the car stands at the start and go off once it drives.
		Assert.True(Racing.Part("BrakeLights").gameObject.activeSelf);
		Assert.Equal(Color.green, Play.Object("StartParticles").GetComponent<ParticleSystem>().startColor);
		Assert.False(Play.Shown("Crowd"));

		Transform marker = Play.Object("carPositionMarker").transform;
		float y = marker.localPosition.y;
		Play.Do("wait 4.5", "drive 100 0 1");
		Assert.False(Racing.Part("BrakeLights").gameObject.activeSelf);
		Assert.True(marker.localPosition.y > y);
		// The blob shadow is kept at a fixed offset above the car's position.
		Assert.True((Racing.Car.transform.position + Vector3.up * 8.246965f - Racing.Part("BlobShadow").position).magnitude < 0.001f);
		// With the throttle slider off, the NGUI throttle input stays 0.
		Assert.Equal(0f, Racing.On<MobileCarController>().NGUIThrottleInput);

		Play.Do("enter Grandstand");
		// Entering Grandstand shows the crowd and fireworks, and a drift that follows hides the
		// crowd.
		Assert.True(Play.Shown("Crowd") && Play.Shown("Fireworks"));
		Play.Do("drive 80 25 0.6");
		Assert.False(Play.Shown("Crowd"));
		Play.Do("collide WallRight");
		Assert.True(Racing.Part("RightSparkles").GetComponent<ParticleSystem>().isPlaying);
		Play.Do("drive 80 0 1");
		Assert.False(Racing.Part("RightSparkles").GetComponent<ParticleSystem>().isPlaying);

		// the rating prompt waits while the player races
		UniRate.Instance.PromptIfNetworkAvailable();
		// A rating prompt during a race is deferred: the flag is set and no prompt is shown.
		Assert.True(Play.Data.shouldPromptLater);

		// mistake: volumes changed, then cancelled
		Play.Do("send PauseButton OnClick", "send OptionsButton OnClick", "set musicVolumeSld 0.3", "set soundsVolumeSld 0.5");
		Assert.Equal(0.3f, audio.backgroundMusicSource.volume, 3);
		Assert.Equal(0.5f, AudioListener.volume, 3);
		Play.Do("send OptionsCancelButton OnClick");
		// Cancel restores both volumes as they were when the options opened.
		Assert.Equal(1f, audio.backgroundMusicSource.volume, 3);
		Assert.Equal(1f, AudioListener.volume, 3);
		Play.Do("send OptionsButton OnClick", "set musicVolumeSld 0.3", "send OptionsOkButton OnClick", "send ResumeButton OnClick");
		// Only the confirmed music volume is saved.
		Assert.Equal(0.3f, PlayerPrefsObscured.GetFloat("musicVolume", 1f), 3);

		Play.Do("wait 40");
		// After about 40 s more, the next track in the playlist is playing.
		Assert.Equal("Harbor Lights", Play.Label("SongTitle"));
	}
}
