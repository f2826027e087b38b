/*
 * Runs one race scene from spawn to results. Awake finds the shared PersistentData and the UI,
 * then Init spawns and places the player car, reads the selected track and mode, and orders the
 * checkpoints. FixedUpdate drives UpdateRace, which runs the pre-race countdown, the timers,
 * checkpoint progress and lap changes, and hands off to EndRace every step. EndRace computes
 * points and cash, saves best results and ghost replays, and fills the statistics panel. Pause,
 * photo, replay and share actions and the level-exit paths run from UI calls, and level loads can
 * wait for an interstitial ad to close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Reads and writes the savegame through persistentData. Ghost and replay recording go through
/// replayManager. The car's per-step inputs are set through carDynamics.carController.
/// </summary>
public class RaceManager : MonoBehaviour {

	// PUBLIC VARIABLES
	public GameObject carPlaceHolder;
	public GameObject playerCar;
	public GameObject spawnPosition;
	public GameObject spawnPositionReverse;
	public GameObject waypointContainer;
	public GameObject waypointContainerReverse;
	public GameObject wrongDirection;
	public GameObject raceStatsPanel;
	public GameObject pausePanel;
	public GameObject BottomUI;
	public GameObject TopLeftUI;
	public GameObject infoPanel;
	
	public UILabel timer;
	public UILabel bestTimer;
	public UILabel bestScoreLabel;
	public UILabel currentTimer;
	public UILabel counter;
	public UILabel lapCounter;
	public UILabel timeLeftTimer;
	public UILabel LoadingLabel;
	public UILabel totalPointsLabel;
	
	public MyPhysicMaterial[] physicMaterials = new MyPhysicMaterial[0];
	public string trackName;
	/// <summary>
	/// Set from the selected track in Init and multiplied for time attack races. It also sizes
	/// lapTimes.
	/// </summary>
	public int numberOfLaps = 1;
	/// <summary>
	/// Base time in seconds from the track plus the vehicle's percentage bonus. The race may last
	/// twice this value, and finishing faster than it raises the points multiplier above 1.
	/// </summary>
	public int timeLimitForBonus;
	public int previousLevelIndex;
	/// <summary>
	/// Level to load once an interstitial ad closes. It is kept as a field because
	/// OnInterstitialClosed runs after PreLoadLevel has returned.
	/// </summary>
	private int nextLevel;
	
	/// <summary>
	/// Seconds of delay before the 3-2-1 countdown begins; timerBefore counts it down.
	/// </summary>
	public int secondsBeforeCountDown = 2;
	private float timerBefore;
	
	public int countDownSeconds = 3;
	/// <summary>
	/// Counts down from countDownSeconds to -2 during the start sequence. EndRace later reuses it
	/// as the post-race wait timer.
	/// </summary>
	public float timerCountDown;
	/// <summary>
	/// The whole-second value shown on the counter. It is compared with oldCount so that the label
	/// and its sound change only once per second.
	/// </summary>
	public int count;
	private int oldCount;
	
	public int secondsToWaitAfterRace = 3;
	
	/// <summary>
	/// Total race time. In time attack it runs only after the start line is passed; in drift races
	/// it runs from the green light.
	/// </summary>
	private float raceTimer;
	/// <summary>
	/// Time of the previous lap in this race. A lap can only become a new best if it beats this
	/// value, or if it is the first lap (value 0).
	/// </summary>
	private float oldLapTimer;
	public float lapTimer;
	/// <summary>
	/// Grace time shown once raceTimer passes 90% of the allowed total (timeLimitForBonus * 2).
	/// When it reaches 0, the race ends as failed.
	/// </summary>
	public float leftTimer;
	/// <summary>
	/// Throttles the points-earned sound to at most one play per 0.075 seconds.
	/// </summary>
	private float pointsTimer;
	
	public int currentLap = 1;
	/// <summary>
	/// One entry per lap holding that lap's running time. It is resized to numberOfLaps in Init.
	/// </summary>
	public float[] lapTimes = new float[1];
	
	public RaceStatus raceStatus;
	public bool freerideMode;
	public bool isPaused;
	public ReplayManager replayManager;
	public MiniMapManager miniMapManager;

	// PRIVATE COMPONENTS
	private CarDynamics carDynamics;
	private Drivetrain drivetrain;
	private Axles axles;
	private PointsManager pointsManager;
	private RaceAudioManager raceAudioManager;
	private WrongDirectionChecker wrongDirectionChecker;
	private CarCameras carCameras;
	private WaypointEditor waypointEditor;
	[HideInInspector]
	public PersistentData persistentData; // a reference to the PersistentData script to access the savegame
	private CountryDetection countryDetection;
	private UIRoot uiRoot;
	private Camera NGUICamera;
	
	// CHECKPOINTS
	public CheckPoint startPoint;
	public CheckPoint endPoint;
	public GameObject checkPointsContainer;
	
	private CheckPoint[] checkPoints;
	public CheckPoint nextCheckPoint;
	/// <summary>
	/// Index into checkPoints of the next checkpoint to pass. It is reset to 0 at each new lap.
	/// </summary>
	public int i;
	
	private int indexC;
	private string formattedTime;
	/// <summary>
	/// Set once the end-of-race rewards have been written, so they are not granted again on later
	/// steps.
	/// </summary>
	private bool persistentDataUpdated;
	
	public ObscuredFloat bestLapTimer = 0.0f;
	public ObscuredInt bestScore = 0;
	
	/// <summary>
	/// Ratio of timeLimitForBonus to raceTimer, used to scale the end-of-race points.
	/// </summary>
	private ObscuredFloat timeMultiplier;
	
	/// <summary>
	/// Key suffix for saved best results. In career mode it is the championship id and track id;
	/// otherwise it is the track id and vehicle index.
	/// </summary>
	private string bestId = string.Empty;
	private string championshipId = string.Empty;
	private string bestScoreText = string.Empty;
	private string bestLapText = string.Empty;
	private ObscuredInt cashEarned = 0;

	// SCREEN SHOT
	public GUITexture shareTexture;
	public GUITexture logoTexture;
	public GUITexture goBackTexture;
	private bool shareHit = false;
	private bool oldShareHit = false;
	private ParticleSystem particleSystem;
	private float originalSize;
	private bool isShareScreen;
	
	// REPLAY AND GHOST
	public bool isLapStarted;
	public bool isRaceEnded;
	private string replayId;
	public bool isInitReplay;
	
	// RACE END
	private bool isSuccess;
	private bool israceStatsPanelUpdated;
	private bool isPhotoMode;
	private bool isNewBestLap;
	private bool newChampUnlocked = false;
	private int newChampUnlockedIndex = -1;
	/// <summary>
	/// Text shown on the counter while the post-race wait runs, such as a time-up or race-ended
	/// message.
	/// </summary>
	private string endRaceReason = string.Empty;
	
	// TIME ATTACK
	private Championship.Track track;
	
	private int driftPoints;
	private int timeAttackPoints;
	private int totalPoints;
	private int driftBonusPoints;
	/// <summary>
	/// Guard flags so that each post-race wait in EndRace loads timerCountDown only once.
	/// </summary>
	private bool isTimerUpdated1;
	private bool isTimerUpdated2;
	
	void Awake() {
	
		// remove object parenting
		this.transform.parent.parent = null;
		
		// find scripts
		persistentData = UnityEngine.Object.FindObjectOfType(typeof(PersistentData)) as PersistentData;
		countryDetection = UnityEngine.Object.FindObjectOfType(typeof(CountryDetection)) as CountryDetection;
		uiRoot = UnityEngine.Object.FindObjectOfType(typeof(UIRoot)) as UIRoot;
		
		// get particle system
		particleSystem = GameObject.Find("ParticleTrack").GetComponent<ParticleSystem>();
		if (replayManager == null) {
			replayManager = this.GetComponent<ReplayManager>();
		}
		// Kept so the particle size can be restored after pausing sets it to 0.
		originalSize = particleSystem.startSize;
		
		// get nguicamera
		NGUICamera = uiRoot.GetComponentInChildren<Camera>();
		
		// on race start, get rid of the background texture
		persistentData.guiSplashTexture.texture = null;
		// Hides the splash, loading and saving images left over from the menu scene.
		persistentData.guiLoadingTexture.gameObject.SetActive(false);
		persistentData.guiSavingTexture.gameObject.SetActive(false);
		
		// unload unused assets
		Resources.UnloadUnusedAssets();
		
		// Init needs the references found above, so it must run after them.
		Init();
	}

	void Init() {
		
		// if showAds, handle interstitial closed event
		if (persistentData.showAds) {
			persistentData.RequestInterstitial();
			GoogleMobileAdsUnity.interstitial.OnAdClosed += OnInterstitialClosed;
		}
		
		if (persistentData != null) {
			// hide loading Label
			if (LoadingLabel != null) {
				LoadingLabel.gameObject.SetActive(false);
			}

			indexC = persistentData.selectedVehicle;
			
			// With no car placed in the scene, the selected vehicle's prefab is loaded from its
			// resource path at the spawn point. A preset car is moved there instead.
			if (playerCar == null) {
				playerCar = (GameObject) Instantiate(Resources.Load(persistentData.vehicles[indexC].prefabPath), spawnPosition.transform.position, spawnPosition.transform.rotation);
			}
			else {
				// The body is made kinematic while it is moved, so the transform can be set
				// directly at the spawn point before physics resumes.
				playerCar.rigidbody.isKinematic = true;
				playerCar.transform.position = spawnPosition.transform.position;
				playerCar.transform.rotation = spawnPosition.transform.rotation;
				playerCar.rigidbody.isKinematic = false;
			}
			playerCar.transform.parent = carPlaceHolder.transform;
			
			playerCar.SetActive(true);
			
			pointsManager = playerCar.GetComponent<PointsManager>();
			raceAudioManager = this.GetComponent<RaceAudioManager>();
			drivetrain = playerCar.GetComponent<Drivetrain>();
			carDynamics = playerCar.GetComponent<CarDynamics>();
			axles = playerCar.GetComponent<Axles>();
			
			if (physicMaterials.Length > 0) {
				carDynamics.physicMaterials = physicMaterials;
			}
			
			// disable caliperModels
			foreach (Wheel wheel in axles.allWheels) {
				if (wheel.caliperModel != null) {
					DestroyImmediate(wheel.caliperModel.gameObject);
					wheel.caliperModel = null;
				}
			}
			
			wrongDirectionChecker = playerCar.GetComponent<WrongDirectionChecker>();
			
			// set default controller
			carDynamics.SetController(carDynamics.controller.ToString());
			
			// get carCameras script
			carCameras = playerCar.GetComponent<CarCameras>();
			// The camera script stays off while the car is positioned, and is turned back on once
			// the main camera is placed on the car.
			carCameras.enabled = false;
			
			persistentData.showLeaderBoardOnLevelLoad = false;
			persistentData.tracks[persistentData.selectedTrack].wrongDirection = false;
			
			trackName = persistentData.tracks[persistentData.selectedTrack].name;
			numberOfLaps = persistentData.tracks[persistentData.selectedTrack].numberOfLaps;
			// The vehicle adds a percentage of the track's base limit. For example, a base of 100
			// with 10% gives 100 + round(100 * 0.1) = 110 seconds.
			timeLimitForBonus = persistentData.tracks[persistentData.selectedTrack].timeLimitForBonus + Mathf.RoundToInt(persistentData.tracks[persistentData.selectedTrack].timeLimitForBonus * (persistentData.vehicles[indexC].maxRaceTimePercentageToAdd/100f));
			
			float positionShift = 0f;
			// Time attack multiplies both laps and time limit by the track's factor. With a factor
			// of 3, 1 lap and 110 s become 3 laps and 330 s. The start position is also moved back
			// by positionShift.
			if (persistentData.raceMode == RaceMode.timeAttackRace) {
				numberOfLaps *= persistentData.tracks[persistentData.selectedTrack].lapMultiplierForTimeAttack;
				timeLimitForBonus *= persistentData.tracks[persistentData.selectedTrack].lapMultiplierForTimeAttack;
				positionShift = persistentData.tracks[persistentData.selectedTrack].positionShift;
			}
			
			// Training tracks count as free ride. Free ride disables the ghost or replay and hides
			// both best-result labels.
			freerideMode = (persistentData.tracks[persistentData.selectedTrack].trainingTrack || persistentData.raceMode == RaceMode.freeRide);
			wrongDirectionChecker.freerideMode = freerideMode;
			
			replayManager.isActive = !freerideMode;
			if (freerideMode) {
				bestTimer.transform.parent.gameObject.SetActive(false);
				bestScoreLabel.transform.parent.gameObject.SetActive(false);
			}
			else {
				// Drift races show only the best score, and time attack shows only the best lap
				// time.
				if (persistentData.raceMode == RaceMode.driftRace) {
					bestTimer.transform.parent.gameObject.SetActive(false);
				}
				else if (persistentData.raceMode == RaceMode.timeAttackRace) {
					bestScoreLabel.transform.parent.gameObject.SetActive(false);
				}
			}
			
			// Reverse driving uses the reverse waypoint container if there is one. Otherwise it
			// flips the direction flag of the forward container's editor before building its
			// spline.
			if (persistentData.tracks[persistentData.selectedTrack].inverseDirection) {
				if (waypointContainerReverse != null) {
					wrongDirectionChecker.waypointContainer = waypointContainerReverse;
					waypointEditor = waypointContainerReverse.GetComponent<WaypointEditor>();
					if (waypointEditor != null) {
						waypointEditor.InitSpline(false);
					}
				}
				else {
					wrongDirectionChecker.waypointContainer = waypointContainer;
					if (waypointContainer != null) {
						waypointEditor = waypointContainer.GetComponent<WaypointEditor>();
					}
					if (waypointEditor != null) {
						waypointEditor.inverseDirection = !waypointEditor.inverseDirection;
						waypointEditor.InitSpline(false);
					}
				}
				
				if (spawnPositionReverse != null) {
					// The car is placed positionShift units behind the spawn marker along the
					// marker's forward axis. The shift is 0 outside time attack.
					playerCar.transform.position = spawnPositionReverse.transform.position - spawnPositionReverse.transform.forward * positionShift;
					playerCar.transform.rotation = spawnPositionReverse.transform.rotation;
				}
			}
			else {
				wrongDirectionChecker.waypointContainer = waypointContainer;
				if (waypointContainer != null) {
					waypointEditor = waypointContainer.GetComponent<WaypointEditor>();
				}
				if (waypointEditor != null) {
					waypointEditor.InitSpline(false);
				}
			
				if (spawnPosition != null) {
					playerCar.transform.position = spawnPosition.transform.position - spawnPosition.transform.forward * positionShift;
					playerCar.transform.rotation = spawnPosition.transform.rotation;
				}
			}

			// Starts the main camera at the car so the camera script does not sweep in from the
			// camera's old position.
			Camera.main.transform.position = playerCar.transform.position;
			Camera.main.transform.rotation = playerCar.transform.rotation;
			carCameras.activeCamera = Camera.main;

			carCameras.distanceMin += persistentData.vehicles[indexC].distanceMinShift;
			
			carCameras.enabled = true;
		}
		else if (playerCar) {
			playerCar.transform.parent = carPlaceHolder.transform;
			
			pointsManager = playerCar.GetComponent<PointsManager>();
			raceAudioManager = this.GetComponent<RaceAudioManager>();
			drivetrain = playerCar.GetComponent<Drivetrain>();
			carDynamics = playerCar.GetComponent<CarDynamics>();
			
			if (physicMaterials.Length > 0) {
				carDynamics.physicMaterials = physicMaterials;
			}
			
			playerCar.SetActive(true);
		}
		
		miniMapManager.carTransform = playerCar.transform;
		
		
		// Loads both countdown timers. UpdateRace runs timerBefore first and then timerCountDown.
		timerBefore = secondsBeforeCountDown;
		timerCountDown = countDownSeconds;
		
		// hide counter
		if (counter != null) {
			counter.gameObject.SetActive(false);
		}
		
		// StartPoint & EndPoint
		if (startPoint != null) {
			// With no separate end point, a copy of the start point at the same position, parent
			// and scale serves as the finish line.
			if (endPoint == null || endPoint == startPoint) {
				endPoint = Instantiate(startPoint, startPoint.transform.position, startPoint.transform.rotation) as CheckPoint;
				endPoint.transform.name = "EndPoint";
				endPoint.transform.parent = startPoint.transform.parent;
				endPoint.transform.localScale = startPoint.transform.localScale;
			}
			
			// Reverse driving swaps the two points, so the car starts on the old finish trigger
			// and ends on the old start trigger.
			if (persistentData.tracks[persistentData.selectedTrack].inverseDirection) {
				CheckPoint t = startPoint;
				startPoint = endPoint;
				endPoint = t;
			}
			
			// set wrongdirectionchecker for the startpoint and endpoint
			if (wrongDirectionChecker != null) {
				startPoint.wrongDirectionChecker = wrongDirectionChecker;
				endPoint.wrongDirectionChecker = wrongDirectionChecker;
			}
			
			// The finish stays hidden until UpdateRace has run through every checkpoint.
			endPoint.gameObject.SetActive(false);
		}
		else {
			Debug.LogWarning("RaceManager: Startpoint has not been initialized.  (" + transform.name + ")");
		}
		
		// search for checkpoints
		FindCheckPoints();
		ResetCheckPoints();
		
		lapTimes = new float[numberOfLaps];
		currentLap = 1;
		
		// Grace time is 20% of the allowed total. With a 110 s limit the total allowed is 220 s,
		// the warning starts at 198 s, and the grace time is 22 s.
		leftTimer = timeLimitForBonus * 2 * 0.1f;
		
		// Championship name with the spaces removed and lowercased, used as a key prefix. For
		// example, "Pro Series" becomes "proseries".
		championshipId = persistentData.championships[persistentData.selectedChampionship].name.ToString().Trim().Replace(" ", string.Empty).ToLower();
		if (persistentData.careerMode) {
			track = persistentData.championships[persistentData.selectedChampionship].tracks[persistentData.selectedTrackInChampionship];
			bestId = championshipId + "_" + persistentData.tracks[track.index].id;
			// Career mode compares against the championship track's maximum points. Other modes
			// read the best time and score stored per vehicle and track.
			bestScore = track.maxPoints;
		}
		else {
			bestId = persistentData.tracks[persistentData.selectedTrack].id + "_" + indexC;
			bestLapTimer = persistentData.vehicles[indexC].tracksBestResult[persistentData.selectedTrack].bestTime;
			bestScore = persistentData.vehicles[indexC].tracksBestResult[persistentData.selectedTrack].bestScore;
		}
		// Ghost data is stored per best-result key and race mode, so drift and time attack replays
		// of the same track stay separate.
		replayId = bestId + "_" + persistentData.raceMode;
		
		bestTimer.text = FormatTime(bestLapTimer);
		bestScoreLabel.text = bestScore + string.Empty;
	}
	
	void Start() {
		if (persistentData.showAds) {
			persistentData.HideBanner();
		}
		
		// Applies the saved paint, parts and tuning to the car before the replay system starts.
		UpdateVehicle();
		
		// Only when replay is active (not free ride): loads any saved ghost for this key and links
		// it to the minimap.
		if (replayManager.isActive) {
			replayManager.raceManager = this;
			replayManager.playerIndexC = indexC;
			replayManager.LoadPlaybackData(replayId);
			replayManager.InitGhost(persistentData.transparentGhost);
			miniMapManager.ghostTransform = replayManager.playbackTransform;
		}
	}
	
	/// <summary>
	/// Applies the selected vehicle's saved customizations and tuning to the spawned car through
	/// PersistentData.
	/// </summary>
	void UpdateVehicle() {
		int indexBodyColor = 0;
		int indexVinyl = 0;
		
		// Falls back to color or vinyl index 0 when the saved selection is past the end of the
		// owned list.
		if (persistentData.vehicles[indexC].customizations.selectedBodyColor < persistentData.vehicles[indexC].customizations.ownedBodyColors.Length) {
			indexBodyColor = persistentData.vehicles[indexC].customizations.ownedBodyColors[persistentData.vehicles[indexC].customizations.selectedBodyColor].indexBodyColor;
		}
		
		if (persistentData.vehicles[indexC].customizations.selectedVinyl < persistentData.vehicles[indexC].customizations.ownedVinyls.Length) {
			indexVinyl = persistentData.vehicles[indexC].customizations.ownedVinyls[persistentData.vehicles[indexC].customizations.selectedVinyl].indexVinyl;
		}
		
		// Only the most recently chosen of body color or vinyl is applied.
		if (persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor) {
			persistentData.ChangeBodyColor(playerCar, indexBodyColor, indexC);
		}
		else {
			persistentData.ChangeVinyl(playerCar, indexVinyl, indexC);
		}
		
		int indexCustomizationRims = persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].indexRim;
		persistentData.ChangeRims(playerCar, indexCustomizationRims, indexC, false);
		
		// The rim's colors are stored as a comma-separated string, and the selected rim color
		// indexes into it. For example, "3,5,7" with selectedRimColor 1 gives color 5.
		string[] splitIndexColorRims = persistentData.vehicles[indexC].customizations.ownedRims[ persistentData.vehicles[indexC].customizations.selectedRim].indexColors.Split(',');
		int indexCustomizationRimsColor = int.Parse(splitIndexColorRims[persistentData.vehicles[indexC].customizations.ownedRims[ persistentData.vehicles[indexC].customizations.selectedRim].selectedRimColor]);
		persistentData.ChangeRimsColor(indexCustomizationRimsColor);

		int indexCustomizationTires = persistentData.vehicles[indexC].customizations.ownedTires[persistentData.vehicles[indexC].customizations.selectedTire].indexTire;
		persistentData.ChangeTiresCustomization(indexCustomizationTires, indexC);
		
		// performance packages
		if (persistentData.vehicles[indexC].customizations.ownedEnginePerformances.Length > 0) {
			int indexEnginePerformance = persistentData.vehicles[indexC].customizations.ownedEnginePerformances[persistentData.vehicles[indexC].customizations.selectedEnginePerf].indexPerf;
			persistentData.ChangeEnginePerformance(playerCar, indexEnginePerformance, indexC);
		}
		
		// Turbo is only switched on by an aftermarket part, never switched off, so a factory turbo
		// is kept.
		if (!drivetrain.turboCharged) {
			drivetrain.turboCharged = persistentData.vehicles[indexC].customizations.isTurboAfterMarket;
		}
		
		if (persistentData.vehicles[indexC].customizations.ownedTurboPerformances.Length > 0) {
			int indexTurboPerformance = persistentData.vehicles[indexC].customizations.ownedTurboPerformances[persistentData.vehicles[indexC].customizations.selectedTurboPerf].indexPerf;
			persistentData.ChangeTurboPerformance(playerCar, indexTurboPerformance, indexC);
		}
		
		if (persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances.Length > 0) {
			int indexFirmwarePerformance = persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances[persistentData.vehicles[indexC].customizations.selectedFirmwarePerf].indexPerf;
			persistentData.ChangeFirmwarePerformance(playerCar, indexFirmwarePerformance, indexC);
		}
		
		if (persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances.Length > 0) {
			int indexAirIntakePerformance = persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances[persistentData.vehicles[indexC].customizations.selectedAirIntakePerf].indexPerf;
			persistentData.ChangeAirIntakePerformance(playerCar, indexAirIntakePerformance, indexC);
		}
		
		if (persistentData.vehicles[indexC].customizations.ownedExhaustPerformances.Length > 0) {
			int indexExhaustPerformance = persistentData.vehicles[indexC].customizations.ownedExhaustPerformances[persistentData.vehicles[indexC].customizations.selectedExhaustPerf].indexPerf;
			persistentData.ChangeExhaustPerformance(playerCar, indexExhaustPerformance, indexC);
		}
		
		if (persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances.Length > 0) {
			int indexWeightRedPerformance = persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances[persistentData.vehicles[indexC].customizations.selectedWeightRedPerf].indexPerf;
			persistentData.ChangeWeightRedPerformance(playerCar, indexWeightRedPerformance, indexC);
		}
		
		if (persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances.Length > 0) {
			int indexSuspHeightPerformance = persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances[persistentData.vehicles[indexC].customizations.selectedSuspHeightPerf].indexPerf;
			persistentData.ChangeSuspHeightPerformance(playerCar, indexSuspHeightPerformance, indexC);
		}
		
		// car tuning
		persistentData.ApplyWheelTuning(carDynamics, indexC, persistentData.vehicles[indexC].customizations.selectedFrontCamberFactor, persistentData.vehicles[indexC].customizations.selectedRearCamberFactor, persistentData.vehicles[indexC].customizations.selectedSteeringAngleFactor);
		
		persistentData.ApplyTireTuning(carDynamics, indexC, false);
		persistentData.ApplyWeightDistrTuning(carDynamics, indexC, persistentData.vehicles[indexC].customizations.selectedWeightDistrFactor);
		
		// gearbox tuning
		for (int i = 0; i < persistentData.vehicles[indexC].customizations.selectedGearRatios.Length; i++) {
			persistentData.ApplyGearRatiosTuning(drivetrain, indexC, i + 1, persistentData.vehicles[indexC].customizations.selectedGearRatios[i]);
		}
		
		persistentData.ApplyGearRatiosTuning(drivetrain, indexC, 0, persistentData.vehicles[indexC].customizations.selectedFinalRatio);
		
		// shift time
		if (persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances.Length > 0) {
			int indexShiftTimePerformance = persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances[persistentData.vehicles[indexC].customizations.selectedShiftTimePerf].indexPerf;
			persistentData.ChangeShiftTimePerformance(playerCar, indexShiftTimePerformance, indexC);
		}
	}
	
	
	/// <summary>
	/// Collects the checkpoints and sorts them based on directions
	/// </summary>
	void FindCheckPoints() {
		if (checkPointsContainer != null) {
			// Checkpoints are taken in hierarchy order, and the reverse direction reads that order
			// backwards. For example, children A, B, C become C, B, A.
			CheckPoint[] tempArray = checkPointsContainer.GetComponentsInChildren<CheckPoint>();
			checkPoints = new CheckPoint[tempArray.Length];
			
			int i = 0;
			int j = 0;			
			if (!persistentData.tracks[persistentData.selectedTrack].inverseDirection) {
				for (i = 0; i < tempArray.Length; i++) {
					
					// set wrongDirectionChecker
					if (wrongDirectionChecker != null) {
						tempArray[i].wrongDirectionChecker = wrongDirectionChecker;
					}
					
					checkPoints[i] = tempArray[i];
				}
			}
			else {
				// the array is in reverse, 
				// index 0 should be checkPoint.count - 1
				// index checkPoint.count - 1 should be 0
				for (i = tempArray.Length - 1; i >= 0; i--) {
					
					// set wrongDirectionChecker
					if (wrongDirectionChecker != null) {
						tempArray[i].wrongDirectionChecker = wrongDirectionChecker;
					}
			
					checkPoints[j] = tempArray[i];
					j++;
				}
			}
		}
		else {
			Debug.LogWarning("RaceManager: checkPointsContainer has not been initialized.  (" + transform.name + ")");
			// An empty array lets UpdateRace go straight to the end point.
			checkPoints = new CheckPoint[0];
		}
	}
	
	void Update() {
		
		// display share screenshot
		if (isPhotoMode) {
			AudioListener.pause = true;
			
			oldShareHit = shareHit;
			
			// hit detection mobile versus editor+flash
			if (Input.GetMouseButton(0) && Input.touchCount == 0) {
				shareHit = shareTexture.HitTest(Input.mousePosition);
			}
			else if (Input.touchCount == 1) {
				shareHit = shareTexture.HitTest(Input.GetTouch(0).position);
			}
			
			// only call once instead of every update
			if (shareHit && shareHit != oldShareHit) {
				shareTexture.gameObject.SetActive(false);
				goBackTexture.gameObject.SetActive(false);
				isShareScreen = true;
				
				StartCoroutine(SaveAndShare());
			}
			
			bool goBackHit = false;
			// hit detection mobile versus editor+flash
			if (Input.GetMouseButton(0) && Input.touchCount == 0) {
				goBackHit = goBackTexture.HitTest(Input.mousePosition);
			}
			else if (Input.touchCount == 1) {
				goBackHit = goBackTexture.HitTest(Input.GetTouch(0).position);
			}
			
			// if pressing the exit button
			if (goBackHit) {
				EnablePauseMode();
			}
		}
	}
	
	void FixedUpdate() {
		// The race runs on the physics step. Inside FixedUpdate, Time.deltaTime returns the fixed
		// timestep, so the timers advance in fixed increments.
		UpdateRace();
	}
	
	/// <summary>
	/// Updates the race
	/// </summary>
	void UpdateRace() {
		if (counter != null) {
			if (timerBefore > 0) {
				// Pre-countdown delay; nothing is shown until it reaches 0.
				timerBefore -= Time.deltaTime;
			}
			else {
				// The countdown continues to -2 so that "GO!" stays visible for about two seconds
				// after the start.
				if (timerCountDown >= -2) {
					if (raceStatus != RaceStatus.ended) {
						timerCountDown -= Time.deltaTime;
						counter.gameObject.SetActive(true);
						
						oldCount = count;
						// CeilToInt rounds the timer up to a whole second. With 3 seconds, a timer
						// of 2.98 shows "3", and -0.5 gives 0, which shows "GO!". Negative counts
						// leave the text unchanged.
						count = Mathf.CeilToInt(timerCountDown);
						if (oldCount != count) {
							if (count > 0) {
								counter.text = count + string.Empty;
								if (raceAudioManager != null) {
									raceAudioManager.raceCountDownSource.PlayOneShot(raceAudioManager.raceCountDown, AudioListener.volume);
								}
							}
							else if (count == 0) {
								counter.text = "GO!";
								if (raceAudioManager != null) {
									raceAudioManager.raceStartSource.PlayOneShot(raceAudioManager.raceStart, AudioListener.volume);
								}
							}
						}
					}
				} 
				else {
					// Once past -2, the label is cleared, but only before the race ends, because
					// EndRace uses the same label.
					if (raceStatus != RaceStatus.ended) {
						counter.text = string.Empty;
					}
				}
			}
		}
		
		// The race starts when the countdown reaches zero. The ended state is never overwritten by
		// this.
		if (timerCountDown <= 0) {
			if (raceStatus != RaceStatus.ended) {
				raceStatus = RaceStatus.started;
			}
		}
		
		if (raceStatus == RaceStatus.started) { // RACE STARTED
			if (carDynamics) {
				carDynamics.carController.started = true;
			}
			
			// do timer and time limit checks when not in freeridemode
			if (!freerideMode) {
				// if startpoint has been passed and points are enabled, increment racetimer
				if (((persistentData.raceMode == RaceMode.timeAttackRace) && (startPoint.passed)) || (persistentData.raceMode == RaceMode.driftRace)) {
					pointsManager.pointsCalcEnabled = true;
					raceTimer += Time.deltaTime;
				}
				
				// increment laptimer regardless
				if (startPoint.passed) {
					lapTimer += Time.deltaTime;
				}
			
				// Stores the running time of the current lap, so the entry ends up holding that
				// lap's time when the lap closes.
				lapTimes[currentLap - 1] = lapTimer;
				
				// The warning starts at 90% of twice the limit. From then on leftTimer counts
				// down, and reaching 0 ends the race as failed with "TIME  UP!".
				if (raceTimer >= (timeLimitForBonus * 2 * 0.9f) && timeLeftTimer != null) {
					if (leftTimer > 0) {
						timeLeftTimer.gameObject.SetActive(true);
						leftTimer -= Time.deltaTime;
						timeLeftTimer.text = FormatTime(leftTimer);
					}
					else {
						timeLeftTimer.gameObject.SetActive(false);
						raceStatus = RaceStatus.ended;
						endRaceReason = "TIME  UP!";
						isSuccess = false;
						leftTimer = 0;
					}
				}
				
				formattedTime = FormatTime(raceTimer);
				timer.text = formattedTime;
				currentTimer.text = FormatTime(lapTimer);
			}
			else {
				// if freeRide, enable points calculation
				pointsManager.pointsCalcEnabled = true;
			}
		}
		else { // RACE NOT STARTED YET
			// Before the start, the car is held with full brake and clutch and throttle at -1.
			if (carDynamics) {
				carDynamics.carController.started = false;
				carDynamics.carController.externalThrottleInput = -1;
				carDynamics.carController.externalBrakeInput = 1;
				carDynamics.carController.externalClutchInput = 1;
			}
		}
		
		if (lapCounter != null) {
			if (!freerideMode) {
				lapCounter.text = currentLap + "/" + numberOfLaps;
			}
			else {
				lapCounter.text = "N/A";
			}
		}
		
		// SHOW WRONG DIRECTION WARNING
		if (wrongDirectionChecker != null && !freerideMode) { 
			// Progress and the points sound only advance while the car faces the right way or the
			// race is over. Otherwise the wrong-direction warning is shown.
			if (!wrongDirectionChecker.wrongDirection || (raceStatus == RaceStatus.ended)) {
				
				if (wrongDirection != null) { 
					wrongDirection.SetActive(false);
				}
				
				// Plays the points sound while points are changing, the car has a wheel on the
				// track, and scoring is on.
				if (pointsManager.deltaPoints != 0 && raceStatus != RaceStatus.ended && !carDynamics.allWheelsOutOfTrack && pointsManager.pointsCalcEnabled) {
					pointsTimer += Time.deltaTime;
					if (pointsTimer >= 0.075f) {
						raceAudioManager.pointsEarnedSource.PlayOneShot(raceAudioManager.pointsEarned, AudioListener.volume);
						pointsTimer = 0;
					}
				}
				
				// .passed becomes true when cartriggercollider has collided with it
				if (startPoint != null && startPoint.passed) {
				
					// Runs once per lap start: isLapStarted is set here and cleared by
					// ResetCheckPoints. In time attack, recording of this lap's ghost starts at
					// the latest snapshot, and playback is offset by the frames already recorded.
					if (!isLapStarted && replayManager.isActive) {
						
						if (persistentData.raceMode == RaceMode.timeAttackRace) {
							replayManager.startRecordPoint = Mathf.Max(replayManager.recordSnapShot.snapShotsCount - 1, 0);
							replayManager.lapTimer = 0;
							replayManager.playbackShift = Mathf.Max(replayManager.counter * Time.fixedDeltaTime - Time.fixedDeltaTime, 0);
						}
						
						if (!replayManager.isRecording) {
							replayManager.StartRecording();
						}
						
						if (persistentData.showGhost) {
							if (replayManager.playbackSnapShot.snapShotsCount > 0) {
								replayManager.playbackTransform.gameObject.SetActive(true);
							}
							
							// Playback restarts when nothing is playing, or in time attack ghost
							// mode so the ghost lap lines up with this lap.
							if (!replayManager.isPlaying || (replayManager.isGhostMode && persistentData.raceMode == RaceMode.timeAttackRace)) {
								replayManager.StartPlayback(true);
							}
						}
					
						isLapStarted = true;
					}
					
					// Shows the checkpoint at index i and moves on once it is passed. A null entry
					// is skipped. After the last one, the end point becomes the target.
					if ((checkPoints.Length > 0) && i < checkPoints.Length) {
						nextCheckPoint = checkPoints[i];
						if (nextCheckPoint != null) {
							nextCheckPoint.gameObject.SetActive(true);
							
							if (nextCheckPoint.passed) {
								i++;
							}
						} else {
							i++;
						}
					}
					else {
						nextCheckPoint = endPoint;
						nextCheckPoint.gameObject.SetActive(true);
					}
					
					// Crossing the finish closes the lap. In time attack, a lap counts as a new
					// best only if it beats both the previous lap of this race and the stored
					// best; 0 means there is none yet.
					if ((nextCheckPoint == endPoint) && nextCheckPoint.passed) {
						
						// LAP TIMES
						if (persistentData.raceMode == RaceMode.timeAttackRace) {
							if ((lapTimer < oldLapTimer) ||  oldLapTimer == 0) {
								if ((lapTimer < bestLapTimer) || bestLapTimer == 0) {
									bestLapTimer = lapTimer;
									
									PlayerPrefsObscured.SetFloat("bestLapTime_" + bestId, bestLapTimer);
									persistentData.vehicles[indexC].tracksBestResult[persistentData.selectedTrack].bestTime = bestLapTimer;
									bestTimer.text = FormatTime(bestLapTimer);
									
									// save ghost data
									if (replayManager.isActive) {
										// The new best lap becomes the ghost: the recording from
										// this lap's start point to now is copied into playback
										// data. isNewBestLap lets EndRace save it to disk.
										replayManager.endRecordPoint = replayManager.recordSnapShot.snapShotsCount;
										replayManager.CopyRecordDataToPlaybackData();
										isNewBestLap = true;
									}
									
									if (bestLapTimer != 0) {
										bestLapText = "NEW BEST LAP TIME FOR " + persistentData.vehicles[indexC].name + "!";
									}
									
									pointsManager.newBest = true;
									pointsManager.newBestText = bestLapText + "\n" + bestTimer.text;
									pointsManager.newBestCounter = 0;
								}
							}
						}
						
						// The last lap ends the race as a success. Otherwise checkpoints reset,
						// the lap counter rises, and the lap timer restarts from 0.
						if (currentLap == numberOfLaps) {
							if (replayManager.isActive) {
								replayManager.StopPlayback();
							}
							timeLeftTimer.gameObject.SetActive(false);
							raceStatus = RaceStatus.ended;
							endRaceReason = "RACE  ENDED!";
							isSuccess = true;
						}
						else {
							i = 0;
							ResetCheckPoints();
							currentLap++;
							oldLapTimer = lapTimer;
							lapTimer = 0;
						}
					}
				}
			}
			else {
				if (wrongDirection != null) {
					wrongDirection.SetActive(true);
				}
			}
		}
		
		// Called every step; EndRace does nothing until raceStatus is ended.
		EndRace();
	}
	
	/// <summary>
	/// Method called when race is finished
	/// </summary>
	void EndRace() {
		// Runs every physics step after the race ends. timerCountDown is reused as a wait of
		// secondsToWaitAfterRace, after which rewards are computed once and then the statistics
		// panel is shown.
		if (raceStatus == RaceStatus.ended) {
			
			if (pointsManager) {
				pointsManager.raceEnded = true;
			}
			
			// Releases the throttle and holds the brake so the car comes to a stop.
			carDynamics.carController.started = false;
			carDynamics.carController.externalThrottleInput = 0;
			carDynamics.carController.externalBrakeInput = 1;
			
			if (!isTimerUpdated1) {
				timerCountDown = secondsToWaitAfterRace;
				isTimerUpdated1 = true;
			}
			timerCountDown -= Time.deltaTime;
			
			if (timerCountDown > 0) {
				counter.text = endRaceReason;
				counter.gameObject.SetActive(true);
			}
				
			if (isSuccess && persistentData != null && !persistentDataUpdated) {
				if (timerCountDown < 0) {
				
					// TIMEMULTIPLIER
					timeMultiplier = (float)timeLimitForBonus / raceTimer;
					if (persistentData.raceMode == RaceMode.driftRace) {
						driftPoints = (int)((int)pointsManager.totalPoints * timeMultiplier);
						timeAttackPoints = 0;
						driftBonusPoints = driftPoints - (int)pointsManager.totalPoints;
					}
					else if (persistentData.raceMode == RaceMode.timeAttackRace) {
						driftPoints = (int)((int)pointsManager.totalPoints * timeMultiplier);
						timeAttackPoints = (int)(persistentData.timeAttackBasePoints * Mathf.Pow(timeMultiplier, 3));
						driftBonusPoints = driftPoints - (int)pointsManager.totalPoints;
					}
					totalPoints = driftPoints + timeAttackPoints;
					
					persistentData.tracks[persistentData.selectedTrack].points = totalPoints;
					persistentData.tracks[persistentData.selectedTrack].timeMultiplier = timeMultiplier;
					
					pointsManager.calcPoints = false;
					// Integer division: 5500 drift points earn 27 cash.
					cashEarned = driftPoints / 200;
					persistentData.submitScore = true;
					
					// Career mode saves only when the track's maximum points are beaten. It then
					// records the full-race ghost and updates medals and unlocks.
					if (persistentData.careerMode) {
						// don't submit score automatically
						persistentData.showLeaderBoardOnLevelLoad = false;
						
						// store replayData when person in careermode gets a new best
						if (persistentData.tracks[persistentData.selectedTrack].points > track.maxPoints) {
							bestScore = track.maxPoints = persistentData.tracks[persistentData.selectedTrack].points;
							PlayerPrefsObscured.SetInt("maxPoints_" + bestId, track.maxPoints);
							bestScoreLabel.text = track.maxPoints + string.Empty;

							// save ghost data
							if (replayManager.isActive) {
								// The whole recording from snapshot 0 is kept as the ghost and
								// written under replayId.
								replayManager.startRecordPoint = 0;
								replayManager.endRecordPoint = replayManager.recordSnapShot.snapShotsCount;
								replayManager.lapTimer = replayManager.totalRecordTimer;
								replayManager.StopRecording();
								replayManager.StopPlayback();
								replayManager.CopyRecordDataToPlaybackData();

								replayManager.SavePlaybackData(replayId);
							}
							
							bestScoreText = "NEW BEST SCORE!";
							
							pointsManager.newBest = true;
							pointsManager.newBestText = bestScoreText + "\n" + bestScore + " POINTS";
							// -1 is passed as newBestCounter for score bests, while lap bests in
							// UpdateRace use 0.
							pointsManager.newBestCounter = -1;
							
							// SAVE CHAMPIONSHIP DATA
							SaveChampionshipData();
						}
					}
					else {
						// make leaderboard popup
						persistentData.showLeaderBoardOnLevelLoad = true;
						
						// if drift race, save best drift scores per champ
						if (persistentData.raceMode == RaceMode.driftRace) {
							if (persistentData.tracks[persistentData.selectedTrack].points > bestScore) {
								bestScore = persistentData.tracks[persistentData.selectedTrack].points;
								PlayerPrefsObscured.SetInt("maxPoints_" + bestId, bestScore);
								persistentData.vehicles[indexC].tracksBestResult[persistentData.selectedTrack].bestScore = bestScore;
								bestScoreLabel.text = bestScore + string.Empty;
								
								// save ghost data
								if (replayManager.isActive) {
									replayManager.startRecordPoint = 0;
									replayManager.endRecordPoint = replayManager.recordSnapShot.snapShotsCount;
									replayManager.lapTimer = replayManager.totalRecordTimer;
									replayManager.StopRecording();
									replayManager.StopPlayback();
									replayManager.CopyRecordDataToPlaybackData();
									
									replayManager.SavePlaybackData(replayId);
								}
								
								bestScoreText = "NEW BEST SCORE FOR " + persistentData.vehicles[indexC].name + "!";
								
								pointsManager.newBest = true;
								pointsManager.newBestText = bestScoreText + "\n" + bestScore + " POINTS";
								pointsManager.newBestCounter = -1;
							}
						}
						// if time attack race, use isNewBestLap to trigger if ghost file needs to be saved
						else if (persistentData.raceMode == RaceMode.timeAttackRace) {
							// Time attack ghosts were already copied when the best lap happened,
							// so only the file write is left here.
							if (isNewBestLap) {
								replayManager.SavePlaybackData(replayId);
							}
						}
					}
					
					persistentData.tracks[persistentData.selectedTrack].time = formattedTime;
					// Adds the race's points and cash to the saved totals, then marks rewards as
					// granted.
					persistentData.totalPoints += persistentData.tracks[persistentData.selectedTrack].points;
					persistentData.cash += cashEarned;
					
					PlayerPrefsObscured.SetInt("cash", persistentData.cash);
					PlayerPrefsObscured.SetInt("totalPoints", persistentData.totalPoints);
					
					persistentDataUpdated = true;
					isRaceEnded = false;
				}
			}
			
			// A new best restarts the wait once more, so its message has time to show before the
			// panel appears.
			if (pointsManager.newBest) {
				if (!isTimerUpdated2) {
					timerCountDown = secondsToWaitAfterRace;
					isTimerUpdated2 = true;
				}
			}
			
			// Runs after the wait, and repeats each step until it completes. While an info panel
			// is open the statistics are held back, so they appear once the player closes it.
			if (!israceStatsPanelUpdated) {
				if (timerCountDown < 0) {
					counter.gameObject.SetActive(false);
					
					// show info panel if the player unlocks a new chapionship
					if (newChampUnlocked) {
						// A newly unlocked championship becomes the selected one and is announced
						// in the info panel.
						PlayerPrefsObscured.SetInt("selectedChampionship", newChampUnlockedIndex);
						
						string message = "Congratulations!\n\n";
						message += "You have just unlocked a new Championship:\n";
						message += persistentData.championships[newChampUnlockedIndex].name + " Championship";
						
						ShowinfoPanel(message);
						
						newChampUnlocked = false;
					}
					
					// when race ends, save data to cloud
					if (!infoPanel.activeSelf) {
						
						// only save data if player has beaten highscore and was in careermode or driftmode
						int indexVehicle = -1;
						int indexChampionship = -1;
						
						if (pointsManager.newBest) {
							if (persistentData.careerMode) {
								indexChampionship = persistentData.selectedChampionship;
							}
							else {
								indexVehicle = indexC;
							}
						}
						
						persistentData.SaveLocalDataToCloud(indexVehicle, indexChampionship, newChampUnlockedIndex, false);
						
						Debug.Log(indexVehicle + " " + indexChampionship + " " + newChampUnlockedIndex);
						PlayerPrefsObscured.Save();
				
						// reset new best boolean
						pointsManager.newBest = false;
						
						RaceStatsManager raceStatsManager = raceStatsPanel.GetComponent<RaceStatsManager>();
						
						raceStatsPanel.SetActive(true);
				
						raceStatsManager.trackName.text = "Race Statistics for " + trackName;
						raceStatsManager.playerName.text = persistentData.playerName;
						raceStatsManager.carName.text = persistentData.vehicles[indexC].name;
						
						if (countryDetection.done && countryDetection.countryCode != string.Empty && raceStatsManager.flag != null) {
							raceStatsManager.flag.spriteName = countryDetection.countryCode;
						}
						
						if (isSuccess) {
							// A negative bonus means the multiplier was below 1, that is, the race
							// took longer than timeLimitForBonus.
							raceStatsManager.raceTime.text = formattedTime + (driftBonusPoints < 0 ? " (Too Slow!)" : " (OK!)");
							raceStatsManager.bestCombo.text = "X" + pointsManager.bestCombo;
							raceStatsManager.driftPoints.text = pointsManager.totalPoints + string.Empty;
							raceStatsManager.driftBonusPoints.text = driftBonusPoints + string.Empty;
							raceStatsManager.timeAttackPoints.text = persistentData.raceMode == RaceMode.timeAttackRace ? timeAttackPoints + string.Empty : "-";
							raceStatsManager.totalPoints.text = totalPoints + string.Empty;
							raceStatsManager.cashEarned.text = cashEarned + persistentData.creditString;
							raceStatsManager.cashTotal.text = persistentData.cash + persistentData.creditString;
							raceStatsManager.longestDrift.text = RoundTo(pointsManager.bestDriftTime, 1) + " secs";
							raceStatsManager.topDriftSpeed.text = Mathf.Round(pointsManager.bestDriftSpeed) + (persistentData.UnitKmh ? " Kmh" : " MPH");
							raceStatsManager.biggestDriftAngle.text = RoundTo(pointsManager.bestDriftAngle, 1) + " degrees";
							if (persistentData.UnitKmh) {
								// bestProximity is scaled by 1000 for millimetres, or by 39.37 for
								// inches (metres to inches). A value of 0 shows "-".
								raceStatsManager.closestDriftToWall.text = pointsManager.bestProximity != 0 ? Mathf.Round(pointsManager.bestProximity * 1000) + " mm" : "-";
							}
							else {
								raceStatsManager.closestDriftToWall.text = pointsManager.bestProximity != 0 ? RoundTo(pointsManager.bestProximity * 39.37f, 2) + " inches" : "-";
							}
						}
						else { // if players time is up, set everything to 0
							// A failed race earns nothing and cancels score submission and the
							// leaderboard popup.
							cashEarned = 0;
					
							persistentData.submitScore = false;
							persistentData.showLeaderBoardOnLevelLoad = false;
							
							raceStatsManager.raceTime.text = "-";
							raceStatsManager.driftPoints.text = "-";
							raceStatsManager.driftBonusPoints.text = "-";
							raceStatsManager.timeAttackPoints.text = "-";
							raceStatsManager.bestCombo.text = "-";
							raceStatsManager.totalPoints.text = "-";
							raceStatsManager.cashEarned.text = "-";
							raceStatsManager.cashTotal.text = persistentData.cash + persistentData.creditString;
							raceStatsManager.longestDrift.text = "-";
							raceStatsManager.topDriftSpeed.text = "-";
							raceStatsManager.biggestDriftAngle.text = "-";
							raceStatsManager.closestDriftToWall.text = "-";
						}
						
						// Hides the ghost and stops recording and playback once, leaving the
						// recording available for StartReplay.
						if (!isRaceEnded && replayManager.isActive) {
							replayManager.playbackTransform.gameObject.SetActive(false);
							replayManager.lapTimer = replayManager.totalRecordTimer;
							replayManager.StopRecording();
							replayManager.StopPlayback();
							isRaceEnded = true;
						}
						
						israceStatsPanelUpdated = true;
					}
					
				}
			}
		}
	}
	
	/// <summary>
	/// Saves championship data if needed
	/// </summary>
	void SaveChampionshipData() {
		int cupCount = 0;
		int i = persistentData.selectedChampionship;
		for (int j = 0; j < persistentData.championships[i].tracks.Length; j++) {
			Championship.Track track = persistentData.championships[i].tracks[j];
			
			// Medals are worth gold 3, silver 2, bronze 1. A track below the bronze minimum keeps
			// its medal unchanged and adds nothing.
			if (track.maxPoints >= track.minimumPointsForGold) {
				track.medal = Championship.Medal.gold;
				cupCount += 3;
			}
			else if (track.maxPoints >= track.minimumPointsForSilver) {
				track.medal = Championship.Medal.silver;
				cupCount += 2;
			}
			else if (track.maxPoints >= track.minimumPointsForBronze) {
				track.medal = Championship.Medal.bronze;
				cupCount += 1;
			}
		}
		
		// Cup thresholds on the medal total: under 4 none, 4 to 7 bronze, 8 to 10 silver, over 10
		// gold. For example, gold, gold, silver, bronze gives 3+3+2+1 = 9, a silver cup.
		if (cupCount < 4) {
			persistentData.championships[i].cup = Championship.Medal.none;
		}
		else if (cupCount < 8 && cupCount >= 4) {
			persistentData.championships[i].cup = Championship.Medal.bronze;
		}
		else if (cupCount >= 8 && cupCount <= 10) {
			persistentData.championships[i].cup = Championship.Medal.silver;
		}
		else if (cupCount > 10) {
			persistentData.championships[i].cup = Championship.Medal.gold;
		}
		
		// update unlocks
		if (i < persistentData.championships.Length - 1) {
			// The next championship unlocks when this cup meets its required medal, compared by
			// enum order. All of its tracks are unlocked and saved as well.
			if (persistentData.championships[i].cup >= persistentData.championships[i+1].minCupForPrevChampToUnlock) {
				// if the next championship isnt unlocked yet
				if (persistentData.championships[i+1].locked) {
					newChampUnlocked = true;
					newChampUnlockedIndex = i + 1;
					
					persistentData.championships[i+1].locked = false;
					PlayerPrefsObscured.SetString("championship_" + (i + 1) + "_locked", "false");
					
					foreach (Championship.Track t in persistentData.championships[i+1].tracks) {
						PlayerPrefsObscured.SetString("track_" + t.index + string.Empty, "true");
						persistentData.tracks[t.index].locked = false;
					}
				}
			}
		}
		
		Debug.Log("SaveChampionshipData " + newChampUnlocked);
	}
	
	/// <summary>
	/// Shows the info panel
	/// </summary>
	void ShowinfoPanel(string message) {
		infoPanel.SetActive(true);
		UILabel panelLabel = infoPanel.GetComponentInChildren<UILabel>();
		panelLabel.text = message;
	}
	
	/// <summary>
	/// Starts the replay
	/// </summary>
	public void StartReplay() {
		if (replayManager.isActive) {
			if (!isInitReplay) {
				replayManager.InitReplay();
				replayManager.startRecordPoint = 0;
				replayManager.endRecordPoint = replayManager.recordSnapShot.snapShotsCount;
				replayManager.playbackShift = 0;
				replayManager.CopyRecordDataToPlaybackData();
				isInitReplay = true;
			}
			
			DisablePauseMode();
			
			raceStatsPanel.SetActive(false);
			BottomUI.SetActive(false);
			TopLeftUI.SetActive(false);
			
			// Turns on every replay camera and switches to a StandStill camera. If several are
			// StandStill, the last one is used.
			for (int i = 0; i < carCameras.cameras.Length; i++) {
				if (carCameras.cameras[i].isReplay) {
					carCameras.cameras[i].isSelectable = true;
				}
				
				if (carCameras.cameras[i].type == CarCameras.Types.StandStill) {
					carCameras.ChangeCamera(i, i, false);
				}
			}
			
			replayManager.playbackTransform.gameObject.SetActive(true);
			replayManager.loopPlayback = true;
			if (!replayManager.isPlaying) {
				replayManager.StartPlayback(true);
			}
		}
	}
	
	/// <summary>
	/// Pauses and unpauses replay
	/// </summary>
	public void ToggleReplayStatus() {
		// Toggling needs loaded playback data. Unpausing restores the particle size that pausing
		// set to 0.
		if ((replayManager.isActive) && (replayManager.playbackSnapShot.snapShotsCount > 0)) {
			// set audio listener pause and transform pause to the replaymanager
			replayManager.isPaused = !replayManager.isPaused;
			
			if (!replayManager.isPaused) {
				particleSystem.startSize = originalSize;
			}
		}
	}

	/// <summary>
	/// Saves and shares a texture
	/// </summary>
	IEnumerator SaveAndShare() {
		
		Debug.Log("SaveAndShare START");
		
		// Waits for the end of the frame so ReadPixels captures the finished frame.
		yield return new WaitForEndOfFrame();
		
		int width = Screen.width;
		int height = Screen.height;
		
		// Copies the whole screen into an RGB texture, encodes it as PNG, and writes it to
		// persistent storage under a timestamped name.
		Texture2D screenTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
		screenTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
		screenTexture.Apply();
		
    	byte[] dataToSave = screenTexture.EncodeToPNG();
		Destroy(screenTexture);
    	string imagePath = System.IO.Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
    	System.IO.File.WriteAllBytes(imagePath, dataToSave); // save as PNG image
		
		string subject = string.Empty;
		string message = string.Empty;
		
		string url = string.Empty;
		url = "https://play.google.com/store/apps/details?id=com.example.racing.free";
		if (persistentData.paidVersion) {
			url = "https://play.google.com/store/apps/details?id=com.example.racing.paid";
		}
		
		// Photo mode shares a plain picture message. Other callers share the track's points, track
		// name and car name.
		if (isShareScreen) {
			subject = "Check out this Real Drift Car Racing image!";
			message = "Hello, this is an image taken from Real Drift Car racing. Check it out! " + url;
		}
		else {
			subject = "Real Drift Car Racing: I made " + persistentData.tracks[persistentData.selectedTrack].points + " points in " + trackName;
			message = "I made " + persistentData.tracks[persistentData.selectedTrack].points + " points in " + trackName + " using the " +  persistentData.vehicles[indexC].name + ". Can you beat me? " + url;
		}
		
		// share image
		var intentClass = new AndroidJavaClass("android.content.Intent");
		var intentObject = new AndroidJavaObject("android.content.Intent");
		     
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		var uriClass = new AndroidJavaClass("android.net.Uri");
		var uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
		
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
		
		// set type
		intentObject.Call<AndroidJavaObject>("setType", "image/png");
		
		var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		var currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		
		AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>
			("createChooser", intentObject, "Share using");
		
		currentActivity.Call("startActivity", jChooser);
		
		Debug.Log("SaveAndShare END");
		
		// Shows the photo-mode buttons again after they were hidden for the capture.
		if (isShareScreen) {
			shareTexture.gameObject.SetActive(true);
			goBackTexture.gameObject.SetActive(true);
			isShareScreen = false;
		}
	}
	
	/// <summary>
	/// Pauses the game
	/// </summary>
	public void EnablePauseMode() {
		isPaused = true;
		
		if (replayManager.isActive) {
			replayManager.isPaused = true;
		}
		
		// With an active replay that is not in ghost mode, pausing shows the statistics panel,
		// otherwise the pause panel. In photo mode it only leaves photo mode.
		if (!isPhotoMode) {
			if (replayManager.isActive && !replayManager.isGhostMode) {
				raceStatsPanel.SetActive(true);
				TopLeftUI.SetActive(true);
			}
			else {
				pausePanel.SetActive(true);
			}
		}
		else {
			DisablePhotoMode();
		}
		
		if (persistentData != null) {
			persistentData.inGame = false;
		}
		
		// Time scale 0 stops FixedUpdate, so UpdateRace and EndRace freeze until DisablePauseMode.
		Time.timeScale = 0;
		AudioListener.pause = true;
		
		// The start size is set to 0 to hide the particles while paused.
		particleSystem.startSize = 0;
	}
	
	/// <summary>
	/// Unpauses the game
	/// </summary>
	public void DisablePauseMode() {
		isPaused = false;
		
		if (replayManager.isActive) {
			replayManager.isPaused = false;
		}
		
		if (persistentData != null) {
			persistentData.inGame = true;
		}
	
		Time.timeScale = 1;
		AudioListener.pause = false;
		
		particleSystem.startSize = originalSize;
	}
	
	/// <summary>
	/// Hides the UI camera, switches to the last camera in the list, and shows the share, logo and
	/// back overlays that Update checks each frame.
	/// </summary>
	public void EnablePhotoMode() {
		isPhotoMode = true;
		
		shareHit = false;
		oldShareHit = false;
		isPaused = true;
		
		if (replayManager.isActive) {
			replayManager.isPaused = true;
		}
		
		NGUICamera.gameObject.SetActive(false);
		// The current camera index is passed along, so DisablePhotoMode can restore it through
		// oldCameraIndex.
		carCameras.ChangeCamera(carCameras.cameras.Length - 1, carCameras.activeCameraIndex, false);
		shareTexture.gameObject.SetActive(true);
		logoTexture.gameObject.SetActive(true);
		goBackTexture.gameObject.SetActive(true);
		
		AudioListener.pause = true;
	}
	
	public void DisablePhotoMode() {
		isPhotoMode = false;
		isPaused = true;
		if (replayManager.isActive) {
			isPaused = false;
		}
		
		NGUICamera.gameObject.SetActive(true);
		carCameras.ChangeCamera(carCameras.oldCameraIndex, carCameras.oldCameraIndex, true);
		shareTexture.gameObject.SetActive(false);
		logoTexture.gameObject.SetActive(false);
		goBackTexture.gameObject.SetActive(false);
		
		AudioListener.pause = true;
	}
	
	/// <summary>
	/// Restarts the race
	/// </summary>
	public void RestartRace() {
		if (replayManager.isActive) {
			replayManager.StopPlayback();
			replayManager.StopRecording();
		}
		
		raceAudioManager.backgroundMusicSource.Stop();
		AudioListener.pause = true;
		// Reloads the current scene.
		nextLevel = Application.loadedLevel;
		PreLoadLevel(nextLevel);
	}
	
	public void MainMenu() {
		raceAudioManager.backgroundMusicSource.Stop();
		AudioListener.pause = true;
		nextLevel = previousLevelIndex;
		PreLoadLevel(nextLevel);
	}
	
	/// <summary>
	/// Quits the race
	/// </summary>
	public void QuitRace() {
		raceAudioManager.backgroundMusicSource.Stop();
		AudioListener.pause = true;
		
		// cancel submission of score
		persistentData.submitScore = false;
		persistentData.showLeaderBoardOnLevelLoad = false;
		
		nextLevel = previousLevelIndex;
		
		PreLoadLevel(nextLevel);
	}
	
	/// <summary>
	/// Resets the checkpoints
	/// </summary>
	void ResetCheckPoints() {
		if (checkPoints != null) {
			foreach(CheckPoint c in checkPoints) {
				if (c != null) {
					c.passed = false;
					c.gameObject.SetActive(false);
				}
			}
		}
		
		if (endPoint != null) {
			endPoint.passed = false;
			endPoint.gameObject.SetActive(false);
		}
		
		nextCheckPoint = null;
		
		isLapStarted = false;
	}
	
	/// <summary>
	/// Formats seconds as minutes:seconds:hundredths. For example, 75.456 rounds to 75.46 and gives
	/// "01:15:46".
	/// </summary>
	public string FormatTime(float time) {
		float roundedTime = RoundTo(time, 2);
		return string.Format("{0:00}:{1:00}:{2:00}", Mathf.Floor(roundedTime / 60), Mathf.Floor(roundedTime % 60), Mathf.Round(roundedTime * 100 % 100));
	}
	
	/// <summary>
	/// Rounds to a number of decimal places using a power of ten. Precision 2 gives amp 100, so
	/// 1.234 becomes 1.23. Precision 0 rounds to a whole number.
	/// </summary>
	private float RoundTo(float value, int precision) {
		int amp = 1;
		for (int i = 1; i <= precision; i++) {
			amp *= 10;
		}
	
		return Mathf.Round(value * amp) / amp;
	}
	
	private void PreLoadLevel(int level) {
		if (persistentData.showAds) {
			// If an interstitial is shown, loading waits for OnInterstitialClosed. If none is
			// shown, or in the editor, the level loads now.
			if (!persistentData.ShowInterstitial() || Application.isEditor) {
				LoadLevel(level);
			}
		}
		else {
			LoadLevel(level);
		}
	}
	
	private void LoadLevel(int level) {
		persistentData.ShowLoadingImage();
		
		if (persistentData.showAds) {
			persistentData.ShowBanner();
		}
		
		// destroy player car
		DestroyObject(playerCar);
		playerCar = null;
		
		DestroyObject(raceAudioManager.backgroundMusicSource);
		DestroyObject(replayManager);
		
		uiRoot.gameObject.SetActive(false);
		DestroyObject(uiRoot);
		uiRoot = null;
		
		// unload unused assets before going back to the mainmenu
		Resources.UnloadUnusedAssets();
		
		Application.LoadLevel(level);
	}
	
	/// <summary>
	/// Registered in Init. It destroys the closed ad and loads the level that PreLoadLevel stored
	/// in nextLevel.
	/// </summary>
	private void OnInterstitialClosed (object sender, EventArgs args)
	{
		GoogleMobileAdsUnity.interstitial.Destroy();
		GoogleMobileAdsUnity.interstitial = null;
		LoadLevel(nextLevel);
	}
}
