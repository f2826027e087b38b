/*
 * Keeps the options screen, the shared PersistentData object and obscured player prefs in step.
 * Loading pulls stored values into PersistentData, mirrors them onto sliders and paired toggles,
 * then applies texture and shadow settings. Saving runs the same path backwards: it reads the
 * widgets into PersistentData, applies the settings, then writes and flushes the prefs. Each
 * on/off choice is a pair of toggles; loading checks one side of each pair, and saving reads only
 * one side.
 */
using UnityEngine;
using CodeStage.AntiCheat;

public class OptionsManager : MonoBehaviour
{
	public UISlider steerSensivitySld;
	public UISlider difficultySld;
	public UISlider musicVolumeSld;
	public UISlider soundsVolumeSld;
	
	public UIToggle UnitKmhChk;
	public UIToggle UnitMphChk;

	public UIToggle leaderboardLocalChk;
	public UIToggle leaderboardOnlineChk;

	public UIToggle autoSubmitScoreOnChk;
	public UIToggle autoSubmitScoreOffChk;

	public UIToggle transmissionAutomaticChk;
	public UIToggle transmissionManualChk;

	public UIToggle throttleButtonChk;
	public UIToggle throttleSliderChk;

	public UIToggle autoThrottleOnChk;
	public UIToggle autoThrottleOffChk;

	public UIToggle steerButtonsChk;
	public UIToggle steerTiltChk;

	public UIToggle steerAssistOnChk;
	public UIToggle steerAssistOffChk;
	
	public UIToggle musicOnChk;
	public UIToggle musicOffChk;
	
	public UIToggle textureHighQualityChk;
	public UIToggle textureLowQualityChk;
	
	public UIToggle antiAliasOnChk;
	public UIToggle antiAliasOffChk;
	
	public UIToggle slowMotionOnChk;
	public UIToggle slowMotionOffChk;

	public UIToggle shadowsOnChk;
	public UIToggle shadowsOffChk;

	public UIToggle showGhostOnChk;
	public UIToggle showGhostOffChk;

	public UIToggle transparentGhostOnChk;
	public UIToggle transparentGhostOffChk;

	/// <summary>
	/// The camera choice is held here and copied into PersistentData on save; LoadOptions refreshes
	/// it from the prefs.
	/// </summary>
	public int activeCameraIndex = 0;
	
	public PersistentData persistentData;
	/// <summary>
	/// This is the sum of system and graphics memory as SystemInfo reports them, in megabytes, and
	/// it picks the default texture quality when none is stored.
	/// </summary>
	int totalMemory;
	
	private FS_ShadowManager fs_shadowManager;
	
	void Awake(){
		totalMemory = SystemInfo.systemMemorySize + SystemInfo.graphicsMemorySize;
		
		persistentData = FindObjectOfType( typeof( PersistentData ) ) as PersistentData;
		
		// FS_ShadowManager.Manager() runs before the scene search. LoadOptions is skipped when no
		// PersistentData exists, because every later step reads or writes it.
		FS_ShadowManager.Manager();
		fs_shadowManager = FindObjectOfType( typeof( FS_ShadowManager ) ) as FS_ShadowManager;
		
		if( persistentData != null ){
			LoadOptions( );
		}
	}

	/// <summary>
	/// Requires persistentData to be set. Stored values overwrite PersistentData first, so the
	/// widgets below show what is in the prefs rather than any unsaved in-memory change.
	/// </summary>
	public void LoadOptions() {
		LoadOptionsFromPlayerPrefsObscured();
		
		steerSensivitySld.sliderValue	= persistentData.steerSensivity;
		difficultySld.sliderValue		= persistentData.difficulty;

		// Only the matching toggle is set to checked; its partner is not touched here.
		if (persistentData.UnitKmh) {
			UnitKmhChk.isChecked = true;
		} else {
			UnitMphChk.isChecked = true;
		}

		if(persistentData.leaderboardOnlineWorld){
			leaderboardOnlineChk.isChecked = true;
		}else{
			leaderboardLocalChk.isChecked = true;
		}

		if(persistentData.autoSubmitScore){
			autoSubmitScoreOnChk.isChecked = true;
		}else{
			autoSubmitScoreOffChk.isChecked = true;
		}

		if( persistentData.transmissionManual ){
			transmissionManualChk.isChecked = true;
		}else{
			transmissionAutomaticChk.isChecked = true;
		}

		if( persistentData.throttleSlider ){
			throttleSliderChk.isChecked = true;
		}else{
			throttleButtonChk.isChecked = true;
		}

		if( persistentData.steerTilt ){
			steerTiltChk.isChecked = true;
		}else{
			steerButtonsChk.isChecked = true;
		}

		if( persistentData.steerAssist ){
			steerAssistOnChk.isChecked = true;
		}else{
			steerAssistOffChk.isChecked = true;
		}

		if( persistentData.autoThrottle ){
			autoThrottleOnChk.isChecked = true;
		}else{
			autoThrottleOffChk.isChecked = true;
		}
		
		if( persistentData.shadows ) {
			shadowsOnChk.isChecked = true;
		}else{
			shadowsOffChk.isChecked = true;
		}

		if( persistentData.showGhost ){
			showGhostOnChk.isChecked = true;
		}else{
			showGhostOffChk.isChecked = true;
		}

		if( persistentData.transparentGhost ){
			transparentGhostOnChk.isChecked = true;
		}else{
			transparentGhostOffChk.isChecked = true;
		}

		musicVolumeSld.sliderValue		= persistentData.musicVolume;
		soundsVolumeSld.sliderValue		= persistentData.soundsVolume;
		
		if( persistentData.inGameMusic ){
			musicOnChk.isChecked = true;
		}else{
			musicOffChk.isChecked = true;
		}

		if( persistentData.textureLowQuality ) {
			textureLowQualityChk.isChecked = true;			
		}
		else {
			textureHighQualityChk.isChecked = true;
		}

		if( persistentData.antiAlias ) {
			antiAliasOnChk.isChecked = true;
		}
		else {
			antiAliasOffChk.isChecked = true;
		}

		if( persistentData.slowMotionEffect ) {
			slowMotionOnChk.isChecked = true;
		}
		else {
			slowMotionOffChk.isChecked = true;
		}

		// Settings are applied once the widgets are filled, and activeCameraIndex is then read
		// from the prefs again for this component's own copy.
		UpdateOptions();
		activeCameraIndex = PlayerPrefsObscured.GetInt( "activeCameraIndex", 0);
	}

	/// <summary>
	/// Which toggle of each pair is read decides the stored value: km/h is true only when
	/// UnitKmhChk is checked, whatever UnitMphChk shows.
	/// </summary>
	public void SaveOptions() {
		persistentData.steerSensivity 		= steerSensivitySld.sliderValue;
		persistentData.difficulty			= difficultySld.sliderValue;
		persistentData.musicVolume			= musicVolumeSld.sliderValue;
		persistentData.soundsVolume			= soundsVolumeSld.sliderValue;

		persistentData.inGameMusic			= musicOnChk.isChecked;
		persistentData.UnitKmh				= UnitKmhChk.isChecked;
		persistentData.leaderboardOnlineWorld = leaderboardOnlineChk.isChecked;
		persistentData.autoSubmitScore		= autoSubmitScoreOnChk.isChecked;
		persistentData.transmissionManual	= transmissionManualChk.isChecked;
		persistentData.throttleSlider 		= throttleSliderChk.isChecked;
		persistentData.steerTilt			= steerTiltChk.isChecked;
		persistentData.steerAssist			= steerAssistOnChk.isChecked;
		persistentData.autoThrottle			= autoThrottleOnChk.isChecked;
		persistentData.textureLowQuality	= textureLowQualityChk.isChecked;
		persistentData.antiAlias			= antiAliasOnChk.isChecked;
		persistentData.slowMotionEffect		= slowMotionOnChk.isChecked;
		persistentData.shadows				= shadowsOnChk.isChecked;
		persistentData.showGhost			= showGhostOnChk.isChecked;
		persistentData.transparentGhost		= transparentGhostOnChk.isChecked;
		// The camera index comes from this component's field, so whatever value was set on
		// activeCameraIndex here before saving is what gets stored.
		persistentData.activeCameraIndex	= activeCameraIndex;

		UpdateOptions();

		SaveOptionsToPlayerPrefsObscured( );
	}

	/// <summary>
	/// Applies the texture and shadow options held in PersistentData to the running scene.
	/// </summary>
	void UpdateOptions() {
		// A masterTextureLimit of 1 drops the top mipmap level, which halves texture resolution on
		// each side; 0 uses full resolution.
		if( persistentData.textureLowQuality )
			QualitySettings.masterTextureLimit = 1;
		else
			QualitySettings.masterTextureLimit = 0;
		
		// Real-time soft shadows and FS_ShadowManager are swapped. With shadows on, every Light
		// found now casts soft shadows and the manager's object is deactivated; with shadows off,
		// the lights cast none and the manager's object is activated. Lights created after this
		// call are not changed.
		if( persistentData.shadows ) {
			Light[] lights	= FindObjectsOfType( typeof( Light ) ) as Light[];
			foreach( Light li in lights )
				li.shadows = LightShadows.Soft;
			
			if( fs_shadowManager != null )
				fs_shadowManager.gameObject.SetActive( false );
		}else{
			Light[] lights	= FindObjectsOfType( typeof( Light ) ) as Light[];
			foreach( Light li in lights )
				li.shadows = LightShadows.None;
			
			if( fs_shadowManager != null )
				fs_shadowManager.gameObject.SetActive( true );
		}
	}
	
	/// <summary>
	/// Booleans are stored as text and parsed with Boolean.Parse, which accepts "True" and "true"
	/// alike but throws FormatException on any other text. The second argument of each call is the
	/// default used when the key is missing.
	/// </summary>
	void LoadOptionsFromPlayerPrefsObscured() {
		persistentData.steerSensivity	= PlayerPrefsObscured.GetFloat( "steerSensivity", 0.5f );
		persistentData.difficulty		= PlayerPrefsObscured.GetFloat( "difficulty", 0.5f );
		persistentData.musicVolume		= PlayerPrefsObscured.GetFloat( "musicVolume", 1f );
		persistentData.soundsVolume		= PlayerPrefsObscured.GetFloat( "soundsVolume", 1f );
		
		persistentData.inGameMusic		= System.Boolean.Parse( PlayerPrefsObscured.GetString( "inGame_Music", "true" ) );
		
		persistentData.UnitKmh			= System.Boolean.Parse( PlayerPrefsObscured.GetString( "UnitKmh", "true" ) );

		persistentData.leaderboardOnlineWorld	= System.Boolean.Parse( PlayerPrefsObscured.GetString( "leaderboardOnline", "true" ) );

		persistentData.autoSubmitScore	= System.Boolean.Parse( PlayerPrefsObscured.GetString( "autoSubmitScore", "true" ) );

		persistentData.transmissionManual		= System.Boolean.Parse( PlayerPrefsObscured.GetString( "transmissionManual", "false" ) );

		persistentData.throttleSlider		= System.Boolean.Parse( PlayerPrefsObscured.GetString( "throttleSlider", "false" ) );

		persistentData.autoThrottle			= System.Boolean.Parse( PlayerPrefsObscured.GetString( "autoThrottle", "false" ) );

		persistentData.steerTilt			= System.Boolean.Parse( PlayerPrefsObscured.GetString( "steerTilt", "true" ) );
		persistentData.steerAssist			= System.Boolean.Parse( PlayerPrefsObscured.GetString( "steerAssist", "true" ) );

		// Low texture quality is the default unless total memory exceeds twice memoryThreshold:
		// with a threshold of 1024 and 3000 in total, the default becomes high quality.
		string useQuality = "true";
		if(totalMemory > persistentData.memoryThreshold * 2 ){
			useQuality = "false";
		}
		persistentData.textureLowQuality	= System.Boolean.Parse( PlayerPrefsObscured.GetString( "textureLowQuality", useQuality ) );
		persistentData.antiAlias			= System.Boolean.Parse( PlayerPrefsObscured.GetString( "antiAlias", "false" ) );
		persistentData.slowMotionEffect		= System.Boolean.Parse( PlayerPrefsObscured.GetString( "slowMotionEffect", "true" ) );

		// Shadows default to off when nothing is stored.
		string useShadows = "false";
		persistentData.shadows				= System.Boolean.Parse( PlayerPrefsObscured.GetString( "shadows", useShadows ) );

		persistentData.showGhost			= System.Boolean.Parse( PlayerPrefsObscured.GetString( "showGhost", "true" ) );

		persistentData.transparentGhost			= System.Boolean.Parse( PlayerPrefsObscured.GetString( "transparentGhost", "true" ) );

		persistentData.activeCameraIndex	= PlayerPrefsObscured.GetInt(  "activeCameraIndex", 0 );
	}
	
	/// <summary>
	/// Keys must match those read in LoadOptionsFromPlayerPrefsObscured, including names that
	/// differ from the fields, such as inGame_Music and leaderboardOnline. Concatenating a bool
	/// with string.Empty yields "True" or "False", which Boolean.Parse reads back.
	/// </summary>
	void SaveOptionsToPlayerPrefsObscured() {
		PlayerPrefsObscured.SetFloat( "steerSensivity", persistentData.steerSensivity );
		PlayerPrefsObscured.SetFloat( "difficulty", persistentData.difficulty );
		PlayerPrefsObscured.SetFloat( "musicVolume", persistentData.musicVolume );
		PlayerPrefsObscured.SetFloat( "soundsVolume", persistentData.soundsVolume );
		PlayerPrefsObscured.SetString( "inGame_Music", persistentData.inGameMusic + string.Empty );
		PlayerPrefsObscured.SetString( "UnitKmh", persistentData.UnitKmh + string.Empty );
		PlayerPrefsObscured.SetString( "leaderboardOnline", persistentData.leaderboardOnlineWorld + string.Empty );
		
		PlayerPrefsObscured.SetString( "autoSubmitScore", persistentData.autoSubmitScore + string.Empty );
		PlayerPrefsObscured.SetString( "transmissionManual", persistentData.transmissionManual + string.Empty );
		PlayerPrefsObscured.SetString( "throttleSlider", persistentData.throttleSlider + string.Empty );
		PlayerPrefsObscured.SetString( "autoThrottle", persistentData.autoThrottle + string.Empty );
		PlayerPrefsObscured.SetString( "steerTilt", persistentData.steerTilt + string.Empty );
		PlayerPrefsObscured.SetString( "steerAssist", persistentData.steerAssist + string.Empty );

		PlayerPrefsObscured.SetString( "textureLowQuality", persistentData.textureLowQuality + string.Empty );
		PlayerPrefsObscured.SetString( "antiAlias", persistentData.antiAlias + string.Empty );
		PlayerPrefsObscured.SetString( "slowMotionEffect", persistentData.slowMotionEffect + string.Empty );

		PlayerPrefsObscured.SetString( "shadows", persistentData.shadows + string.Empty );
		PlayerPrefsObscured.SetString( "showGhost", persistentData.showGhost + string.Empty );
		PlayerPrefsObscured.SetString( "transparentGhost", persistentData.transparentGhost + string.Empty );

		PlayerPrefsObscured.SetInt( "activeCameraIndex", persistentData.activeCameraIndex );

		// Save flushes all the values written above to storage.
		PlayerPrefsObscured.Save();
	}
}
