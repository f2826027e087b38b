// Stand-in for UnityCar's CarController: turns the player's inputs, or the external ones before the start and after the finish, into throttle and brake.
using UnityEngine;

public class CarController : MonoBehaviour {
	public bool started;
	public float externalThrottleInput = -1f;
	public float externalBrakeInput;
	public float externalClutchInput;
	public float steerAssistanceStrength = 1f;
	public bool changeCameraInput;

	public float throttleInput;
	public float brakeInput;

	public float throttle;
	public float brake;
	public float sign;

	protected virtual void FixedUpdate() {
		// the camera key (C), as UnityCar's controllers read it
		if (Input.GetKeyDown(KeyCode.C)) changeCameraInput = true;
		if (started) {
			throttle = throttleInput;
			brake = brakeInput;
		} else {
			throttle = externalThrottleInput >= 0f ? externalThrottleInput : throttleInput;
			brake = externalBrakeInput;
		}

		// side of the slide: 1 when the car moves sideways to its left, -1 to its right
		Rigidbody body = GetComponent<Rigidbody>();
		float lateral = body != null ? Vector3.Dot(body.velocity, transform.right) : 0f;
		sign = Mathf.Abs(lateral) < 0.01f ? 0f : -Mathf.Sign(lateral);
	}

	// a camera change lasts one frame
	void LateUpdate() {
		changeCameraInput = false;
	}
}
