/*
 * Runs the race scene's start-up and HUD. Start either plays the intro sequence or begins the
 * race, and Update restarts the intro when it ends or jumps to the race on a touch or left mouse
 * press. StartRace turns the race objects and main camera back on, hands the HUD labels, throttle
 * slider and dashboard widgets to the player car's components, and then applies stored options
 * from PersistentData. Escape enables pause mode only once the intro is over. FormatTime and
 * RoundTo are formatting helpers.
 */
using UnityEngine;


public class UIManager : MonoBehaviour {

	// Externals
	public RaceManager raceManager;
	public MiniMapManager miniMapManager;

	public GameObject raceUI;
	public GameObject pauseMenu;

	public GameObject shiftButtons;
	public GameObject leftRightButtons;
	
	public GameObject handbrakeButton;
	public GameObject handbrakeRightButton;

	public GameObject sliderControls;
	public GameObject buttonControls;

	public GameObject raceStatsPanel;

	public WellFired.USSequencer introSequence;


	// HUD variables
	public UILabel speedLabel;

    public Transform RPM_Needle;
    public UILabel RPM_Label;
    public UILabel gearLabel;

	public UILabel totalPointsLabel;
	public UILabel partialPointsLabel;

	public UILabel driftAngleLabel;

	public UISlider throttleSlider;
	
	private NGUIDashBoard nguiDashBoard;
	private Arcader arcader;
	private Drivetrain drivetrain;
	private CarDynamics cardynamics;
	private PointsManager pointsManager;

	public PersistentData persistentData;

	private Camera mainCamera;

	public bool introSequenceStopped;

	private MobileCarController mobileCarController;

	// Use this for initialization
	void Start () {
	
		raceManager.DisablePauseMode();
		mainCamera = Camera.main;

		if (introSequence != null) {
			StartSequence();
		} else {
			StartRace();
		}
	}

	void StartSequence(){
	
		// Hides the main camera, player car, race manager, minimap and race UI so only the intro's
		// child camera renders; StartRace turns each of these back on.
		mainCamera.gameObject.SetActive(false);
		raceManager.playerCar.gameObject.SetActive(false);
		raceManager.gameObject.SetActive(false);
		miniMapManager.gameObject.SetActive(false);
		if(raceUI != null) raceUI.SetActive(false);
		
		introSequence.gameObject.GetComponentInChildren<Camera>().gameObject.SetActive(true);
		introSequence.RunningTime = 0.0f;
		introSequence.Play();
		introSequenceStopped = false;
	}

	void StartRace(){

		
		if (introSequence != null){
			if(introSequence.IsPlaying) introSequence.Stop();
			introSequence.gameObject.GetComponentInChildren<Camera>().gameObject.SetActive(false);
		}
		// Marks the intro as finished even when there is none, which stops Update from replaying
		// it and allows the Escape pause.
		introSequenceStopped = true;
		
		raceManager.gameObject.SetActive(true);
		// ApplyOptions uses mobileCarController without a check, so when PersistentData exists a
		// player car with CarDynamics must be present.
		if (raceManager.playerCar) {
			
			drivetrain = (Drivetrain)raceManager.playerCar.GetComponent(typeof(Drivetrain));
			cardynamics = (CarDynamics)raceManager.playerCar.GetComponent(typeof(CarDynamics));
			arcader = (Arcader)raceManager.playerCar.GetComponent(typeof(Arcader));

			// The car is switched back on here because StartSequence switched it off.
			raceManager.playerCar.gameObject.SetActive(true);

			pointsManager = (PointsManager)raceManager.playerCar.GetComponent(typeof(PointsManager));
			pointsManager.totalPointsLabel = totalPointsLabel;
			pointsManager.totalPointsLabel.text = string.Empty;
			pointsManager.partialPointsLabel = partialPointsLabel;
			pointsManager.partialPointsLabel.text = string.Empty;
			pointsManager.driftAngleLabel = driftAngleLabel;

            // The car's controller must be a MobileCarController, or this cast throws
            // InvalidCastException.
            mobileCarController = (MobileCarController)cardynamics.carController;
            // From here on, slider changes call the controller's NGUIThrottleSlider through NGUI's
            // onChange list.
            EventDelegate.Add(throttleSlider.onChange, mobileCarController.NGUIThrottleSlider);

			nguiDashBoard = (NGUIDashBoard)raceManager.playerCar.GetComponent(typeof(NGUIDashBoard));
			nguiDashBoard.speedLabel = speedLabel;
            nguiDashBoard.RPM_Needle = RPM_Needle;
            nguiDashBoard.RPM_Label = RPM_Label;
            nguiDashBoard.gearLabel = gearLabel;
		}

		mainCamera.gameObject.SetActive(true);
		
		miniMapManager.gameObject.SetActive(true);
		if(raceUI != null) raceUI.SetActive(true);
		
		// Options are applied only when a PersistentData object exists in the scene; otherwise the
		// car keeps its component values.
		persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;
		if(persistentData != null){
			ApplyOptions();
		}


	}

	void ApplyOptions(){

		// Difficulty
		if(arcader != null){
			// Difficulty maps linearly to strength: 0 gives 2, 0.5 gives 1 and 1 gives 0; steer
			// sensitivity likewise maps 0, 0.5 and 1 to multipliers 2, 4 and 6.
			arcader.overallStrength = (1 - persistentData.difficulty) * 2f;
		}
        
		// Sensitivity / Drag
		mobileCarController.steerInputMultiplier = (persistentData.steerSensivity + 0.5f) * 4f;

		// Steering assist
		mobileCarController.steerAssistance = persistentData.steerAssist;
		
		// Auto Accelerate
		mobileCarController.autoThrottle = persistentData.autoThrottle;
        // With auto throttle on, full throttle is forced only when the slider is off, since the
        // slider then sets the throttle itself; turning auto throttle off zeroes it.
        if (mobileCarController.autoThrottle)
        {
            if (!persistentData.throttleSlider)
            {
                mobileCarController.NGUIThrottleInput = 1;
            }
        }
        else
        {
            mobileCarController.NGUIThrottleInput = 0;
        }

	
		// Units
		if(nguiDashBoard != null){
			if(persistentData.UnitKmh){
				nguiDashBoard.speedUnit = NGUIDashBoard.Unit.kmh;
			}else{
				nguiDashBoard.speedUnit = NGUIDashBoard.Unit.mph;
			}

			// SetUnit runs after speedUnit is set, so it sees the new choice.
			nguiDashBoard.SetUnit();
			
		}

		// Shifting mode
        if (shiftButtons != null)
        {
            // Manual shifting shows the shift buttons and turns off automatic gears and auto
            // reverse; the automatic setting does the opposite.
            if (persistentData.transmissionManual)
            {
                shiftButtons.SetActive(true);
                drivetrain.automatic = false;
                mobileCarController.autoReverse = false;
            }
            else
            {
                shiftButtons.SetActive(false);
                drivetrain.automatic = true;
                mobileCarController.autoReverse = true;
            }
        }
		
		// Steering type
        if (leftRightButtons != null)
        {
            // Button steering shows the left/right buttons and the right-side handbrake button;
            // tilt steering hides both, shows the other handbrake button and steers by
            // accelerometer.
            if (!persistentData.steerTilt)
            {
                leftRightButtons.SetActive(true);
                handbrakeButton.SetActive(false);
                handbrakeRightButton.SetActive(true);
                mobileCarController.useAccelerometerForSteering = false;
            }
            else
            {
                leftRightButtons.SetActive(false);
                handbrakeButton.SetActive(true);
                handbrakeRightButton.SetActive(false);
                mobileCarController.useAccelerometerForSteering = true;
            }
        }
		// Throttle Slider
        if (sliderControls != null)
        {
            if (persistentData.throttleSlider)
            {
                // With the slider, the right handbrake button moves to local y 60, and otherwise
                // to 228; x and z are kept.
                handbrakeRightButton.transform.localPosition = new Vector3(handbrakeRightButton.transform.localPosition.x, 60, handbrakeRightButton.transform.localPosition.z);
                sliderControls.SetActive(true);
                buttonControls.SetActive(false);
            }
            else
            {
                handbrakeRightButton.transform.localPosition = new Vector3(handbrakeRightButton.transform.localPosition.x, 228, handbrakeRightButton.transform.localPosition.z);
                sliderControls.SetActive(false);
                buttonControls.SetActive(true);
            }
        }

        // Shadows
        if (persistentData.shadows)
        {
            // Only the first Light found gets soft shadows, and nothing here turns shadows off
            // when the option is false.
            Light light = FindObjectOfType(typeof(Light)) as Light;
            light.shadows = LightShadows.Soft;           
        }


	}

	// Update is called once per frame
	void Update () {
		// While the intro is unfinished, a touch or a held left mouse button skips to the race,
		// and once the sequence stops playing it starts again from time 0.
		if(introSequence != null && !introSequenceStopped){
			if(introSequence.IsPlaying){
				if(Input.touchCount > 0 || Input.GetMouseButton(0)){
					StartRace();
				}
			}else{
				StartSequence();
			}
		}


        if (Input.GetKeyDown(KeyCode.Escape))
        {
			// Escape does nothing while the intro is still running.
			if(introSequenceStopped) raceManager.EnablePauseMode();
		}
	}

	public string FormatTime(float time){
		// Works in whole hundredths, truncating: 75.5 s gives centi 7550, minutes 1, seconds
		// 1550/100 = 15 and hundreds 50, so the result is "01:15:50".
		int centi = (int)(time * 100.0f);
		int minutes = centi / (60 * 100);
		int seconds = (centi % (60 * 100)) / 100;
		int hundreds = centi % 100;
		
		string s = (minutes < 10 ? "0" + minutes : "" + minutes) + ":"
			+ (seconds < 10 ? "0" + seconds : "" + seconds) + ":"
			+ (hundreds < 10 ? "0" + hundreds : "" + hundreds);

		return s;
	}


	float RoundTo(float value, int precision){
		int multiplier = 1;
		// The multiplier becomes 10^precision, so precision 2 turns 3.14159 into 314/100 = 3.14;
		// precision 0 or less leaves the multiplier at 1, and Mathf.Round sends exact halves to
		// the even number.
		for(int i = 1; i <= precision; i++) multiplier *= 10;
		
		return Mathf.Round(value * multiplier) / multiplier;
	}
	
}
