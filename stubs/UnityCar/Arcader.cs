// Stand-in for UnityCar's Arcader (arcade handling helper): the difficulty strength the game sets and the drift angle it reads.
using UnityEngine;

public class Arcader : MonoBehaviour {
	public float overallStrength = 1f;
	public float angleY;

	// angle in degrees between the car's heading and its motion, on the ground plane
	void FixedUpdate() {
		Rigidbody body = GetComponent<Rigidbody>();
		Vector3 velocity = body != null ? body.velocity : Vector3.zero;
		velocity.y = 0f;
		Vector3 forward = transform.forward;
		forward.y = 0f;
		angleY = velocity.magnitude < 0.01f ? 0f : Vector3.Angle(velocity, forward);
	}
}
