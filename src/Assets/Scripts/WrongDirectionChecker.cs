using UnityEngine;

public class WrongDirectionChecker : MonoBehaviour {
	public bool freerideMode;
	public GameObject waypointContainer;
	public bool wrongDirection;

	private const float minSpeed = 1f;	// m/s; slower than this the last judgement stands
	private Rigidbody body;

	void Start() {
		body = GetComponent<Rigidbody>();
	}

	void FixedUpdate() {
		WaypointEditor waypointEditor = waypointContainer != null ? waypointContainer.GetComponent<WaypointEditor>() : null;
		if (freerideMode || waypointEditor == null || waypointEditor.points.Length < 2) {
			wrongDirection = false;
			return;
		}

		Vector3 velocity = body.velocity;
		if (velocity.magnitude < minSpeed) {
			return;
		}

		// direction of the path segment nearest to the car
		Vector3 position = transform.position;
		Vector3[] points = waypointEditor.points;
		Vector3 direction = Vector3.zero;
		float nearest = float.MaxValue;
		for (int i = 0; i < points.Length - 1; i++) {
			Vector3 segment = points[i + 1] - points[i];
			if (segment.sqrMagnitude == 0) {
				continue;
			}
			float t = Mathf.Clamp01(Vector3.Dot(position - points[i], segment) / segment.sqrMagnitude);
			float distance = (points[i] + segment * t - position).sqrMagnitude;
			if (distance < nearest) {
				nearest = distance;
				direction = segment;
			}
		}

		// clearly against the path (more than about 95 degrees off it); across it, at a corner, is not the wrong way
		wrongDirection = Vector3.Dot(velocity.normalized, direction.normalized) < -0.1f;
	}
}
