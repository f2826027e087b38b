/*
 * Keeps the player's progress in one persistent object: cash, points, owned vehicles and their
 * upgrades, unlocked tracks, championship medals and purchase state. It also applies vehicle
 * upgrades to the live car components. On its first launch Awake reads the PlayerPrefs and
 * PlayerPrefsObscured keys, copies them into the CloudOnce cloud variables and marks the load as
 * done; on every later launch it fills the same fields from those cloud variables instead.
 * Purchases made through Unibill add coins and feed back into the same save path. The Change*
 * methods turn a chosen catalogue index into a multiplier, then call the matching Apply* method,
 * which rebuilds drivetrain, rigidbody or axle values from the vehicle's stored original figures.
 */
using UnityEngine;
using Unibill;
using System;
using System.Globalization;

using Trollpants.CloudOnce;
using Trollpants.CloudOnce.Internal;
using Trollpants.CloudOnce.CloudPrefs;

using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat;

/// <summary>
/// Lives for the whole session because Awake calls DontDestroyOnLoad. Other scripts share its
/// public fields as the game's state.
/// </summary>
public class PersistentData : MonoBehaviour
{
	[HideInInspector]
	public bool careerMode;
	public string playerName = string.Empty;
	public bool paidVersion;
	[HideInInspector]
	public bool purchaseMade;
	[HideInInspector]
	public bool submitScore;
	/// <summary>
	/// Stored as an obscured type and written to PlayerPrefsObscured, so reads and writes go
	/// through the anti-cheat wrapper instead of a plain int.
	/// </summary>
	public ObscuredInt totalPoints = 0;
	
	public ObscuredInt cash = 989898989;
	public bool testing;
	[HideInInspector]
	public bool inGame;
	public int minScoreForLeaderboard = 100000;
	public int timeAttackBasePoints = 400000;
	[HideInInspector]
	public bool shouldPromptLater;
	public float steerSensivity = 0.5f;
	public float difficulty = 0.5f;
	public bool UnitKmh = true;
	public string creditString = "$";
	public string appId;
	
	public int selectedVehicle;
	public int selectedTrack;
	public int selectedChampionship;
	public int selectedTrackInChampionship;
	public RaceMode raceMode;
	/// <summary>
	/// Filled by both load paths as a list of vehicle indices, with the free vehicles first and the
	/// paid-only vehicles after them. If the array is not empty it must already hold at least
	/// vehicles.Length entries.
	/// </summary>
	public int[] vehiclesFree;
	public Vehicle[] vehicles;
	/// <summary>
	/// Each slot holds one serialized Vehicle under the cloud key "Vehicle" plus its index. Slots
	/// are created on demand by CheckIfCloudVehicleIsNull.
	/// </summary>
	public CloudString[] cloudVehicles;
	/// <summary>
	/// Same scheme as cloudVehicles, with keys "Championship" plus the index and one serialized
	/// Championship per slot.
	/// </summary>
	public CloudString[] cloudChampionships;
	
	public BodyColor[] bodyColors;
	public Rim[] rims;
	public RimColor[] rimColors;
	public Tire[] tires;
	public EnginePerformance[] enginePerformances;
	public TurboPerformance[] turboPerformances;
	public FirmwarePerformance[] firmwarePerformances;
	public AirIntakePerformance[] airIntakePerformances;
	public ExhaustPerformance[] exhaustPerformances;
	public WeightRedPerformance[] weightRedPerformances;
	public SuspHeightPerformance[] suspHeightPerformances;
	public ShiftTimePerformances[] shiftTimePerformances;
	public TireType[] tireTypes;
	
	public Track[] tracks;
	public Championship[] championships;
	
	public bool leaderboardOnlineWorld = true;
	public bool leaderboardOnlineCountry;
	public bool autoSubmitScore = true;
	
	public bool transmissionManual;
	public bool steerTilt = true;
	public bool throttleSlider;
	public bool steerAssist = true;
	public bool autoThrottle;
	public bool showGhost = true;
	public bool transparentGhost = true;
	public bool textureLowQuality = true;
	public bool slowMotionEffect = true;
	public bool shadows;
	[HideInInspector]
	public bool showAds;
	public float musicVolume;
	public float soundsVolume;
	public bool inGameMusic;
	public bool antiAlias;
	public bool showLeaderBoardOnLevelLoad;
	public int memoryThreshold = 500;
		
	public int menuLevelIndex;
	
	public GUITexture guiLoadingTexture;
	public GUITexture guiSavingTexture;
	public GUITexture guiSplashTexture;
	public string splashScreen;
	public string[] loadingImages;
		
	[HideInInspector]
	public int activeCameraIndex;
	[HideInInspector]
	public int randomIndex;
	
	[HideInInspector]
	public Material rimMaterial;
	[HideInInspector]
	public Material tireMaterial;
	
	[HideInInspector]
	public bool isPurchaseCompleted;
	[HideInInspector]
	public bool isPurchaseEnded;
	[HideInInspector]
	public bool isTransactionsRestored;
	[HideInInspector]
	public bool isPromotionActive = true;
	[HideInInspector]
	public bool isRestoreSuccess = true;
	[HideInInspector]
	public CountryDetection countryDetection;

	[HideInInspector]
	public int indexCInternal;
	
	private int i=0;
	private int j=0;
	
	/// <summary>
	/// Raised by any Load* method that finds at least one stored key. LoadData then pushes
	/// everything to the cloud only if it is set.
	/// </summary>
	public bool localDataFound=false;
	public bool facebook500=false;
		
	/// <summary>
	/// The order matters here. The player name is set first, the persistent object and its country
	/// detector are found, billing is hooked up, and data is loaded before showAds is computed,
	/// because showAds depends on purchaseMade.
	/// </summary>
	private void Awake(){
		
		// A missing key reads as an empty string, so a new install gets a generated name such as
		// "Drifter_" followed by 0 to 9999998, since the integer Range excludes its upper bound.
		if(PlayerPrefs.GetString("playerName")==string.Empty){
			playerName="Drifter_"+UnityEngine.Random.Range(0, 9999999);
			PlayerPrefs.SetString("playerName", playerName+string.Empty);
			PlayerPrefs.Save();
		}else{
			playerName=PlayerPrefs.GetString("playerName");
		}
		
		DontDestroyOnLoad(gameObject);
		
		if(guiSplashTexture){
			guiSplashTexture.texture=Resources.Load(splashScreen, typeof(Texture)) as Texture;
		}
		
		// SaveLocalDataToCloud and LoadCloudDataToLocal use countryDetection without a null check,
		// so the scene must contain a CountryDetection.
		countryDetection=FindObjectOfType(typeof(CountryDetection)) as CountryDetection;
		
		InitializeUniBill();
		
		LoadData();
		
		// The OSX editor is treated like iOS, so editor runs on a Mac follow the iOS ad rule.
		bool iosVersion=Application.platform==RuntimePlatform.IPhonePlayer || Application.platform==RuntimePlatform.OSXEditor;
		// On iOS, ads show until a purchase is made. Elsewhere, ads also stay off for a paid
		// build.
		showAds=(iosVersion && !purchaseMade) || (!iosVersion && !paidVersion && !purchaseMade);
	}
	
	/// <summary>
	/// Picks a random loading image into the splash texture and then activates the loading overlay.
	/// </summary>
	public void ShowLoadingImage(){
		int index=0;
		
		if(showAds){
			index=UnityEngine.Random.Range(0, loadingImages.Length);
		}else{
			// With ads off, the last loadingImages entry is excluded because the integer Range
			// excludes its top bound. For 5 images, ads on picks 0 to 4 and ads off picks 0 to 3.
			index=UnityEngine.Random.Range(0, loadingImages.Length-1);
		}
		
		guiSplashTexture.texture=Resources.Load(loadingImages[index], typeof(Texture)) as Texture;
		
		guiLoadingTexture.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// The one-time flag decides the source of truth. Local prefs are read once and migrated to the
	/// cloud variables, and every later launch reads the cloud variables.
	/// </summary>
	private void LoadData(){
		
		if(PlayerPrefs.GetString("isAppLoadedForTheFirstTime2")!="false"){
			Debug.Log("Loading Data From Local Player Prefs");

			localDataFound=false;
			LoadLocalPlayerData();
			LoadLocalVehiclesData();
			LoadLocalTracksData();
			LoadLocalChampionshipsData();
			
			if(localDataFound){
				Debug.Log("localDataFound=true");
				// Passing the array lengths, which are out of range as indices, makes
				// SaveLocalDataToCloud serialize every vehicle and every championship.
				SaveLocalDataToCloud(vehicles.Length, championships.Length);
			}else{
				Debug.Log("localDataFound=false");
			}
						
			// Written even when nothing was found locally, so the next launch always takes the
			// cloud path.
			PlayerPrefs.SetString("isAppLoadedForTheFirstTime2", "false");
			PlayerPrefs.Save();
		}else{

			Debug.Log("Loading Cloud Data To Local Variables");
			
			LoadCloudDataToLocal();			
		}
	}
	
	/// <summary>
	/// Each field is replaced only when its key exists, so the defaults set in the Inspector stay
	/// for keys that were never written.
	/// </summary>
	private void LoadLocalPlayerData(){
		if(PlayerPrefsObscured.HasKey("cash")){
			cash=PlayerPrefsObscured.GetInt("cash", 0);
			localDataFound=true;
		}
		if(PlayerPrefsObscured.HasKey("totalPoints")){
			totalPoints=PlayerPrefsObscured.GetInt("totalPoints", 0);
			localDataFound=true;
		}	
		// Flags are stored as the strings "true" and "false" rather than as ints.
		if(PlayerPrefsObscured.HasKey("purchaseMade") && PlayerPrefsObscured.GetString("purchaseMade", string.Empty)=="true"){
			purchaseMade=true;
			localDataFound=true;
		}
		if(PlayerPrefs.HasKey("facebook500") && PlayerPrefs.GetString("facebook500")=="true"){
			facebook500=true;
			localDataFound=true;
		}
	}
	
	/// <summary>
	/// Rebuilds per-vehicle state from keys of the form
	/// "vehicle_&lt;index&gt;_&lt;item&gt;_&lt;catalogue index&gt;". Each owned-item list is
	/// extended with AddItemToArray only when that item is not already present.
	/// </summary>
	private void LoadLocalVehiclesData(){

		indexCInternal=-1;
		if(PlayerPrefsObscured.HasKey("indexCInternal")){
			indexCInternal=PlayerPrefsObscured.GetInt("indexCInternal", 0);
			localDataFound=true;
		}
		
		selectedVehicle=0;
		if(PlayerPrefsObscured.HasKey("selectedVehicle")){
			selectedVehicle=PlayerPrefsObscured.GetInt("selectedVehicle", 0);
			localDataFound=true;
		}
						
		int vehiclesFreeCount=0;
		string trackIdVehicle=string.Empty;
		// An empty array is sized to the vehicle count. A non-empty one is reused as it is.
		if(vehiclesFree.Length==0){
			vehiclesFree=new int[vehicles.Length];
		}
		
		for(int i=0; i<vehicles.Length; i++){
			
			// A length mismatch with the track list replaces the array with all-null slots, which
			// the loop below fills.
			if(vehicles[i].tracksBestResult.Length!=tracks.Length){
				//INCASE OF NEW VERSION
				vehicles[i].tracksBestResult=new TrackBestResult[tracks.Length];
			}
			
			// Builds the key suffix from the vehicle name with spaces removed and lower-cased.
			// "Street Racer" gives "streetracer", so the key becomes "maxPoints_" + track id +
			// "_streetracer".
			string vehicleName=vehicles[i].name.Trim().Replace(" ", string.Empty).ToLower();
			for(int k=0; k<tracks.Length; k++){
				trackIdVehicle=tracks[k].id+"_"+vehicleName;
				
				if(vehicles[i].tracksBestResult[k]==null){
					vehicles[i].tracksBestResult[k]=new TrackBestResult();
				}
				vehicles[i].tracksBestResult[k].name=tracks[k].name;
				vehicles[i].tracksBestResult[k].id=tracks[k].id;
				
				if(PlayerPrefsObscured.HasKey("maxPoints_"+trackIdVehicle)){
					vehicles[i].tracksBestResult[k].bestScore=PlayerPrefsObscured.GetInt("maxPoints_"+trackIdVehicle, 0);
					localDataFound=true;
				}if(PlayerPrefsObscured.HasKey("bestLapTime_"+trackIdVehicle)){
					vehicles[i].tracksBestResult[k].bestTime=PlayerPrefsObscured.GetFloat("bestLapTime_"+trackIdVehicle, 0f);
					localDataFound=true;
				}
			}
			
			// First pass: free vehicles take the low slots of vehiclesFree. Paid-only ones are
			// appended after the main loop.
			if(!vehicles[i].onlyInPaidVersion){
				vehiclesFree[vehiclesFreeCount++]=i;
			}
		
			// The key's presence counts as local data even when its value is not "true".
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"")){
				if(PlayerPrefsObscured.GetString("vehicle_"+i+"", string.Empty)=="true"){
					vehicles[i].customizations.owned=true;
				}
				localDataFound=true;
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_isLastSelectionBodyColor")){
				if(PlayerPrefsObscured.GetString("vehicle_"+i+"_isLastSelectionBodyColor", string.Empty)=="true"){
					vehicles[i].customizations.isLastSelectionBodyColor=true;
				}
				localDataFound=true;
			}
			
			// A present key always raises localDataFound. An ownership entry is added only when
			// the stored string is non-empty, and duplicates are skipped by the linear search.
			for(int j=0; j<bodyColors.Length; j++){
				if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_indexBodyColor_"+j)){
					localDataFound=true;
					if(PlayerPrefsObscured.GetString("vehicle_"+i+"_indexBodyColor_"+j, string.Empty)!=string.Empty){
						bool alreadyOwned=false;
						for(int k=0; k<vehicles[i].customizations.ownedBodyColors.Length; k++){
							if(vehicles[i].customizations.ownedBodyColors[k].indexBodyColor==j){
								alreadyOwned=true;
							}
						}
						if(!alreadyOwned){
							OwnedBodyColor tempItem=new OwnedBodyColor();
							tempItem.indexBodyColor=j;
							vehicles[i].customizations.ownedBodyColors=AddItemToArray(vehicles[i].customizations.ownedBodyColors, tempItem);
						}
					}
				}
			}
			// The selected index is read on its own, so it is not checked against the owned list
			// here.
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedBodyColor")){
				vehicles[i].customizations.selectedBodyColor=PlayerPrefsObscured.GetInt("vehicle_"+i+"_selectedBodyColor", 0);
				localDataFound=true;
			}
			
			
			for(int j=0; j<vehicles[i].vinyls.Length; j++){
				if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_indexVinyl_"+j)){
					localDataFound=true;
					if(PlayerPrefsObscured.GetString("vehicle_"+i+"_indexVinyl_"+j, string.Empty)!=string.Empty){
						bool alreadyOwned=false;
						for(int k=0; k<vehicles[i].customizations.ownedVinyls.Length; k++){
							if(vehicles[i].customizations.ownedVinyls[k].indexVinyl==j){
								alreadyOwned=true;
							}
						}
						if(!alreadyOwned){
							OwnedVinyl tempItem=new OwnedVinyl();
							tempItem.indexVinyl=j;
							vehicles[i].customizations.ownedVinyls=AddItemToArray(vehicles[i].customizations.ownedVinyls, tempItem);
						}
					}
				}
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedVinyl")){
				vehicles[i].customizations.selectedVinyl=PlayerPrefsObscured.GetInt("vehicle_"+i+"_selectedVinyl", 0);
				localDataFound=true;
			}
			
			
			
			// Rims differ from the other categories. An already owned rim has its colour string
			// and selected colour refreshed from prefs instead of being skipped.
			for(int j=0; j<rims.Length; j++){
				if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_indexRim_"+j)){
					localDataFound=true;
					if(PlayerPrefsObscured.GetString("vehicle_"+i+"_indexRim_"+j, string.Empty)!=string.Empty){
						bool alreadyOwned=false;
						for(int k=0; k<vehicles[i].customizations.ownedRims.Length; k++){
							if(vehicles[i].customizations.ownedRims[k].indexRim==j){
								alreadyOwned=true;
								vehicles[i].customizations.ownedRims[k].indexColors=PlayerPrefsObscured.GetString("vehicle_"+i+"_indexRim_"+j, string.Empty);
								vehicles[i].customizations.ownedRims[k].selectedRimColor=PlayerPrefsObscured.GetInt("vehicle_"+i+"_indexRim_"+j+"_selectedRimColor", 0);
							}
						}
						if(!alreadyOwned){
							OwnedRim tempItem=new OwnedRim();
							tempItem.indexRim=j;
							tempItem.indexColors=PlayerPrefsObscured.GetString("vehicle_"+i+"_indexRim_"+j, string.Empty);
							tempItem.selectedRimColor=PlayerPrefsObscured.GetInt("vehicle_"+i+"_indexRim_"+j+"_selectedRimColor", 0);
							vehicles[i].customizations.ownedRims=AddItemToArray(vehicles[i].customizations.ownedRims, tempItem);
		
						}	
					}	
				}
			}
			// selectedRim is stored independently of the rim ownership keys.
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedRim")){
				vehicles[i].customizations.selectedRim=PlayerPrefsObscured.GetInt("vehicle_"+i+"_selectedRim", 0);
				localDataFound=true;
			}
			
			
					
			for(int j=0; j<tires.Length; j++){
				if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_indexTire_"+j)){
					localDataFound=true;
					if(PlayerPrefsObscured.GetString("vehicle_"+i+"_indexTire_"+j, string.Empty)!=string.Empty){
						bool alreadyOwned=false;
						for(int k=0; k<vehicles[i].customizations.ownedTires.Length; k++){
							if(vehicles[i].customizations.ownedTires[k].indexTire==j){
								alreadyOwned=true;
							}
						}
						if(!alreadyOwned){
							OwnedTire tempItem=new OwnedTire();
							tempItem.indexTire=j;
							vehicles[i].customizations.ownedTires=AddItemToArray(vehicles[i].customizations.ownedTires, tempItem);
						}
					}
				}
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedTire")){
				vehicles[i].customizations.selectedTire=PlayerPrefsObscured.GetInt("vehicle_"+i+"_selectedTire", 0);
				localDataFound=true;
			}
			
			
			
			// Engine, turbo, firmware, air intake, exhaust, weight, suspension and shift-time
			// upgrades all follow the body-colour pattern, each matched on indexPerf.
			for(int j=0; j<enginePerformances.Length; j++){
				if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_indexPerfEngine_"+j)){
					localDataFound=true;
					if(PlayerPrefsObscured.GetString("vehicle_"+i+"_indexPerfEngine_"+j, string.Empty)!=string.Empty){
						bool alreadyOwned=false;
						for(int k=0; k<vehicles[i].customizations.ownedEnginePerformances.Length; k++){
							if(vehicles[i].customizations.ownedEnginePerformances[k].indexPerf==j){
								alreadyOwned=true;
							}
						}
						if(!alreadyOwned){
							OwnedEnginePerformance tempItem=new OwnedEnginePerformance();
							tempItem.indexPerf=j;
							vehicles[i].customizations.ownedEnginePerformances=AddItemToArray(vehicles[i].customizations.ownedEnginePerformances, tempItem);
						}
					}
				}
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedEnginePerf")){
				vehicles[i].customizations.selectedEnginePerf=PlayerPrefsObscured.GetInt("vehicle_"+i+"_selectedEnginePerf", 0);
				localDataFound=true;
			}
			
			
			
			// Unlike the indexed upgrades, this is a single flag key with a trailing underscore in
			// its name.
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_isTurboAfterMarket_")){
				if(PlayerPrefsObscured.GetString("vehicle_"+i+"_isTurboAfterMarket_", string.Empty)=="true"){
					vehicles[i].customizations.isTurboAfterMarket=true;
				}
				localDataFound=true;
			}
			
			for(int j=0; j<turboPerformances.Length; j++){
				if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_indexPerfTurbo_"+j)){
					localDataFound=true;
					if(PlayerPrefsObscured.GetString("vehicle_"+i+"_indexPerfTurbo_"+j, string.Empty)!=string.Empty){
						bool alreadyOwned=false;
						for(int k=0; k<vehicles[i].customizations.ownedTurboPerformances.Length; k++){
							if(vehicles[i].customizations.ownedTurboPerformances[k].indexPerf==j){
								alreadyOwned=true;
							}
						}
						if(!alreadyOwned){
							OwnedTurboPerformance tempItem=new OwnedTurboPerformance();
							tempItem.indexPerf=j;
							vehicles[i].customizations.ownedTurboPerformances=AddItemToArray(vehicles[i].customizations.ownedTurboPerformances, tempItem);
						}
					}
				}
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedTurboPerf")){
				vehicles[i].customizations.selectedTurboPerf=PlayerPrefsObscured.GetInt("vehicle_"+i+"_selectedTurboPerf", 0);
				localDataFound=true;
			}
			
			
			
			for(int j=0; j<firmwarePerformances.Length; j++){
				if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_indexPerfFirmware_"+j)){
					localDataFound=true;
					if(PlayerPrefsObscured.GetString("vehicle_"+i+"_indexPerfFirmware_"+j, string.Empty)!=string.Empty){
						bool alreadyOwned=false;
						for(int k=0; k<vehicles[i].customizations.ownedFirmwarePerformances.Length; k++){
							if(vehicles[i].customizations.ownedFirmwarePerformances[k].indexPerf==j){
								alreadyOwned=true;
							}
						}
						if(!alreadyOwned){
							OwnedFirmwarePerformance tempItem=new OwnedFirmwarePerformance();
							tempItem.indexPerf=j;
							vehicles[i].customizations.ownedFirmwarePerformances=AddItemToArray(vehicles[i].customizations.ownedFirmwarePerformances, tempItem);
						}
					}
				}
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedFirmwarePerf")){
				vehicles[i].customizations.selectedFirmwarePerf=PlayerPrefsObscured.GetInt("vehicle_"+i+"_selectedFirmwarePerf", 0);
				localDataFound=true;
			}
			
			
			for(int j=0; j<airIntakePerformances.Length; j++){
				if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_indexPerfAirIntake_"+j)){
					localDataFound=true;

					if(PlayerPrefsObscured.GetString("vehicle_"+i+"_indexPerfAirIntake_"+j, string.Empty)!=string.Empty){
						bool alreadyOwned=false;
						for(int k=0; k<vehicles[i].customizations.ownedAirIntakePerformances.Length; k++){
							if(vehicles[i].customizations.ownedAirIntakePerformances[k].indexPerf==j){
								alreadyOwned=true;
							}
						}
						if(!alreadyOwned){
							OwnedAirIntakePerformance tempItem=new OwnedAirIntakePerformance();
							tempItem.indexPerf=j;
							vehicles[i].customizations.ownedAirIntakePerformances=AddItemToArray(vehicles[i].customizations.ownedAirIntakePerformances, tempItem);
						}
					}
				}
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedAirIntakePerf")){
				vehicles[i].customizations.selectedAirIntakePerf=PlayerPrefsObscured.GetInt("vehicle_"+i+"_selectedAirIntakePerf", 0);
				localDataFound=true;
			}
			
			
			
			for(int j=0; j<exhaustPerformances.Length; j++){
				if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_indexPerfExhaust_"+j)){
					localDataFound=true;
					
					if(PlayerPrefsObscured.GetString("vehicle_"+i+"_indexPerfExhaust_"+j, string.Empty)!=string.Empty){
						bool alreadyOwned=false;
						for(int k=0; k<vehicles[i].customizations.ownedExhaustPerformances.Length; k++){
							if(vehicles[i].customizations.ownedExhaustPerformances[k].indexPerf==j){
								alreadyOwned=true;
							}
						}
						if(!alreadyOwned){
							OwnedExhaustPerformance tempItem=new OwnedExhaustPerformance();
							tempItem.indexPerf=j;
							vehicles[i].customizations.ownedExhaustPerformances=AddItemToArray(vehicles[i].customizations.ownedExhaustPerformances, tempItem);
						}
					}
				}
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedExhaustPerf")){
				vehicles[i].customizations.selectedExhaustPerf=PlayerPrefsObscured.GetInt("vehicle_"+i+"_selectedExhaustPerf", 0);
				localDataFound=true;
			}
			
			
			
			for(int j=0; j<weightRedPerformances.Length; j++){
				if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_indexPerfWeightRed_"+j)){
					localDataFound=true;
					
					if(PlayerPrefsObscured.GetString("vehicle_"+i+"_indexPerfWeightRed_"+j, string.Empty)!=string.Empty){
						bool alreadyOwned=false;
						for(int k=0; k<vehicles[i].customizations.ownedWeightRedPerformances.Length; k++){
							if(vehicles[i].customizations.ownedWeightRedPerformances[k].indexPerf==j){
								alreadyOwned=true;
							}
						}
						if(!alreadyOwned){
							OwnedWeightRedPerformance tempItem=new OwnedWeightRedPerformance();
							tempItem.indexPerf=j;
							vehicles[i].customizations.ownedWeightRedPerformances=AddItemToArray(vehicles[i].customizations.ownedWeightRedPerformances, tempItem);
						}
					}
				}
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedWeightRedPerf")){
				vehicles[i].customizations.selectedWeightRedPerf=PlayerPrefsObscured.GetInt("vehicle_"+i+"_selectedWeightRedPerf", 0);
				localDataFound=true;
			}
			
			
			
			
			for(int j=0; j<suspHeightPerformances.Length; j++){
				if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_indexPerfSuspHeight_"+j)){
					localDataFound=true;
					if(PlayerPrefsObscured.GetString("vehicle_"+i+"_indexPerfSuspHeight_"+j, string.Empty)!=string.Empty){
						bool alreadyOwned=false;
						for(int k=0; k<vehicles[i].customizations.ownedSuspHeightPerformances.Length; k++){
							if(vehicles[i].customizations.ownedSuspHeightPerformances[k].indexPerf==j){
								alreadyOwned=true;
							}
						}
						if(!alreadyOwned){
							OwnedSuspHeightPerformance tempItem=new OwnedSuspHeightPerformance();
							tempItem.indexPerf=j;
							vehicles[i].customizations.ownedSuspHeightPerformances=AddItemToArray(vehicles[i].customizations.ownedSuspHeightPerformances, tempItem);
						}
					}
				}
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedSuspHeightPerf")){
				vehicles[i].customizations.selectedSuspHeightPerf=PlayerPrefsObscured.GetInt("vehicle_"+i+"_selectedSuspHeightPerf", 0);
				localDataFound=true;
			}
			
			
			// The -1 fallback matches the value ApplyWheelTuning and ApplyWeightDistrTuning treat
			// as "leave unchanged". Steering falls back to 0.5, its neutral point.
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedFrontCamberFactor")){
				vehicles[i].customizations.selectedFrontCamberFactor=PlayerPrefsObscured.GetFloat("vehicle_"+i+"_selectedFrontCamberFactor", -1f);
				localDataFound=true;
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedRearCamberFactor")){
				vehicles[i].customizations.selectedRearCamberFactor=PlayerPrefsObscured.GetFloat("vehicle_"+i+"_selectedRearCamberFactor", -1f);
				localDataFound=true;
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedSteeringAngleFactor")){
				vehicles[i].customizations.selectedSteeringAngleFactor=PlayerPrefsObscured.GetFloat("vehicle_"+i+"_selectedSteeringAngleFactor", 0.5f);
				localDataFound=true;
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedWeightDistrFactor")){
				vehicles[i].customizations.selectedWeightDistrFactor=PlayerPrefsObscured.GetFloat("vehicle_"+i+"_selectedWeightDistrFactor", -1f);
				localDataFound=true;
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedTireTypeIndex")){
				vehicles[i].customizations.selectedTireTypeIndex=PlayerPrefsObscured.GetInt("vehicle_"+i+"_selectedTireTypeIndex", 0);
				localDataFound=true;
			}
				
			// Gear ratios are saved as one comma-separated string. Parsing with the invariant
			// culture reads "3.2,2.1" the same on devices whose locale uses a decimal comma.
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedGearRatios")){
				localDataFound=true;
				if(PlayerPrefsObscured.GetString("vehicle_"+i+"_selectedGearRatios", string.Empty)!=string.Empty){
					string[] gearRatiosStrings=PlayerPrefsObscured.GetString("vehicle_"+i+"_selectedGearRatios", string.Empty).Split(',');
					// The array length follows the stored string, not the drivetrain's gear count.
					vehicles[i].customizations.selectedGearRatios=new float[gearRatiosStrings.Length];
					for(int j=0; j<vehicles[i].customizations.selectedGearRatios.Length; j++){
						vehicles[i].customizations.selectedGearRatios[j]=float.Parse(gearRatiosStrings[j], CultureInfo.InvariantCulture.NumberFormat);
					}
				}
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedFinalRatio")){
				vehicles[i].customizations.selectedFinalRatio=PlayerPrefsObscured.GetFloat("vehicle_"+i+"_selectedFinalRatio", -1f);
				localDataFound=true;
			}
	
			for(int j=0; j<shiftTimePerformances.Length; j++){
				if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_indexPerfShiftTime_"+j)){
					localDataFound=true;
					if(PlayerPrefsObscured.GetString("vehicle_"+i+"_indexPerfShiftTime_"+j, string.Empty)!=string.Empty){
						bool alreadyOwned=false;
						for(int k=0; k<vehicles[i].customizations.ownedShiftTimePerformances.Length; k++){
							if(vehicles[i].customizations.ownedShiftTimePerformances[k].indexPerf==j){
								alreadyOwned=true;
							}
						}
						if(!alreadyOwned){
							OwnedShiftTimePerformance tempItem=new OwnedShiftTimePerformance();
							tempItem.indexPerf=j;
							vehicles[i].customizations.ownedShiftTimePerformances=AddItemToArray(vehicles[i].customizations.ownedShiftTimePerformances, tempItem);
						}
					}
				}
			}
			if(PlayerPrefsObscured.HasKey("vehicle_"+i+"_selectedShiftTimePerf")){
				vehicles[i].customizations.selectedShiftTimePerf=PlayerPrefsObscured.GetInt("vehicle_"+i+"_selectedShiftTimePerf", 0);
				localDataFound=true;
			}
		}
		
		// Second pass: paid-only vehicles fill the rest of vehiclesFree. For vehicles [free, paid,
		// free] the result is [0, 2, 1].
		for(int i=0; i<vehicles.Length; i++){
			if(vehicles[i].onlyInPaidVersion){
				vehiclesFree[vehiclesFreeCount++]=i;
			}
		}
	}
	
	/// <summary>
	/// A track is unlocked only when its key holds "true". The locked state is never set back to
	/// true here.
	/// </summary>
	private void LoadLocalTracksData(){
		
		for(int i=0; i<tracks.Length; i++){
			if(PlayerPrefsObscured.HasKey("track_"+i+"") && PlayerPrefsObscured.GetString("track_"+i+"", string.Empty)=="true"){
				tracks[i].locked=false;
				localDataFound=true;
			}
		}
		if(PlayerPrefsObscured.HasKey("selectedTrack")){
			selectedTrack=PlayerPrefsObscured.GetInt("selectedTrack", 0);
			localDataFound=true;
		}

		
	}
	
	/// <summary>
	/// Restores each championship track's best points, gives a medal per track and a cup per
	/// championship, and unlocks championships and their tracks.
	/// </summary>
	private void LoadLocalChampionshipsData(){
				
		int totalChampionshipMedal=0;
		
		for(int i=0; i<championships.Length; i++){
			
			totalChampionshipMedal=0;
			
			// Track points come from a key built from the lower-cased, space-free championship
			// name plus the track id.
			for(int j=0; j<championships[i].tracks.Length; j++){
				Championship.Track temp=championships[i].tracks[j];

				string championshipReplacedName=championships[i].name.ToString().ToLower();
				championshipReplacedName=championshipReplacedName.Trim().Replace(" ", string.Empty);
				
				if(PlayerPrefsObscured.HasKey("maxPoints_"+championshipReplacedName+"_"+tracks[temp.index].id)){
					temp.maxPoints=PlayerPrefsObscured.GetInt("maxPoints_"+championshipReplacedName+"_"+tracks[temp.index].id, 0);
					localDataFound=true;
				}
				// When the name-based key gives no points, the index-based key
				// "maxPoints_<championship>_<track>" is read as a fallback. When points exist,
				// that older key is deleted.
				if(temp.maxPoints==0){
					temp.maxPoints=PlayerPrefsObscured.GetInt("maxPoints_"+i+"_"+j, 0);
				}else{
					PlayerPrefsObscured.DeleteKey("maxPoints_"+i+"_"+j);
				}
				
				// Each track medal adds to a running total: gold 3, silver 2, bronze 1, and
				// nothing below the bronze threshold.
				if(temp.maxPoints>=temp.minimumPointsForGold){
					temp.medal=Championship.Medal.gold;
					totalChampionshipMedal+=3;
				}else if(temp.maxPoints>=temp.minimumPointsForSilver){
					temp.medal=Championship.Medal.silver;
					totalChampionshipMedal+=2;
				}else if(temp.maxPoints>=temp.minimumPointsForBronze){
					temp.medal=Championship.Medal.bronze;
					totalChampionshipMedal+=1;
				}				
			}
			
			// Cup bands: below 4 none, 4 to 7 bronze, 8 to 10 silver, above 10 gold. Four tracks
			// scoring gold, gold, silver and bronze total 9, which gives silver.
			if(totalChampionshipMedal<4){
				championships[i].cup=Championship.Medal.none;
			}else if(totalChampionshipMedal<8 && totalChampionshipMedal>=4){
				championships[i].cup=Championship.Medal.bronze;
			}else if(totalChampionshipMedal>=8 && totalChampionshipMedal<=10){
				championships[i].cup=Championship.Medal.silver;
			}else if(totalChampionshipMedal>10){
				championships[i].cup=Championship.Medal.gold;
			}
			
			// An unlocked championship also unlocks every track it uses, through each track's
			// index into the tracks array.
			if(PlayerPrefsObscured.HasKey("championship_"+i+"_locked") && PlayerPrefsObscured.GetString("championship_"+i+"_locked", string.Empty)=="false"){
				championships[i].locked=false;
				foreach(Championship.Track track in championships[i].tracks){
					tracks[track.index].locked=false;
				}
				
				localDataFound=true;
			}
		}
		
		if(PlayerPrefsObscured.HasKey("selectedChampionship")){
			selectedChampionship=PlayerPrefsObscured.GetInt("selectedChampionship", 0);
			localDataFound=true;
		}
		
	}
	
	/// <summary>
	/// Returns a new array one longer, with the old items first and the new one last. The input
	/// array is not changed, so callers must store the result.
	/// </summary>
	public T[] AddItemToArray<T>(T[] original, T itemToAdd)
	{
	    T[] finalArray = new T[original.Length + 1];
	 
	    for (int i = 0; i < original.Length; i++)
	        finalArray[i] = original[i];
	 
	    finalArray[finalArray.Length - 1] = itemToAdd;
	    return finalArray;
	}
	
	/// <summary>
	/// Runs after Awake, so all data is loaded before the menu scene replaces the bootstrap scene.
	/// This object survives the switch.
	/// </summary>
	void Start(){
		Application.LoadLevel(menuLevelIndex);
	}

	
	/// <summary>
	/// Guards on the static bannerView so repeated calls do not request a second banner.
	/// </summary>
	public void RequestBanner(){
		Debug.Log("RequestBanner");
		
		Debug.Log("GoogleMobileAdsUnity");
		if(GoogleMobileAdsUnity.bannerView==null){
			GoogleMobileAdsUnity.RequestBanner();
		}
	}
	
	public void DestroyBanner(){
		Debug.Log("DestroyBanner");
		
		// The reference is cleared after destroying, so a later RequestBanner creates a new
		// banner.
		if(GoogleMobileAdsUnity.bannerView!=null){
			GoogleMobileAdsUnity.DestroyBanner();
			GoogleMobileAdsUnity.bannerView=null;
		}
	}
	
	public void ShowBanner(){
		Debug.Log("ShowBanner");
		
		// Show and hide do nothing when no banner has been requested.
		if(GoogleMobileAdsUnity.bannerView!=null){
			GoogleMobileAdsUnity.ShowBanner();
		}
	}
	
	public void HideBanner(){
		Debug.Log("HideBanner");
	
		if(GoogleMobileAdsUnity.bannerView!=null){
			GoogleMobileAdsUnity.HideBanner();
		}
	}
	
	public void RequestInterstitial(){
		Debug.Log("RequestInterstitial");
		
		// Requests an interstitial only while none is held.
		if(GoogleMobileAdsUnity.interstitial==null){
			GoogleMobileAdsUnity.RequestInterstitial();
		}
	}
	
	private void OnIOSInterstitialLoaded(){
		Debug.Log("OnIOSInterstitialLoaded");
	}

	/// <summary>
	/// Shows the interstitial if it is loaded, then returns IsLoaded as read after that Show call.
	/// Returns false when none was requested.
	/// </summary>
	public bool ShowInterstitial(){
		bool isFullscreenLoaded=false;
		
		if(GoogleMobileAdsUnity.interstitial!=null){
			if(GoogleMobileAdsUnity.interstitial.IsLoaded()){
				GoogleMobileAdsUnity.interstitial.Show();
			}
			isFullscreenLoaded=GoogleMobileAdsUnity.interstitial.IsLoaded();
		}
		Debug.Log("ShowInterstitial "+isFullscreenLoaded);
		return isFullscreenLoaded;
	}
		
	/// <summary>
	/// Handlers are attached and Unibill initialised only when the inventory resource loads.
	/// Otherwise an error is logged and purchases never fire these callbacks.
	/// </summary>
	private void InitializeUniBill(){
		
		if(Resources.Load("unibillInventory.json")==null){
			Debug.LogError("You must define your purchasable inventory within the inventory editor!");
		} else {
			Unibiller.onBillerReady += onBillerReady;
			Unibiller.onTransactionsRestored += onTransactionsRestored;
			
			Unibiller.onPurchaseCancelled += onCancelled;
			Unibiller.onPurchaseFailed += onFailed;
			Unibiller.onPurchaseCompleteEvent += onPurchased;
			Unibiller.onPurchaseDeferred += onDeferred;
			
			Unibiller.Initialise(null);
		}
	}
	
	private void onBillerReady (UnibillState state){
		Debug.Log("onBillerReady:" + state);
	}
	
	private void onTransactionsRestored (bool success) {
		Debug.Log("Transactions restored = " + success);
		// isTransactionsRestored is set on both success and failure. isRestoreSuccess tells the
		// two apart, and nothing in this class resets either flag.
		isTransactionsRestored=true;
		isRestoreSuccess=success;
	}
	
	/// <summary>
	/// Credits coins for a completed purchase, persists cash and purchaseMade locally, copies the
	/// scalar values into the cloud variables and turns ads off.
	/// </summary>
	private void onPurchased(PurchaseEvent e){
		
		
		// The coin amount is looked up in the "Coin" currency mappings under the purchased item's
		// id, then cast to int.
		int amount=(int)Unibiller.UnibillConfiguration.getCurrency("Coin").mappings[e.PurchasedItem.Id];
		if(Application.isEditor){
			Debug.Log("Purchase OK: " + e.PurchasedItem.Id);
			Debug.Log("Receipt: " + e.Receipt);
			Debug.Log(string.Format("{0} has now been purchased {1} times.", e.PurchasedItem.name, Unibiller.GetPurchaseCount (e.PurchasedItem)));
			Debug.Log(amount);
		}

		cash+=amount;
		
		PlayerPrefsObscured.SetInt("cash", cash);
		
		purchaseMade=true;
		PlayerPrefsObscured.SetString("purchaseMade", "true");
		PlayerPrefsObscured.Save();
		
		// The -1 indices skip vehicle and championship serialization. Only scalar cloud variables
		// are refreshed, and the default saveToStorage sends them through DataManager.SaveToDisk.
		SaveLocalDataToCloud(-1, -1);
		
		// Only set to true in this class. Whoever reads it must reset it.
		isPurchaseCompleted=true;
		
		if(showAds){
			showAds=false;
			HideBanner();
		}
	}
	
	private void onCancelled(PurchasableItem item){
		// Cancel and failure both set isPurchaseEnded. Success sets isPurchaseCompleted instead.
		isPurchaseEnded=true;
		Debug.Log("Purchase cancelled: " + item.Id);
	}

	private void onFailed(PurchasableItem item){
		isPurchaseEnded=true;
		Debug.Log("Purchase failed: " + item.Id);
	}

	private void onDeferred(PurchasableItem item){
		Debug.Log("Purchase deferred blud: " + item.Id);
	}
	
	/// <summary>
	/// Serializes the whole vehicle first, then ensures the cloud slot exists before assigning to
	/// it. cloudVehicles itself must already be allocated.
	/// </summary>
	private void SaveCloudVehicleCustomization(int i){
		string temp=Vehicle.Serialize(vehicles[i]);
		CheckIfCloudVehicleIsNull(i);
		cloudVehicles[i].Value=temp;
	}
	
	private void CheckIfCloudVehicleIsNull(int i){
		if(cloudVehicles[i]==null){
			// PersistenceType.Latest is passed, so conflicting versions of this value resolve by
			// recency under CloudOnce's rules.
			cloudVehicles[i]=new CloudString("Vehicle"+i, PersistenceType.Latest);
		}
	}
	
	/// <summary>
	/// Same steps as SaveCloudVehicleCustomization, but for one championship. cloudChampionships
	/// must already be allocated.
	/// </summary>
	private void SaveCloudChamp(int i){
		string s=Championship.Serialize(championships[i]);
		
		CheckIfCloudChampIsNull(i);
		
		cloudChampionships[i].Value=s;
	}
	
	private void CheckIfCloudChampIsNull(int i){
		if(cloudChampionships[i]==null){
			cloudChampionships[i]=new CloudString("Championship"+i, PersistenceType.Latest);
		}
	}
		
	/// <summary>
	/// Copies the in-memory state into the cloud variables and then saves them. An index below 0
	/// skips that group, an index within range saves one entry, and an index at or beyond the array
	/// length saves all entries.
	/// </summary>
	public void SaveLocalDataToCloud(int vehicleIndex=-1, int champIndex=-1, int newChampUnlockedIndex=-1, bool saveToStorage=false){
		Debug.Log("SaveLocalDataToCloud "+vehicleIndex+" "+champIndex+" "+newChampUnlockedIndex);
		
		
		CloudVariables.playerName=playerName;
		CloudVariables.countryCode=countryDetection.countryCode;

		CloudVariables.totalPoints=totalPoints;
		CloudVariables.cash=cash;

		if(vehicleIndex>=0){
			if(cloudVehicles==null){
				cloudVehicles=new CloudString[vehicles.Length];
			}
			
			if(vehicleIndex<vehicles.Length){
				SaveCloudVehicleCustomization(vehicleIndex);
			}else{
				for(int i=0; i<vehicles.Length; i++){
					SaveCloudVehicleCustomization(i);
				}
			}
		}
		
		
		CloudVariables.indexCInternal=indexCInternal;
		CloudVariables.selectedVehicle=selectedVehicle;

		
		// Builds a list of unlocked track indices such as "0,2,5,", and the Remove call below
		// drops the trailing comma.
		string tracksUnlocked=string.Empty;
		for(int i=0; i<tracks.Length; i++){
			if(!tracks[i].locked){
				tracksUnlocked+=i+",";
			}
		}
		
		tracksUnlocked=tracksUnlocked.Remove(tracksUnlocked.Length-1);
		
		CloudVariables.tracksUnlocked=tracksUnlocked;
		CloudVariables.selectedTrack=selectedTrack;
		
		if(champIndex>=0){
			if(cloudChampionships==null){
				cloudChampionships=new CloudString[championships.Length];
			}
			
			if(champIndex<championships.Length){
				SaveCloudChamp(champIndex);
			}else{
				for(int i=0; i<championships.Length; i++){
					SaveCloudChamp(i);
				}
			}
		}
		
		// A newly unlocked championship becomes the stored selection and is serialized even when
		// champIndex was negative. cloudChampionships must already exist at that point.
		if(newChampUnlockedIndex!=-1){
			CloudVariables.selectedChampionship=newChampUnlockedIndex;
			SaveCloudChamp(newChampUnlockedIndex);
		}else{
			CloudVariables.selectedChampionship=selectedChampionship;
		}

		
		CloudVariables.purchaseMade=purchaseMade;
		CloudVariables.facebook500=facebook500;
		
		// saveToStorage chooses between the remote cloud storage save and a local disk save
		// through DataManager.
		if(saveToStorage){
			Debug.Log("SaveLocalDataToCloud remote");
			Cloud.Provider.Storage.Save();
		}else{
			Debug.Log("SaveLocalDataToCloud locally");
			DataManager.SaveToDisk();
		}
		
		Debug.Log("SaveLocalDataToCloud completed");
	}
	
	/// <summary>
	/// Reverse of SaveLocalDataToCloud. Name and country are copied only when non-empty, while
	/// points, cash, selections and flags are copied unconditionally.
	/// </summary>
	public void LoadCloudDataToLocal(){

		Debug.Log("LoadCloudDataToLocal");
		if(CloudVariables.playerName!=string.Empty){
			playerName=CloudVariables.playerName;
		}
		Debug.Log("CloudVariables.playerName "+CloudVariables.playerName);
		
		if(CloudVariables.countryCode!=string.Empty){
			countryDetection.countryCode=CloudVariables.countryCode;
		}
		Debug.Log("CloudVariables.countryCode "+CloudVariables.countryCode);
		
		totalPoints=CloudVariables.totalPoints;

		
		cash=CloudVariables.cash;
		Debug.Log("CloudVariables.cash "+CloudVariables.cash);
		

		if(vehiclesFree.Length==0){
			vehiclesFree=new int[vehicles.Length];
		}

		if(cloudVehicles==null){
			cloudVehicles=new CloudString[vehicles.Length];
		}

		
		int vehiclesFreeCount=0;
		for(int i=0; i<vehicles.Length; i++){
			
			// Unlike the local loader, the null slots are filled here only when the array is
			// resized.
			if(vehicles[i].tracksBestResult.Length!=tracks.Length){
				//INCASE OF NEW VERSION
				vehicles[i].tracksBestResult=new TrackBestResult[tracks.Length];
				for(int j=0; j<tracks.Length; j++){
					if(vehicles[i].tracksBestResult[j]==null){
						vehicles[i].tracksBestResult[j]=new TrackBestResult();
					}
				}
			}
			
			CheckIfCloudVehicleIsNull(i);
	
			// A stored vehicle replaces the whole customizations object. Best results are copied
			// only up to the shorter of the two track lists, so added tracks keep their fresh
			// entries.
			if(cloudVehicles[i].Value!=string.Empty){
				Vehicle temp=Vehicle.Deserialize(cloudVehicles[i].Value);
				vehicles[i].customizations=temp.customizations;
				for(int j=0; j<vehicles[i].tracksBestResult.Length && j<temp.tracksBestResult.Length; j++){
					vehicles[i].tracksBestResult[j]=temp.tracksBestResult[j];
				}
			}
			
			if(!vehicles[i].onlyInPaidVersion){
				vehiclesFree[vehiclesFreeCount++]=i;
			}
		}
		
		for(int i=0; i<vehicles.Length; i++){
			if(vehicles[i].onlyInPaidVersion){
				vehiclesFree[vehiclesFreeCount++]=i;
			}
		}
		
		indexCInternal=CloudVariables.indexCInternal;
		Debug.Log("CloudVariables.indexCInternal "+CloudVariables.indexCInternal);
		selectedVehicle=CloudVariables.selectedVehicle;
		Debug.Log("CloudVariables.selectedVehicle "+CloudVariables.selectedVehicle);
		
		// Parses the comma list written by SaveLocalDataToCloud. Tracks not listed keep their
		// current locked state.
		if(CloudVariables.tracksUnlocked!=string.Empty){
			string[] tracksUnlocked=CloudVariables.tracksUnlocked.Split(',');
			for(int i=0; i<tracksUnlocked.Length; i++){
				tracks[int.Parse(tracksUnlocked[i])].locked=false;
			}
		}
		
		selectedTrack=CloudVariables.selectedTrack;
		
		if(cloudChampionships==null){
			cloudChampionships=new CloudString[championships.Length];
		}
		
		for(int i=0; i<championships.Length; i++){
			CheckIfCloudChampIsNull(i);
			if(cloudChampionships[i].Value!=string.Empty){
				// A stored championship replaces the whole Inspector-defined entry, including its
				// tracks and thresholds.
				championships[i]=Championship.Deserialize(cloudChampionships[i].Value);
			}
		}
		
		selectedChampionship=CloudVariables.selectedChampionship;

		
		purchaseMade=CloudVariables.purchaseMade;
		// Ads are turned off and the banner hidden only when showAds was set at the time of the
		// call.
		if(purchaseMade && showAds){
			showAds=false;
			HideBanner();
		}
		
		facebook500=CloudVariables.facebook500;
		
		Debug.Log("LoadLocalCloudData completed");
	}
	
	/// <summary>
	/// Only the selected tire types 0 and 1 choose a texture path: the normal texture or the slick
	/// texture of the tires entry.
	/// </summary>
	public void ChangeTiresCustomization(int indexTire, int indexC){
		Debug.Log("selectedTire: "+indexTire);
		
		if(tireMaterial){
			string texturePath=string.Empty;
			if(vehicles[indexC].customizations.selectedTireTypeIndex==0){
				texturePath=tires[indexTire].texturePath;
			}else if(vehicles[indexC].customizations.selectedTireTypeIndex==1){
				texturePath=tires[indexTire].texturePathSlick;
			}
			Texture mainTex=Resources.Load(texturePath, typeof(Texture)) as Texture;
			tireMaterial.SetTexture("_MainTex", mainTex);
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// Loads fresh rim and tire materials into the shared fields and applies them to all four
	/// wheels. Unless told otherwise, it then re-applies the vehicle's selected tire texture to the
	/// new tire material.
	/// </summary>
	public void ChangeRims(GameObject vehicle, int indexRim, int indexC, bool updateTireCustomization=true){
		Debug.Log("selectedRim: "+indexRim);
		
		Axle axleFront=vehicle.GetComponent<Axles>().frontAxle;
		Axle axleRear=vehicle.GetComponent<Axles>().rearAxle;
		
		rimMaterial=Resources.Load(rims[indexRim].rimMaterialPath, typeof(Material)) as Material;
		tireMaterial=Resources.Load(rims[indexRim].tireMaterialPath, typeof(Material)) as Material;
		
		ChangeRim(axleFront.leftWheel, indexRim, true);
		ChangeRim(axleRear.leftWheel, indexRim, true);
		ChangeRim(axleFront.rightWheel, indexRim, false);
		ChangeRim(axleRear.rightWheel, indexRim, false);
		
		if(updateTireCustomization){
			// selectedTire is an index into the vehicle's owned tires list. Its indexTire gives
			// the catalogue entry.
			int tireIndex=vehicles[indexC].customizations.ownedTires[vehicles[indexC].customizations.selectedTire].indexTire;
			ChangeTiresCustomization(tireIndex, indexC);
		}
		
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// The wheel renderer needs at least two material slots: slot 0 takes the rim and slot 1 the
	/// tire.
	/// </summary>
	private void ChangeRim(Wheel wheel, int indexRim, bool isLeft){		
		Material[] sharedMaterials=wheel.model.GetComponent<MeshRenderer>().sharedMaterials;
		sharedMaterials[0]=rimMaterial;
		sharedMaterials[1]=tireMaterial;
		wheel.model.GetComponent<MeshRenderer>().sharedMaterials=sharedMaterials;
		
		
		// The caliper is shown only when the chosen rim has one. A wheel without a caliper model
		// is left alone.
		if(wheel.caliperModel!=null){
			if(!rims[indexRim].hasCaliper){
				wheel.caliperModel.SetActive(false);
			}else{
				wheel.caliperModel.SetActive(true);
			}
		}
		
		if(isLeft){
			wheel.model.GetComponent<MeshFilter>().mesh=Resources.Load(rims[indexRim].rightRimMeshPath, typeof(Mesh)) as Mesh;
		}else{
			wheel.model.GetComponent<MeshFilter>().mesh=Resources.Load(rims[indexRim].leftRimMeshPath, typeof(Mesh)) as Mesh;
		}
		
		// Radius is scaled by the parent's vertical scale. A rim radius of 0.35 under a y scale of
		// 1.2 gives 0.42.
		wheel.radius=rims[indexRim].radius*wheel.model.transform.parent.localScale.y;
		
		
	}
	
	/// <summary>
	/// Edits the shared rimMaterial in place, so every renderer using that material changes colour.
	/// </summary>
	public void ChangeRimsColor(int indexRimColor){
		Debug.Log("selectedRimColor: "+indexRimColor);
		
		if(rimMaterial){
			rimMaterial.SetColor("_Color", rimColors[indexRimColor].sdiffuseColor.GetColor());
			rimMaterial.SetColor("_SpecColor", rimColors[indexRimColor].sspecularColor.GetColor());
			rimMaterial.SetFloat("_SpecInt", rimColors[indexRimColor].specularIntensity);
			rimMaterial.SetFloat("_Shininess", rimColors[indexRimColor].specularSharpness);
			rimMaterial.SetFloat("_Fresnel", rimColors[indexRimColor].fresnelStrenght);
		}
	}
	
	/// <summary>
	/// Sets the vehicle's body texture on material slots 0 and 1, then colours the material named
	/// "body". If no slot has that name, slot 0 is used, and with several matches the last one
	/// wins.
	/// </summary>
	public void ChangeBodyColor(GameObject vehicle, int indexBodyColor, int indexC){
		Debug.Log("selectedBodyColor: "+indexBodyColor);
		
		Body body=vehicle.GetComponentInChildren<Body>();
		if(body){
			int bodyIndexPosition=0;
			
			Texture mainTex=Resources.Load(vehicles[indexC].texturePathBodyColor, typeof(Texture)) as Texture;
			
			body.renderer.sharedMaterials[0].SetTexture("_MainTex", mainTex);
			body.renderer.sharedMaterials[1].SetTexture("_MainTex", mainTex);
			
			for(int k=0; k<body.renderer.sharedMaterials.Length; k++){
				if(body.renderer.sharedMaterials[k].name=="body"){
					bodyIndexPosition=k;
				}
			}
			
			Material bodyMaterial=body.renderer.sharedMaterials[bodyIndexPosition];
			bodyMaterial.SetColor("_Color", bodyColors[indexBodyColor].sbodyColor.GetColor());
			bodyMaterial.SetColor("_SpecColor", bodyColors[indexBodyColor].sspecularColor.GetColor());
			bodyMaterial.SetFloat("_SpecInt", bodyColors[indexBodyColor].specularIntensity);
			bodyMaterial.SetFloat("_Shininess", bodyColors[indexBodyColor].specularSharpness);
			bodyMaterial.SetFloat("_Fresnel", bodyColors[indexBodyColor].fresnelStrenght);
			
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// Follows the same steps as ChangeBodyColor, but uses the vinyl texture and fixed gray shading
	/// values instead of a catalogue colour.
	/// </summary>
	public void ChangeVinyl(GameObject vehicle, int indexVinyl, int indexC){
		Debug.Log("selectedVinyl: "+indexVinyl);
		
		Body body=vehicle.GetComponentInChildren<Body>();
		if(body){
			int bodyIndexPosition=0;
			
			Texture mainTex=Resources.Load(vehicles[indexC].vinyls[indexVinyl].texturePath, typeof(Texture)) as Texture;
			
			body.renderer.sharedMaterials[0].SetTexture("_MainTex", mainTex);
			body.renderer.sharedMaterials[1].SetTexture("_MainTex", mainTex);
			
			for(int k=0; k<body.renderer.sharedMaterials.Length; k++){
				if(body.renderer.sharedMaterials[k].name=="body"){
					bodyIndexPosition=k;
				}
			}
			
			Material bodyMaterial=body.renderer.sharedMaterials[bodyIndexPosition];
			bodyMaterial.SetColor("_Color", Color.gray);
			bodyMaterial.SetColor("_SpecColor", Color.gray);
			bodyMaterial.SetFloat("_SpecInt", 0.5f);
			bodyMaterial.SetFloat("_Shininess", 8f);
			bodyMaterial.SetFloat("_Fresnel", 0.4f);
			
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// An index of -1 removes the upgrade, giving a multiplier of 0. Otherwise the catalogue
	/// percentage becomes a fraction, so 15 gives 0.15.
	/// </summary>
	public void ChangeEnginePerformance(GameObject vehicle, int indexPerf, int indexC){
		Debug.Log("selectedEnginePerf: "+indexPerf);
		
		Drivetrain drivetrain=vehicle.GetComponent<Drivetrain>();
		if(drivetrain){
			if(indexPerf==-1){
				vehicles[indexC].customizations.engineMultiplier=0;
			}else{
				vehicles[indexC].customizations.engineMultiplier=enginePerformances[indexPerf].percentage/100f;
			}
			
			ApplyEngineTuning(drivetrain, indexC);
		}
		
	}
	
	/// <summary>
	/// The turbo value is stored separately and added to pressure, not to the power multiplier.
	/// </summary>
	public void ChangeTurboPerformance(GameObject vehicle, int indexPerf, int indexC){
		Debug.Log("selectedTurboPerf: "+indexPerf);
		
		Drivetrain drivetrain=vehicle.GetComponent<Drivetrain>();
		if(drivetrain){
			if(indexPerf==-1){
				vehicles[indexC].customizations.turboPressureIncrease=0f;
			}else{
				vehicles[indexC].customizations.turboPressureIncrease=turboPerformances[indexPerf].percentage/100f;
			}	
			
			ApplyEngineTuning(drivetrain, indexC);
		}
	}
	
	public void ChangeFirmwarePerformance(GameObject vehicle, int indexPerf, int indexC){
		Debug.Log("selectedFirmwarePerf: "+indexPerf);
		
		Drivetrain drivetrain=vehicle.GetComponent<Drivetrain>();
		if(drivetrain){
			if(indexPerf==-1){
				vehicles[indexC].customizations.firmwareMultiplier=0;
			}else{
				vehicles[indexC].customizations.firmwareMultiplier=firmwarePerformances[indexPerf].percentage/100f;
			}	
			
			ApplyEngineTuning(drivetrain, indexC);
		}
	}
	
	public void ChangeAirIntakePerformance(GameObject vehicle, int indexPerf, int indexC){
		Debug.Log("selectedAirIntakePerf: "+indexPerf);

		Drivetrain drivetrain=vehicle.GetComponent<Drivetrain>();
		if(drivetrain){
			if(indexPerf==-1){
				vehicles[indexC].customizations.airIntakeMultiplier=0;
			}else{
				vehicles[indexC].customizations.airIntakeMultiplier=airIntakePerformances[indexPerf].percentage/100f;
			}	
			
			ApplyEngineTuning(drivetrain, indexC);
		}
	}
	
	public void ChangeExhaustPerformance(GameObject vehicle, int indexPerf, int indexC){
		Debug.Log("selectedExhaustPerf: "+indexPerf);

		Drivetrain drivetrain=vehicle.GetComponent<Drivetrain>();
		if(drivetrain){
			if(indexPerf==-1){
				vehicles[indexC].customizations.exhaustMultiplier=0;
			}else{
				vehicles[indexC].customizations.exhaustMultiplier=exhaustPerformances[indexPerf].percentage/100f;
			}	
			
			ApplyEngineTuning(drivetrain, indexC);
		}
	}
	
	/// <summary>
	/// Weight reduction is applied to the Rigidbody mass, and nothing changes when the car has no
	/// Rigidbody.
	/// </summary>
	public void ChangeWeightRedPerformance(GameObject vehicle, int indexPerf, int indexC){
		Debug.Log("selectedWeightRedPerf: "+indexPerf);
		
		Rigidbody rigidbody=vehicle.GetComponent<Rigidbody>();
		if(rigidbody){
			if(indexPerf==-1){
				vehicles[indexC].customizations.weightRedMultiplier=0;
			}else{
				vehicles[indexC].customizations.weightRedMultiplier=weightRedPerformances[indexPerf].percentage/100f;
			}
			
			ApplyWeightRedTuning(rigidbody, indexC);
		}
	}
	
	public void ChangeSuspHeightPerformance(GameObject vehicle, int indexPerf, int indexC){
		Debug.Log("selecteSuspHeightPerf: "+indexPerf);
		
		
		CarDynamics carDynamics=vehicle.GetComponent<CarDynamics>();
		if(carDynamics){
			if(indexPerf==-1){
				vehicles[indexC].customizations.suspHeightMultiplier=0;
			}else{
				vehicles[indexC].customizations.suspHeightMultiplier=suspHeightPerformances[indexPerf].percentage/100f;
			}
			
			// Passing only -1 for the front camber leaves camber and steering untouched. Only
			// suspension travel is recomputed.
			ApplyWheelTuning(carDynamics, indexC, -1);
			
		}
	}
	
	/// <summary>
	/// The same percentage-to-fraction step as the other upgrades, applied to shift time.
	/// </summary>
	public void ChangeShiftTimePerformance(GameObject vehicle, int indexPerf, int indexC){
		Debug.Log("selectedShiftTimePerf: "+indexPerf);
		
		Drivetrain drivetrain=vehicle.GetComponent<Drivetrain>();
		if(drivetrain){
			if(indexPerf==-1){
				vehicles[indexC].customizations.shiftTimeMultiplier=0;
			}else{
				vehicles[indexC].customizations.shiftTimeMultiplier=shiftTimePerformances[indexPerf].percentage/100f;
			}
			
			ApplyShiftTimeTuning(drivetrain, indexC);
		}
	}
	
	public void ApplyShiftTimeTuning(Drivetrain drivetrain, int indexC){
		// Shift time shrinks by the multiplier. An original 0.4 s with 0.25 gives 0.3 s.
		drivetrain.shiftTime=vehicles[indexC].originalShiftTime-(vehicles[indexC].originalShiftTime*vehicles[indexC].customizations.shiftTimeMultiplier);
	}
	
	/// <summary>
	/// Adds the engine, firmware, air intake and exhaust fractions on top of 1. For example 0.1 +
	/// 0.05 + 0.05 + 0.1 gives 1.3, which then scales powerMultiplier. Turbo raises max pressure
	/// separately.
	/// </summary>
	public void ApplyEngineTuning(Drivetrain drivetrain, int indexC){
		drivetrain.externalMultiplier=1f+(vehicles[indexC].customizations.engineMultiplier+vehicles[indexC].customizations.firmwareMultiplier+vehicles[indexC].customizations.airIntakeMultiplier+vehicles[indexC].customizations.exhaustMultiplier);
		drivetrain.actualMultiplier=drivetrain.powerMultiplier*drivetrain.externalMultiplier;
		
		drivetrain.externalTurboPressure=vehicles[indexC].customizations.turboPressureIncrease;
		drivetrain.actualMaxTurboPressure=drivetrain.maxTurboPressure+drivetrain.externalTurboPressure;
	}
	
	/// <summary>
	/// Display figures scale by externalMultiplier and by 1 + turbo × 0.3375. Max power 200 with a
	/// multiplier of 1.3 and turbo 0.2 gives 200 × 1.3 × 1.0675 = 277.55, rounded to 278. Call it
	/// after ApplyEngineTuning.
	/// </summary>
	public void UpdateActualPower(Drivetrain drivetrain, int indexC){
		vehicles[indexC].actualMaxPower=Mathf.RoundToInt(drivetrain.maxPower*drivetrain.externalMultiplier*(1f+(drivetrain.externalTurboPressure*0.5f*0.675f)));
		vehicles[indexC].actualMaxTorque=Mathf.RoundToInt(drivetrain.maxTorque*drivetrain.externalMultiplier*(1f+(drivetrain.externalTurboPressure*0.5f*0.675f)));
	}

	public void ApplyWeightRedTuning(Rigidbody rigidbody, int indexC){
		// A zero original weight leaves the mass unchanged. Otherwise 1200 with a multiplier of
		// 0.1 gives 1080.
		if(vehicles[indexC].originalWeight!=0f){
			rigidbody.mass=vehicles[indexC].originalWeight-(vehicles[indexC].originalWeight*vehicles[indexC].customizations.weightRedMultiplier);
		}
	}
					
	/// <summary>
	/// Factors of -1 leave that setting alone. 0.5 is the neutral point for steering and camber.
	/// </summary>
	public void ApplyWheelTuning(CarDynamics carDynamics, int indexC, float frontCamberFactor=-1, float rearCamberFactor=-1, float steeringAngleFactor=-1){
	
		// Both axles start from the reduced travel. Original 0.2 with a multiplier of 0.1 gives
		// 0.18 before any camber change.
		float rOriSuspTravel=vehicles[indexC].originalSuspHeight-(vehicles[indexC].originalSuspHeight*vehicles[indexC].customizations.suspHeightMultiplier);
		
		carDynamics.axles.frontAxle.suspensionTravel=rOriSuspTravel;
		carDynamics.axles.rearAxle.suspensionTravel=rOriSuspTravel;
		
		if(steeringAngleFactor!=-1){
			// Steering varies by up to ±25% around the original: 40 degrees becomes 50 at factor 1
			// and 30 at factor 0.
			carDynamics.axles.frontAxle.maxSteeringAngle=Mathf.Round(vehicles[indexC].originalSteeringAngle+(vehicles[indexC].originalSteeringAngle*(steeringAngleFactor-0.5f)*0.5f));
		}
		
		if(frontCamberFactor!=-1){
			// Camber becomes the original times 2 × factor, rounded to one decimal: 0 at factor 0,
			// the original at 0.5, double at 1. Travel shifts by up to ±2.5% in the opposite
			// direction.
			carDynamics.axles.frontAxle.camber=RoundTo(vehicles[indexC].originalFrontCamber-(vehicles[indexC].originalFrontCamber*(1-(frontCamberFactor*2))), 1);
			carDynamics.axles.frontAxle.suspensionTravel=rOriSuspTravel+(rOriSuspTravel*(1-(frontCamberFactor*2))*0.025f);
		}
		if(rearCamberFactor!=-1){
			carDynamics.axles.rearAxle.camber=RoundTo(vehicles[indexC].originalRearCamber-(vehicles[indexC].originalRearCamber*(1-(rearCamberFactor*2))), 1);
			carDynamics.axles.rearAxle.suspensionTravel=rOriSuspTravel+(rOriSuspTravel*(1-(rearCamberFactor*2))*0.025f);
		}
		
		// Pushes the axle changes into the wheel parameters, so it must run after all fields are
		// set.
		carDynamics.SetWheelsParams();
	}
	
	/// <summary>
	/// Grip is each original grip times the tire type's factor for that axle and direction. Only
	/// types 0 and 1 also change steering assistance and the skidmark texture.
	/// </summary>
	public void ApplyTireTuning(CarDynamics carDynamics, int indexC, bool updateTireCustomization=true){
		Debug.Log("selectedTireType: "+vehicles[indexC].customizations.selectedTireTypeIndex);
		
		carDynamics.axles.frontAxle.forwardGripFactor=vehicles[indexC].originalFrontForwardGrip*tireTypes[vehicles[indexC].customizations.selectedTireTypeIndex].frontForwardGrip;
		carDynamics.axles.frontAxle.sidewaysGripFactor=vehicles[indexC].originalFrontSidewaysGrip*tireTypes[vehicles[indexC].customizations.selectedTireTypeIndex].frontSidewaysGrip;
		carDynamics.axles.rearAxle.forwardGripFactor=vehicles[indexC].originalRearForwardGrip*tireTypes[vehicles[indexC].customizations.selectedTireTypeIndex].rearForwardGrip;
		carDynamics.axles.rearAxle.sidewaysGripFactor=vehicles[indexC].originalRearSidewaysGrip*tireTypes[vehicles[indexC].customizations.selectedTireTypeIndex].rearSidewaysGrip;
		
		if(vehicles[indexC].customizations.selectedTireTypeIndex==0){
			if(carDynamics.carController!=null){
				carDynamics.carController.steerAssistanceStrength=0.75f;
			}
			
			if(carDynamics.physicMaterials.Length!=0){
				// Replaces the texture on the shared skidmark material of the first physic
				// material only.
				carDynamics.physicMaterials[0].skidmarks.gameObject.GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", carDynamics.physicMaterials[0].skidmarks.normalTexture);
			}
		}else if(vehicles[indexC].customizations.selectedTireTypeIndex==1){
			if(carDynamics.carController!=null){
				carDynamics.carController.steerAssistanceStrength=1f;
			}
			
			if(carDynamics.physicMaterials.Length!=0){
				carDynamics.physicMaterials[0].skidmarks.gameObject.GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", carDynamics.physicMaterials[0].skidmarks.slickTexture);
			}
		}
	
		//UPDATE TIRES CUSTOMIZATION
		if(updateTireCustomization){
			int tireIndex=vehicles[indexC].customizations.ownedTires[vehicles[indexC].customizations.selectedTire].indexTire;
			ChangeTiresCustomization(tireIndex, indexC);
		}
		
		carDynamics.SetWheelsParams();
	}
	
	public void ApplyWeightDistrTuning(CarDynamics carDynamics, int indexC, float weightDistrFactor=-1){
		if(weightDistrFactor!=-1){
			// The factor shifts the centre of mass along z around the stored original. 0.5 keeps
			// it, and 0.7 moves it 0.2 lower on that axis.
			carDynamics.zlocalPosition=vehicles[indexC].originalWeightDistr-(weightDistrFactor-0.5f);
			Vector3 centerOfMass=new Vector3(carDynamics.xlocalPosition, carDynamics.ylocalPosition, carDynamics.zlocalPosition);
			carDynamics.SetCenterOfMass(centerOfMass);
		}
	}
	
	/// <summary>
	/// Ratios of -1 and 0 are ignored. gearNumber 0 sets the final drive, and gearNumber n writes
	/// gearRatios[n + 1], so gear 1 writes index 2.
	/// </summary>
	public void ApplyGearRatiosTuning(Drivetrain drivetrain, int indexC, int gearNumber, float gearRatio){
		if(gearRatio!=-1 && gearRatio!=0){
			if(gearNumber==0){
				drivetrain.finalDriveRatio=gearRatio;
			}else{
				drivetrain.gearRatios[gearNumber+1]=gearRatio;
			}
		}
	}		

	
	/// <summary>
	/// Multiplies by 10 to the power of precision, rounds, and divides back. Precision 1 turns 2.37
	/// into 2.4, and precision 0 or less rounds to a whole number.
	/// </summary>
	public float RoundTo(float value, int precision){
		int strenght=1;
		for(int i=1; i<=precision; i++){
			strenght*=10;
		}

		return Mathf.Round(value*strenght)/strenght;
	}
}
