// Stand-in for UnityCar's MobileCarController: the touch controls' settings and the throttle slider's input.
using UnityEngine;

public class MobileCarController : CarController {
	public float NGUIThrottleInput;
	public bool autoThrottle;
	public bool autoReverse = true;
	public bool steerAssistance = true;
	public float steerInputMultiplier = 1f;
	public bool useAccelerometerForSteering;

	// onChange callback of the race HUD's throttle slider
	public void NGUIThrottleSlider() {
		NGUIThrottleInput = UISlider.current.value;
	}

	protected override void FixedUpdate() {
		throttleInput = NGUIThrottleInput;
		base.FixedUpdate();
	}
}
