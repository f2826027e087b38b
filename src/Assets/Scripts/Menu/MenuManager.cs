/*
 * Main garage menu controller. Awake finds PersistentData and sets up music, the App42 storage
 * service, cloud sign-in events and banners; Init then resets menu state and wires the toggle
 * callbacks. Start fills the player labels, indexes and profile panel, then loads the selected
 * vehicle. Most state lives in persistentData and is copied into index fields here. Fields such as
 * mode, isItemOwned and the loop counters i and j are shared with the tuning handlers. Cloud
 * provider events drive the sign-in button, the save and load dialogs, and a full refresh when new
 * values arrive; OnDestroy detaches them.
 */
using UnityEngine;
using System.Collections.Generic;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;
using Trollpants.CloudOnce;
using Trollpants.CloudOnce.Internal;
using Trollpants.CloudOnce.Internal.Providers;
using WellFired;

using UnityEngine.Events;

/// <summary>
/// Screens and sub-screens the menu can be in. bottomMenu has the same value as intro, so the two
/// compare equal everywhere.
/// </summary>
public enum MenuMode
{
	intro, idle, select, buy,
	mainMenu, carSelection, trackSelection, careerSelection, tuningSelection, customizationSelection,
	performanceSelection, handlingSelection, transmissionSelection, bodyColorSelection, vinylSelection,
	rimSelection, rimColorSelection, tireSelection, engineSelection, turboSelection, turboPurchase,
	firmwareSelection, airIntakeSelection, exhaustSelection, weightRedSelection, suspHeightSelection,
	shiftTimeSelection, camberSelection, steeringAngleSelection, weightDistrSelection,
	gearRatiosSelection, tireTypeSelection, bottomMenu = intro
}

public partial class MenuManager : MonoBehaviour
{
	public GameObject spawnPosition;
	/// <summary>
	/// Rotation of spawnPosition captured in Awake; it stays at its default when no spawn point is
	/// assigned.
	/// </summary>
	private Quaternion initialSpawnRotation;
	public Transform rotatingPlatform;
	public AudioSource menuMusicIntro;
	public AudioSource menuMusicLoop;
	public AudioSource cashSound;
	public USSequencer introSequence;
	public GameObject InitialMenu;
	public GameObject selectMenu;
	public GameObject customizationsMenu;
	public GameObject customizationsPanel;
	public GameObject draggablePanel;
	public GameObject PlayerProfilePanel;
	public GameObject tuningMenu;
	public GameObject performanceMenu;
	public GameObject handlingMenu;
	public GameObject transmissionMenu;
	public GameObject cashRoot;
	public UILabel selectLabel;
	public UILabel cashLabel;
	public GameObject leftArrow;
	public GameObject rightArrow;
	public PersistentData persistentData;
	public GameObject leadTrackNamePosition;
	public UILabel TrackNameLeaderboardLabel;
	
	
	public GameObject selectionName;
	private UILabel selectionNameLabel;
	public GameObject selectionNameCost;
	private UILabel selectionNameCostLabel;
	public UILabel requirementsLabel;
	public UILabel selectionNameLabelChampionship;
	
	public UILabel bestResultLabel;

	public UILabel LoadingLabel;

	public UISprite lockerSprite;
	private GameObject paidOnlySprite;
	public GameObject paidOnlySpriteVehicle;
	public UISprite flagWelcome;
	public UISprite flagCountry;
	public UISprite flagWorld;
	public UISprite flagProfile;
	
	private UIRoot uiRoot;
	
	public GameObject lockedPanel;
	public GameObject buyPanel;
	public GameObject InAppPurchasePanel;
	public UILabel buyLabel;
	public GameObject buyPanelFreeVersion;
	public GameObject SubmitScorePanel;
	
	public GameObject LeaderboardPanel;
	public int leaderboardClonesNumber = 50;
	[HideInInspector]
	public bool renderScores = true;
	/// <summary>
	/// Static, so it is shared by every MenuManager instance; HideLeaderboardClones skips it while
	/// it is null.
	/// </summary>
	private static GameObject[] leaderboardClones;
	private UIGrid leaderboardGrid;
	private UIScrollView leaderboardScrollView;
	
	public GameObject exitPanel;
	public GameObject careerPanel;
	public GameObject tracksPanel;
	public UILabel championshipName;
	public UIGrid championshipGrid;
	/// <summary>
	/// Static array with room for four championship entries.
	/// </summary>
	private static GameObject[] championshipClones = new GameObject[4];

	public GameObject leaderboardError;

	public GameObject rotateButton;
	public UISprite trackSprite;
	
	public UIGrid carsGrid;
	public GameObject referenceEntryCar;
	public UIGrid tracksGrid;
	public GameObject referenceEntryTrack;
	public UIGrid champsGrid;
	public GameObject referenceEntryChamp;
	public UIGrid thumbsGrid;
	public GameObject referenceEntryThumb;
	
	public UIAtlas referenceAtlas;
	/// <summary>
	/// Thumbnail background sprites indexed by item index; the tuning change handlers restyle the
	/// previousIndex entry and the current pick.
	/// </summary>
	private UISprite[] backgrounds;
	private UISprite[] thumbSprites;
	private GameObject[] stages;
	private GameObject[] thumbsGOs;
	private GameObject[] ownedGOs;
	private GameObject[] thumbClones;
	private GameObject[] trackClones;
	private GameObject[] champClones;
	private GameObject[] carClones;
	
	public UILabel carSpecsValues;
	private GameObject carSpecsValuesFrame;
	
	public GameObject gridGameObject;
	public Texture2D gridTexture;
	
	public UILabel powerLabel;
	public UILabel torqueLabel;
	public UILabel RPMLabel;
	public UILabel speedLabel;
	public UILabel RPMLabelGears;
	/// <summary>
	/// Copy of gridTexture's pixels taken in Awake.
	/// </summary>
	private Color[] buffer;
	
	// Cached references:
	public GameObject carSpecsButton;
	public GameObject carDropButton;
	public GameObject carTuningButton;
	public GameObject carCustomizationButton;
	public GameObject careerButton;
	public UISprite nextButton;
	public GameObject raceButton;
	public GameObject bottomLeftButtons;
	public GameObject bottomRightButtons;
	
	public GameObject changeRimColorButton;
	public GameObject changeTireButton;
	
	public UIToggle leaderboardLocalChk;
	public UIToggle leaderboardOnlineWorldChk;
	public UIToggle leaderboardOnlineCountryChk;
	public UIToggle leaderboardDriftRaceChk;
	public UIToggle leaderboardTimeAttackRaceChk;
	public LeaderboardType leaderboardType;

	public UIToggle driftRaceChk;
	public UIToggle timeAttackRaceChk;
	public UIToggle freerideChk;


	private float rotateSpeed, rotateFactor = 2f;
	private bool rotateButtonPressed;
	
	public float curveFactor = 1f;
	
	private CarDynamics carDynamics;
	private Drivetrain drivetrain;
	
	public int cost;
	private string costText;
	
	private Query query;
	private StorageService  storageService;
	private string dbName;
	private string collectionName;
	private string sortField, sortOrder;
	
	private float currentMousePositon;
	public float deltaPosition;
	private float lastMousePositon;
	
	public bool isBodyColorSelected;
	public bool isVilynSelected;
	
	
	// BEGIN UI update
	public UILabel playerName;
	public UILabel welcomePlayerName;
	public UILabel totalPoints;
	public UILabel cash;
	public UILabel vehiclesUnlockedLabel;
	public UILabel tracksUnlockedLabel;
	public UILabel champsUnlockedLabel;
	
	
	public GameObject currentVehicle;
	
	public UISprite facebook500;
	
	public bool isNextPage;
	public bool isSelectionChanged;
	
	public GameObject buyFullGameButton;
	
	public MenuMode mode;
	// END UI update
	
	// Vehicle and Player Indexes
	public int indexC;
	/// <summary>
	/// Read from persistentData; -1 there falls back to indexC in UpdateIndexes.
	/// </summary>
	public int indexCInternal;
	/// <summary>
	/// Set to -1 by UpdateIndexes, meaning no previous vehicle is recorded.
	/// </summary>
	private int previousIndexC;
	public int indexT;
	private int previousIndexT;
	public int indexCR;
	public int previousIndexCR;
	private int indexInC;
	private int indexLead;
	private int indexThumb;
	public int indexVinyl;
	public int indexBodyColor;
	public int indexRim;
	public int indexRimColor;
	public int indexTire;
	public int indexPerfEngine;
	public int indexPerfTurbo;
	public int indexPerfFirmware;
	public int indexPerfAirIntake;
	public int indexPerfExhaust;
	public int indexPerfWeightRed;
	public int indexPerfSuspHeight;
	public int indexPerfShiftTime;
	/// <summary>
	/// Tile that the tuning change handlers restyle as no longer current.
	/// </summary>
	public int previousIndex;
	/// <summary>
	/// Compared with the new pick to decide isSelectionChanged for owned items.
	/// </summary>
	public int originalIndex;
	
	public UISlider frontCamberSlider;
	public UILabel frontCamberValue;
	public UISlider rearCamberSlider;
	public UILabel rearCamberValue;
	public UISlider steeringAngleSlider;
	public UILabel steeringAngleValue;
	public UISlider weightDistrSlider;
	public UILabel WeightDistrValue;
	
	// Gear Ratios
	public GameObject gearRatiosPanel;
	public GameObject tireTypePanel;
	public UISlider[] gearRatiosSlider;
	private UILabel[] gearRatiosValue;
	public UISlider finalRatioSlider;
	private UILabel finalRatioValue;
	
	private PitchCamera pitchCamera;
	
	public bool loading;
	public bool saving;
	private bool nextLevelLoading;
	
	private Quaternion targetRotation;
	private Vector3 targetPosition;
	
	public bool canBuy, isCashEnough;
	private string reasonText;
	/// <summary>
	/// Shared ownership flag: each status check overwrites it, and the select handlers read it as a
	/// gate in car selection.
	/// </summary>
	public bool isItemOwned;
	/// <summary>
	/// Set by each tuning select handler after its gate, so it decides the gate's outcome on the
	/// following click.
	/// </summary>
	private bool onlyInPaidVersion;
	
	public bool goBack, isStartRace, isBuying;
	
	private float timer;
	
	public int startingPoint;
	/// <summary>
	/// Shared loop counters. UpdatePlayerProfilePanel and HideLeaderboardClones both use i, so
	/// neither may run inside a loop over i.
	/// </summary>
	private int i, j;

	//Start upgradevalue
	
	private int maxRPM;
	private float upgradedMaxTorque;
	private float upgradedMaxPower;
	public float multiplier;
	private float oldFinalDriveRatio;
	private float maxSpeed;
	// End 

	private Color[] colors;
	
	
	private float yaw;
	private float yawSmoothed;
	private float deltaYaw;
	private float yawSpeed = 1f;
	public float originalEulerAngleY;
	public GameObject adSampleTexture;
	public UISprite googleSigninSignOutSprite;
	public UIButton cloudButton;
	/// <summary>
	/// Raised only by OnCloudSaveClick, so save completions started elsewhere show no dialog.
	/// </summary>
	private bool showDialogPanelOnCloudSaveComplete;
	/// <summary>
	/// Set when cloud values arrive and consumed by the next successful load report.
	/// </summary>
	private bool newCloudValues;
	
	/// <summary>
	/// Runs once per menu scene load. PersistentData has to be found first, because nearly every
	/// later step reads it.
	/// </summary>
	private void Awake()
	{
		Debug.Log ("yawSpeed " + yawSpeed);
		if(adSampleTexture)
		{
			adSampleTexture.SetActive(false);
		}
		
		persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;
		
		// Without an assigned spawn point, an empty GameObject is created so spawnPosition is
		// never null afterwards.
		if(spawnPosition != null)
		{
			initialSpawnRotation = spawnPosition.transform.rotation;
		}
		else
		{
			spawnPosition = new GameObject();
		}
		
		// The App42 client has to be initialized before BuildStorageService is called.
		App42API.Initialize("YOUR_APP42_API_KEY", Crypto.Decrypt("b7704e26577b2b59f81e0d94bc49d7f2bf8c225321b4bdfb93f4f43c426bc493"));
		dbName = "LEADERBOARD";
		collectionName = "leaderboard";
		storageService =  App42API.BuildStorageService();
		
		uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
		
		persistentData.inGame = false;
		persistentData.guiSplashTexture.texture = null;
		persistentData.guiLoadingTexture.gameObject.SetActive(false);
		persistentData.guiSavingTexture.gameObject.SetActive(false);

		Resources.UnloadUnusedAssets();

		// Applies the saved music and sound volumes before any music starts.
		OnCancelVolumeChange();
		
		// ignoreListenerVolume keeps the music out of AudioListener.volume, which the sounds
		// slider sets, so the two volumes stay independent.
		menuMusicLoop.ignoreListenerVolume = true;
		menuMusicIntro.ignoreListenerVolume = true;
		
		menuMusicIntro.playOnAwake = false;
		menuMusicLoop.playOnAwake = false;
		// The loop clip starts muted; Init schedules it after the intro.
		menuMusicLoop.mute = true;
		menuMusicLoop.loop = true;
		
		// GetPixels requires gridTexture to be marked readable in its import settings.
		buffer = gridTexture.GetPixels();
		
		colors = new Color[]{Color.red, Color.blue, Color.blue, Color.green, Color.yellow, Color.magenta, Color.black, Color.gray};
		
		newCloudValues = false;
		
		// The handlers are attached before SignIn, so its initialize callback reaches
		// OnInitializeComplete; OnDestroy removes all four.
		Cloud.Provider.OnCloudLoadComplete += OnCloudLoadComplete;
		Cloud.Provider.OnCloudSaveComplete += OnCloudSaveComplete;
		Cloud.Provider.OnNewCloudValues += OnNewCloudValues;
		Cloud.Provider.OnInitializeComplete += OnInitializeComplete;
		
		// A sign-in saved by OnInitializeComplete in an earlier session triggers a new sign-in.
		// Otherwise the button is set straight to the signed-out state.
		if(PlayerPrefs.GetString("IsSignedIn", "false") == "true")
		{
			SignIn ();			
		}
		else
		{
			OnInitializeComplete();
		}
		
		Init();
		
		// Paid version, iPhone and the macOS editor hide the buy-full-game button and show banners
		// only when showAds is set. The free version shows the button with its LimitedOffer child
		// hidden, and shows banners until a purchase is made. The sample texture appears only in
		// the editor.
		if(persistentData.paidVersion || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
		{
			buyFullGameButton.SetActive(false);
			if(persistentData.showAds)
			{
				if(Application.isEditor && adSampleTexture)
				{
					adSampleTexture.SetActive(true);
				}
				
				persistentData.RequestBanner();
				persistentData.ShowBanner();
			}
			else if(adSampleTexture)
			{
				adSampleTexture.SetActive(false);
			}
		}
		else
		{
			buyFullGameButton.SetActive(true);
			
			FindChildGOByName(buyFullGameButton, "LimitedOffer").SetActive(false);

			if(!persistentData.purchaseMade)
			{
				if(Application.isEditor && adSampleTexture)
				{
					adSampleTexture.SetActive(true);
				}
				
				persistentData.RequestBanner();
				persistentData.ShowBanner();
			}
		}
	}
	
	/// <summary>
	/// Resets menu state to the intro screen, restarts music if silent, aims the camera, restores
	/// the race mode, hides the sub-panels and registers the toggle callbacks. It is called from
	/// Awake.
	/// </summary>
	private void Init()
	{
		if(persistentData.shouldPromptLater)
			UniRate.Instance.PromptIfNetworkAvailable();
		
		isItemOwned = false;
		canBuy = true;
		nextLevelLoading = false;
		goBack = false;
		
		mode = MenuMode.intro;
		
		// Restores normal time scale and unpauses audio in case either was left changed.
		Time.timeScale = 1f;
		AudioListener.pause = false;
		
		// The intro plays now and the loop is scheduled on the DSP clock at the intro's length, so
		// it starts as the intro ends. A 12 s intro schedules the loop at dspTime + 12. This is
		// skipped if either clip is already playing.
		if(!menuMusicIntro.isPlaying && !menuMusicLoop.isPlaying)
		{
			menuMusicIntro.Play();
			menuMusicLoop.PlayScheduled(AudioSettings.dspTime + menuMusicIntro.clip.length);
		}
		
		pitchCamera = Camera.main.GetComponent<PitchCamera>();
		if(pitchCamera != null)
		{
			// When the camera is already in place, its own control is switched off and the intro
			// sequence plays.
			if(pitchCamera.cameraOnPosition)
			{
				pitchCamera.active = false;
				if(introSequence != null && !introSequence.IsPlaying)
				{
					introSequence.Play();
				}
			}
		}
		
		// Saved race mode string, defaulting to driftRace; an unrecognised value leaves
		// persistentData.raceMode as it was.
		string raceMode = PlayerPrefs.GetString("raceMode", "driftRace");
		if(raceMode == "driftRace")
		{
			persistentData.raceMode = RaceMode.driftRace;
		}
		else if(raceMode == "timeAttackRace")
		{
			persistentData.raceMode = RaceMode.timeAttackRace;
		}
		else if(raceMode == "freeRide")
		{
			persistentData.raceMode = RaceMode.freeRide;
		}
		
		tracksPanel.SetActive(false);
		careerPanel.SetActive(false);
		
		if(careerButton != null)
		{
			careerButton.SetActive(true);
		}

		if(raceButton != null)
		{
			raceButton.SetActive(true);
		}
		
		InitialMenu.SetActive(true);
		selectMenu.SetActive(false);
		customizationsMenu.SetActive(false);
		
		selectLabel.gameObject.SetActive(false);
		
		rotateButton.SetActive(false);

		leftArrow.SetActive(false);
		rightArrow.SetActive(false);
		
		carSpecsValues.transform.parent.parent.parent.gameObject.SetActive(false);
		
		lockedPanel.SetActive(false);
		
		// This code is cleared, which also makes the check below start location detection again.
		if(persistentData.countryDetection.countryCode == "IL")
		{
			persistentData.countryDetection.countryCode = string.Empty;
		}
		
		if(persistentData.countryDetection.done && persistentData.countryDetection.countryCode != string.Empty)
		{
			if(flagWelcome != null)
			{
				flagWelcome.spriteName = persistentData.countryDetection.countryCode;
			}
		}
		else
		{
			StartCoroutine(persistentData.countryDetection.Locate());
		}
		
		// Each box is activated briefly because GetComponentInChildren without includeInactive
		// skips inactive objects. It is hidden again once the label is cached.
		selectionName.SetActive(true);
		selectionNameLabel = selectionName.GetComponentInChildren<UILabel>();
		selectionName.SetActive(false);
		
		selectionNameCost.SetActive(true);
		selectionNameCostLabel = selectionNameCost.GetComponentInChildren<UILabel>();
		selectionNameCost.SetActive(false);
		
		cashLabel.transform.localPosition = Vector3.zero;
		selectionNameLabel.transform.localPosition = Vector3.zero;
		
		// Change callbacks for the leaderboard scope toggles, the leaderboard race type toggles
		// and the race mode toggles.
		EventDelegate.Add(leaderboardOnlineWorldChk.onChange, OnActivateOnlineWorld);
		EventDelegate.Add(leaderboardOnlineCountryChk.onChange, OnActivateOnlineCountry);
		EventDelegate.Add(leaderboardLocalChk.onChange, OnActivateLocal);

		EventDelegate.Add(leaderboardDriftRaceChk.onChange, OnActivateLeadDriftRace);
		EventDelegate.Add(leaderboardTimeAttackRaceChk.onChange, OnActivateLeadTimeAttackRace);

		EventDelegate.Add(freerideChk.onChange, OnActivateFreeride);
		EventDelegate.Add(driftRaceChk.onChange, OnActivateDriftRace);
		EventDelegate.Add(timeAttackRaceChk.onChange, OnActivateTimeAttackRace);

	}
	
	/// <summary>
	/// Runs after every Awake. The player labels, indexes and profile panel are refreshed before
	/// the career screen, score submission and vehicle load.
	/// </summary>
	private void Start()
	{
		UpdatePlayerUI();
		UpdateIndexes();
		UpdatePlayerProfilePanel();
		
		renderScores = persistentData.showLeaderBoardOnLevelLoad;
		
		if(persistentData.careerMode)
		{
			// The championship saved in obscured prefs replaces the selected one. UpdateIndexes
			// runs again so indexCR picks it up before OnCareerClick.
			persistentData.selectedChampionship = CodeStage.AntiCheat.PlayerPrefsObscured.GetInt("selectedChampionship", 0);
			UpdateIndexes();
			OnCareerClick();
		}
		
		// A pending score is submitted at once when autoSubmitScore is set; otherwise the submit
		// panel asks the player.
		if(persistentData.submitScore)
		{
			if(persistentData.autoSubmitScore)
			{
				SubmitScore();
			}
			else
			{
				SubmitScorePanel.SetActive(true);
			}
		}
		
		// Load first vehicle
		LoadVehicle();
	}
	
	/// <summary>
	/// Copies name, cash and points into labels. The profile flag is set only when country
	/// detection has finished with a non-empty code. The facebook500 badge shows while that
	/// persisted flag is false.
	/// </summary>
	private void UpdatePlayerUI()
	{
		Debug.Log ("UpdatePlayerUI");
		
		playerName.text = welcomePlayerName.text = persistentData.playerName;
		cashLabel.text = "" + persistentData.cash;
		totalPoints.text = "" + persistentData.totalPoints;
		
		if(flagProfile != null)
		{
			if(persistentData.countryDetection.done && persistentData.countryDetection.countryCode != string.Empty)
			{
				flagProfile.spriteName = persistentData.countryDetection.countryCode;
			}
		}
		
		facebook500.gameObject.SetActive(!persistentData.facebook500);
	}

	/// <summary>
	/// Copies the persisted selections into this component's index fields.
	/// </summary>
	private void UpdateIndexes ()
	{
		Debug.Log ("UpdateIndexes");
		
		indexCInternal = persistentData.indexCInternal;
		indexC = persistentData.selectedVehicle;
		if(indexCInternal == -1)
		{
			indexCInternal = indexC;
		}
		
		previousIndexC = -1;
		
		indexT = persistentData.selectedTrack;
		
		indexCR = persistentData.selectedChampionship;
		
		
		indexLead = persistentData.selectedTrack;
		// The leaderboard index never rests at 0: track 0 maps to 1 and other tracks keep their
		// index, so selectedTrack 3 gives indexLead 3.
		if(indexLead == 0)
		{
			indexLead = 1;
		}
	}

	/// <summary>
	/// Refreshes the panel before showing it.
	/// </summary>
	private void ShowPlayerProfilePanel ()
	{
		UpdatePlayerProfilePanel();
		PlayerProfilePanel.SetActive(true);
		
	}
	
	/// <summary>
	/// Builds or refreshes the profile grids of championships, cars and tracks and their unlocked
	/// counts. Clones are made from each reference entry on first use and kept in arrays that later
	/// calls reuse. The reference entry is destroyed after that first pass.
	/// </summary>
	private void UpdatePlayerProfilePanel ()
	{
		cash.text = "" + persistentData.cash;
		
		int c = 0;
		if(champClones == null)
		{
			champClones = new GameObject[persistentData.championships.Length];
		}
		for(i = 0; i < persistentData.championships.Length; i++)
		{
			if(champClones[i] == null)
			{
				champClones[i] = Instantiate(referenceEntryChamp, Vector3.zero, Quaternion.identity) as GameObject;
				champClones[i].name = "referenceEntry" + (i + 1);
				champClones[i].transform.parent = referenceEntryChamp.transform.parent;
				champClones[i].transform.localScale = Vector3.one;
			}
			
			// Cup sprite named cup_ plus the championship's cup value. The locker shows for locked
			// championships, and unlocked ones are counted in c.
			FindChildGOByName(champClones[i], "champ").GetComponent<UISprite>().spriteName = "cup_" + persistentData.championships[i].cup;
			
			FindChildGOByName(champClones[i], "locker").SetActive(persistentData.championships[i].locked);
			
			if(!persistentData.championships[i].locked)
			{
				c++;
			}
		}
		
		if(referenceEntryChamp != null)
		{
			Destroy(referenceEntryChamp);
			referenceEntryChamp = null;
		}
		
		if(champsGrid != null)
		{
			// Grid positions are recomputed after the clones are added.
			champsGrid.repositionNow = true;
		}
		
		// 2 unlocked of 4 championships gives 2/4.
		champsUnlockedLabel.text = c + "/" + persistentData.championships.Length;
		
		int v = 0;
		if(carClones == null)
		{
			carClones = new GameObject[persistentData.vehicles.Length];
		}
		for(i = 0; i < persistentData.vehicles.Length; i++)
		{
			if(carClones[i] == null)
			{
				carClones[i] = Instantiate(referenceEntryCar, Vector3.zero, Quaternion.identity) as GameObject;
				carClones[i].name = "referenceEntry" + (i + 1);
				carClones[i].transform.parent = referenceEntryCar.transform.parent;
				carClones[i].transform.localScale = Vector3.one;
			}
			
			UISprite snapshot = FindChildGOByName(carClones[i], "car").GetComponent<UISprite>();
			// Car entries are ordered through vehiclesFree: entry i shows
			// vehicles[vehiclesFree[i]], so vehiclesFree needs at least as many entries as
			// vehicles.
			snapshot.spriteName = "CarIcon_" + persistentData.vehicles[persistentData.vehiclesFree[i]].name;

			if(!persistentData.vehicles[persistentData.vehiclesFree[i]].customizations.owned)
			{
				// Unowned cars are tinted dark grey (0.25) and get the locker; owned ones are
				// counted in v.
				snapshot.color = new Color(0.25f, 0.25f, 0.25f);
			}
			else
			{
				snapshot.color = Color.white;
			}
			
			snapshot.MakePixelPerfect();
			
			UISprite locker = FindChildGOByName(carClones[i], "locker").GetComponent<UISprite>();
			locker.gameObject.SetActive(!persistentData.vehicles[persistentData.vehiclesFree[i]].customizations.owned);
			
			if(persistentData.vehicles[persistentData.vehiclesFree[i]].customizations.owned)
			{
				v++;
			}
		}
		
		if(referenceEntryCar != null)
		{
			Destroy(referenceEntryCar);
			referenceEntryCar = null;
		}
		
		if(carsGrid != null)
		{
			carsGrid.repositionNow = true;
		}
		
		vehiclesUnlockedLabel.text = v + "/" + persistentData.vehicles.Length;
		
		int t = 0;
		// i is reset by hand because the track loop is a foreach that indexes trackClones through
		// the shared counter.
		i = 0;
		if(trackClones == null)
		{
			trackClones = new GameObject[persistentData.tracks.Length];
		}
		foreach(Track track in persistentData.tracks)
		{
			if(trackClones[i] == null)
			{
				trackClones[i] = Instantiate(referenceEntryTrack, Vector3.zero, Quaternion.identity) as GameObject;
				trackClones[i].name = "referenceEntry" + (i + 1);
				trackClones[i].transform.parent = referenceEntryTrack.transform.parent;
				trackClones[i].transform.localScale = Vector3.one;
			}
			
			UISprite tractSprite = FindChildGOByName(trackClones[i], "track").GetComponent<UISprite>();
			tractSprite.spriteName = track.spriteName;

			if(track.locked)
			{
				tractSprite.color = new Color(0.25f, 0.25f, 0.25f);
			}
			else
			{
				tractSprite.color = Color.white;
			}
			
			FindChildGOByName(trackClones[i], "locker").SetActive(track.locked);
			if(!track.locked)
			{
				t++;
			}
			i++;
		}
		
		if(referenceEntryTrack != null)
		{
			Destroy(referenceEntryTrack);
			referenceEntryTrack = null;
		}
		
		if(tracksGrid != null)
		{
			tracksGrid.repositionNow = true;
		}
		
		tracksUnlockedLabel.text = t + "/" + persistentData.tracks.Length;
		}
	
	/// <summary>
	/// One button toggles between signing in and signing out.
	/// </summary>
	public void OnSignButtonClick()
	{
		if(Cloud.Provider.IsSignedIn)
		{
			SignOut();
		}
		else
		{
			SignIn ();
		}
	}
	
	/// <summary>
	/// Static; guest mode is turned off first. Provider initialization starts only when not already
	/// signed in, and the outcome arrives through OnInitializeComplete.
	/// </summary>
	private static void SignIn()
	{
		GooglePlayGamesCloudProvider.IsGuestUserDefault = false;
		if (!Cloud.Provider.IsSignedIn)
		{
			Cloud.Provider.Initialize(Cloud.Provider.CloudSaveEnabled);
		}
	}

	/// <summary>
	/// Calls OnInitializeComplete directly after signing out, so the button and the saved flag
	/// switch to signed-out.
	/// </summary>
	private void SignOut()
	{
		CloudServiceSingletonBase<GooglePlayGamesCloudProvider>.Instance.SignOut();
		OnInitializeComplete();
	}

	// OnInitializeComplete event handler
	private void OnInitializeComplete()
	{
		// Mirrors the provider's sign-in state into PlayerPrefs, which Awake reads on the next
		// launch, and into the button. Signed out dims the cloud button with Color.white * 0.5,
		// which halves alpha as well and gives (0.5, 0.5, 0.5, 0.5).
		if (Cloud.Provider.IsSignedIn)
		{			
			Debug.Log("Cloud.Provider.IsSignedIn=true");
			PlayerPrefs.SetString("IsSignedIn", "true");
			PlayerPrefs.Save();
			
			googleSigninSignOutSprite.spriteName = "GoogleSignOutButton";
			cloudButton.isEnabled = true;
			
			cloudButton.gameObject.GetComponent<UISprite>().color = Color.white;
		}
		else
		{
			Debug.Log("Cloud.Provider.IsSignedIn=false");
			PlayerPrefs.SetString("IsSignedIn", "false");
			PlayerPrefs.Save();
			
			googleSigninSignOutSprite.spriteName = "GoogleSignInButton";
			cloudButton.isEnabled = false;
			
			cloudButton.gameObject.GetComponent<UISprite>().color = Color.white * 0.5f;
		}
	}

	/// <summary>
	/// Shows a progress dialog, passing false where the result dialogs pass true, and flags the
	/// next save completion to report its result.
	/// </summary>
	private void OnCloudSaveClick()
	{
		Debug.Log("OnCloudSaveClick");
		
		ShowDialogPanel("\n\nSaving Local Data To The Cloud...", false);
		showDialogPanelOnCloudSaveComplete = true;

		persistentData.SaveLocalDataToCloud(persistentData.vehicles.Length, persistentData.championships.Length, -1, true);
	}
	
	private void OnCloudSaveComplete(bool success)
	{
		Debug.Log("OnCloudSaveComplete: " + success);
		
		if(showDialogPanelOnCloudSaveComplete)
		{
			if (success)
			{
				ShowDialogPanel("\n\nCloud Save Process Completed Successfully.", true);
			}
			else
			{
				ShowDialogPanel("\n\nCloud Save Process Failed. Please Try Again Later.", true);
			}
		}
		// Cleared on every completion, so only the save that set it shows a result.
		showDialogPanelOnCloudSaveComplete = false;
	}
	
	/// <summary>
	/// Starts a cloud load whose outcome OnCloudLoadComplete reports.
	/// </summary>
	private void OnCloudLoadClick()
	{
		Debug.Log("OnCloudLoadClick");

		ShowDialogPanel("\n\nLoading Data From The Cloud...", false);
		Cloud.Provider.Storage.Load();
	}
	
	private void OnCloudLoadComplete(bool success)
	{
		Debug.Log("OnCloudLoadComplete: " + success);
		
		if (success)
		{
			// Tells new data from no change through newCloudValues, which OnNewCloudValues sets,
			// and clears it after reporting.
			if(newCloudValues)
			{
				newCloudValues = false;
				ShowDialogPanel("\n\nNew Data Received From Cloud.", true);
			}
			else
			{
				ShowDialogPanel("\n\nNo New Data Received From Cloud.", true);
			}
		}
		else
		{
			// Failures are reported only while signed in.
			if (Cloud.Provider.IsSignedIn)
			{
				ShowDialogPanel("\n\nCloud Load Process Failed. Please Try Again Later.", true);
			}
		}
	}

	/// <summary>
	/// Copies cloud data into local state, then rebuilds the same UI Start builds and reloads the
	/// selected vehicle.
	/// </summary>
	private void OnNewCloudValues(string[] changedKeys)
	{
		Debug.Log("OnNewCloudValues");
		
		newCloudValues = true;
		
		persistentData.LoadCloudDataToLocal();

		UpdatePlayerUI();
		UpdateIndexes();
		UpdatePlayerProfilePanel();

		// Load first vehicle
		LoadVehicle();		
	}
	
	/// <summary>
	/// Detaches all four provider handlers, so the provider keeps no reference to this destroyed
	/// menu.
	/// </summary>
	private void OnDestroy()
	{
		Cloud.Provider.OnNewCloudValues -= OnNewCloudValues;
		Cloud.Provider.OnCloudLoadComplete -= OnCloudLoadComplete;
		Cloud.Provider.OnCloudSaveComplete -= OnCloudSaveComplete;
		Cloud.Provider.OnInitializeComplete -= OnInitializeComplete;
	}
	
	/// <summary>
	/// Static list with initial capacity 10, shared by all instances.
	/// </summary>
	private static List<PlayerLocalScore> playerLocalScores = new List<PlayerLocalScore>(10);

	/// <summary>
	/// Flag buttons carry the country code as their sprite name and the country name in a sibling
	/// label; the continent is looked up from the code.
	/// </summary>
	private void OnFlagClick(GameObject sender)
	{
		persistentData.countryDetection.countryCode = sender.GetComponent<UISprite>().spriteName;
			
		persistentData.countryDetection.countryName = sender.transform.parent.GetComponentInChildren<UILabel>().text;
		persistentData.countryDetection.continentName = persistentData.countryDetection.countryData.GetContinentName(persistentData.countryDetection.countryCode);
		
		// An open leaderboard on the country tab is cleared and reloaded for the new country.
		if(LeaderboardPanel.activeInHierarchy && leaderboardOnlineCountryChk.value)
		{
			HideLeaderboardClones();
			LoadOnlineLeaderboard(persistentData.countryDetection.countryCode);
		}
		
		// The code is saved to PlayerPrefs and to the cloud variable, then a cloud save starts.
		PlayerPrefs.SetString("CountryCode", persistentData.countryDetection.countryCode + "");
		PlayerPrefs.Save();
		
		CloudVariables.countryCode = persistentData.countryDetection.countryCode;
		Cloud.Provider.Storage.Save();
	}
	
	private void SubmitScore()
	{
		// Online submission needs a track score at or above minScoreForLeaderboard or a
		// timeMultiplier above 1, plus the online world setting. The local leaderboard is always
		// saved.
		if(persistentData.tracks[persistentData.selectedTrack].points >= persistentData.minScoreForLeaderboard || persistentData.tracks[persistentData.selectedTrack].timeMultiplier > 1f)
		{
			if(persistentData.leaderboardOnlineWorld)
			{
				SaveOnlineLeaderboard();
			}
		}
		
		SaveLocalLeaderboard();
	}
	
	/// <summary>
	/// Loads entries before the panel is shown.
	/// </summary>
	public void ShowAndRenderLeaderboard()
	{
		LoadLeaderboard();
		ShowLeaderboardPanel();
	}
	
	private static Unibiller Unibiller;
	
	/// <summary>
	/// Live preview from the slider that fired; nothing is saved here, and OnCancelVolumeChange
	/// restores the persisted values.
	/// </summary>
	public void OnSliderMusicVolumeChange()
	{
		menuMusicIntro.volume = UIProgressBar.current.value;
		menuMusicLoop.volume = UIProgressBar.current.value;
	}
	
	public void OnSliderSoundsVolumeChange()
	{
		AudioListener.volume = UIProgressBar.current.value;
	}
	
	private void OnCancelVolumeChange()
	{
		menuMusicIntro.volume = persistentData.musicVolume;
		menuMusicLoop.volume = persistentData.musicVolume;

		AudioListener.volume = persistentData.soundsVolume;
	}
	
	/// <summary>
	/// Resets the scroll position, hides the error message and deactivates every leaderboard row if
	/// rows exist; it uses the shared counter i.
	/// </summary>
	private void HideLeaderboardClones()
	{
		leaderboardScrollView.ResetPosition();
		leaderboardError.SetActive(false);
		if(leaderboardClones != null)
		{
			for(i = 0; i < leaderboardClones.Length; i++)
			{
				leaderboardClones[i].SetActive(false);
			}
		}
	}
}
