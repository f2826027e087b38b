using UnityEngine;

// The player's car on the track, for the actions of the start. There is no car simulation here: the host sets the car's
// velocity and raises the triggers and collisions that Unity's physics would raise, on both objects as Unity does.
// The car is the RaceManager's playerCar (the vehicle's prefab that RaceManager loaded).
public static class RaceActions {
	/// <summary>
	/// Kept between actions so a later one can send the matching exit messages; Leave clears both.
	/// </summary>
	static GameObject inside;	// the trigger the car is in
	static GameObject touching;	// what the car is scraping along

	// The car moves at that speed with its velocity at that angle (degrees, to the right) to its heading, for that long;
	// then it rolls on, slowing down, until the next drive.
	public static string Drive(float kmh, float angleDeg, float seconds) {
		GameObject car = PlayerCar();
		if (car == null) return "no car on the track";
		// Exits go out before the car moves, so a drive always leaves any trigger or contact.
		Leave(car);
		CarMotion motion = car.GetComponent<CarMotion>() ?? car.AddComponent<CarMotion>();
		// km/h over 3.6 gives m/s (72 km/h is 20 m/s), turned about the up axis by the angle,
		// positive to the right.
		motion.localVelocity = Quaternion.Euler(0f, angleDeg, 0f) * Vector3.forward * (kmh / 3.6f);
		motion.driving = true;
		// Set now as well, so the first frame moves the car before CarMotion's first step.
		car.GetComponent<Rigidbody>().velocity = car.transform.rotation * motion.localVelocity;
		// Seconds to 30 Hz frames, rounded; a negative duration runs none.
		Host.Run(Mathf.Max(Mathf.RoundToInt(seconds / Host.FrameTime), 0));
		motion.driving = false;
		Vector3 p = car.transform.position;
		return "drove " + kmh + " km/h at " + angleDeg + "° for " + seconds + " s: car at (" + Mathf.Round(p.x) + ", " + Mathf.Round(p.z) + "), heading " + Mathf.Round(car.transform.eulerAngles.y) + "°";
	}

	// The car drives into that trigger: it is there, moving along the track's way round (its waypoints), or against it if it
	// was going the wrong way, at the same speed and angle to its heading; after a step there, the trigger and the car get
	// OnTriggerEnter (then OnTriggerStay), and the trigger it was in gets OnTriggerExit. An inactive trigger is no trigger.
	public static string Enter(string objectName) {
		GameObject car = PlayerCar();
		if (car == null) return "no car on the track";
		GameObject trigger = Host.Find(objectName);
		Collider zone = trigger != null ? trigger.GetComponent<Collider>() : null;
		if (zone == null || !zone.isTrigger) return "no trigger " + objectName;
		if (inside != trigger) Leave(car);
		WrongDirectionChecker checker = car.GetComponent<WrongDirectionChecker>();
		Vector3 way = Along(checker.waypointContainer.GetComponent<WaypointEditor>().points, trigger.transform.position) * (checker.wrongDirection ? -1f : 1f);
		Rigidbody body = car.GetComponent<Rigidbody>();
		// Velocity in the car's frame, flattened; under 0.1 m/s it counts as none and the car is
		// simply turned to face the way.
		Vector3 local = Quaternion.Inverse(car.transform.rotation) * body.velocity;
		local.y = 0f;
		Quaternion motion = local.sqrMagnitude > 0.01f ? Quaternion.LookRotation(local) : Quaternion.identity;
		// Heading chosen so the velocity points along the way and keeps its angle to the nose: a
		// car sliding 10° right of its nose ends with its nose 10° left of the way.
		Quaternion turn = Quaternion.LookRotation(way) * Quaternion.Inverse(motion);
		body.velocity = turn * local;
		car.transform.rotation = turn;
		// Only x and z come from the trigger; the car keeps its height.
		car.transform.position = new Vector3(trigger.transform.position.x, car.transform.position.y, trigger.transform.position.z);
		Host.Run(1);
		// An inactive trigger gets no messages and is not remembered as the one the car is in.
		if (!trigger.activeInHierarchy) return "car at " + objectName + " (not active: nothing there)";
		Collider carCollider = car.GetComponent<Collider>();
		foreach (string message in new[] { "OnTriggerEnter", "OnTriggerStay" }) {
			trigger.SendMessage(message, carCollider, SendMessageOptions.DontRequireReceiver);
			car.SendMessage(message, zone, SendMessageOptions.DontRequireReceiver);
		}
		inside = trigger;
		return "car entered " + objectName;
	}

	// The direction of the path's segment nearest to that point.
	static Vector3 Along(Vector3[] path, Vector3 point) {
		Vector3 way = Vector3.zero;
		float nearest = float.MaxValue;
		for (int i = 0; i + 1 < path.Length; i++) {
			Vector3 segment = path[i + 1] - path[i];
			// t is where the point projects onto the segment, clamped to its ends, so the distance
			// is to the segment, not to its line.
			float t = Mathf.Clamp01(Vector3.Dot(point - path[i], segment) / segment.sqrMagnitude);
			float distance = (path[i] + segment * t - point).sqrMagnitude;
			if (distance < nearest) { nearest = distance; way = segment; }
		}
		return way;
	}

	// The car hits that object: it is against the object's face nearest to it, and both get OnCollisionEnter (then
	// OnCollisionStay, until the car drives off) with that contact and the car's velocity relative to the object;
	// the car keeps only its motion along that face.
	public static string Collide(string objectName) {
		GameObject car = PlayerCar();
		if (car == null) return "no car on the track";
		GameObject obj = Host.Find(objectName);
		Collider other = obj != null ? obj.GetComponent<Collider>() : null;
		if (other == null || other.isTrigger || !obj.activeInHierarchy) return "nothing solid called " + objectName;
		if (touching != obj) Leave(car);
		Rigidbody body = car.GetComponent<Rigidbody>();
		Rigidbody otherBody = obj.GetComponent<Rigidbody>();
		Vector3 relative = body.velocity - (otherBody != null ? otherBody.velocity : Vector3.zero);
		Bounds box = other.bounds;
		Vector3 c = car.transform.position, from = c - box.center;
		Vector3 point = new Vector3(Mathf.Clamp(c.x, box.min.x, box.max.x), c.y, Mathf.Clamp(c.z, box.min.z, box.max.z));
		Vector3 normal = new Vector3(c.x - point.x, 0f, c.z - point.z);
		if (normal.sqrMagnitude < 0.0001f) {
			// inside the object's footprint: out through the nearest side
			bool alongX = box.extents.x - Mathf.Abs(from.x) < box.extents.z - Mathf.Abs(from.z);
			normal = alongX ? new Vector3(Mathf.Sign(from.x), 0f, 0f) : new Vector3(0f, 0f, Mathf.Sign(from.z));
			point = alongX ? new Vector3(box.center.x + normal.x * box.extents.x, c.y, c.z) : new Vector3(c.x, c.y, box.center.z + normal.z * box.extents.z);
		}
		normal = normal.normalized;
		Collider carCollider = car.GetComponent<Collider>();
		Vector3 half = carCollider.bounds.extents;
		// Pushed out by the car's half-size along the normal so its bounds rest on the face; on an
		// x face with half.x 1 that is 1 m.
		car.transform.position = point + normal * (Mathf.Abs(normal.x) * half.x + Mathf.Abs(normal.z) * half.z);
		float into = Vector3.Dot(relative, normal);
		foreach (string message in new[] { "OnCollisionEnter", "OnCollisionStay" }) {
			// Messages go out before the velocity changes, and each side gets its own Collision
			// with the contact seen from that side.
			car.SendMessage(message, Hit(other, relative, point, normal), SendMessageOptions.DontRequireReceiver);
			obj.SendMessage(message, Hit(carCollider, -relative, point, -normal), SendMessageOptions.DontRequireReceiver);
		}
		// into is negative when closing: relative (0, 0, -10) against normal (0, 0, 1) gives -10,
		// and subtracting normal × -10 cancels the part going in, leaving motion along the face.
		if (into < 0f) body.velocity -= normal * into;
		touching = obj;
		SparkManager sparks = car.GetComponent<SparkManager>();
		// Read after the messages, so it reports the sparks the handlers started.
		string seen = sparks == null ? string.Empty : (sparks.leftSparkles.isPlaying ? ", sparks on the left" : string.Empty) + (sparks.rightSparkles.isPlaying ? ", sparks on the right" : string.Empty);
		return "hit " + objectName + " at " + Mathf.Round(relative.magnitude * 3.6f) + " km/h (" + (into < 0f ? Mathf.Round(-into * 3.6f) + " km/h into it" : "moving off it") + ")" + seen;
	}

	// A touch (mouse button 0) at that screen position, for one frame.
	public static string Tap(float x, float y) {
		Input.mousePosition = new Vector3(x, y, 0f);
		Input.SetMouseButton(0);
		return "tap at " + x + ", " + y;
	}

	// A drag on that object by (dx, dy) with that mouse button: held for two frames, moving between them, with NGUI's OnDrag in the second.
	public static string Drag(string objectName, float dx, float dy, int button) {
		GameObject g = Host.Find(objectName);
		if (g == null) return "no such object: " + objectName;
		Input.SetMouseButton(button);
		Host.Run(1);
		// Set again before the second frame; one set holds the button for only one frame.
		Input.SetMouseButton(button);
		Input.mousePosition += new Vector3(dx, dy, 0f);
		Input.SetAxis("Mouse X", dx);
		Input.SetAxis("Mouse Y", dy);
		// OnDrag goes out between the frames, with the same delta the mouse axes carry in the
		// second.
		g.SendMessage("OnDrag", new Vector2(dx, dy), SendMessageOptions.DontRequireReceiver);
		Host.Run(1);
		Input.SetAxis("Mouse X", 0f);
		Input.SetAxis("Mouse Y", 0f);
		return "dragged " + objectName + " by " + dx + ", " + dy;
	}

	static GameObject PlayerCar() {
		RaceManager race = Object.FindObjectOfType(typeof(RaceManager)) as RaceManager;
		return race != null && race.playerCar != null && race.playerCar.activeInHierarchy ? race.playerCar : null;
	}

	// The car leaves the trigger it was in and the object it was scraping along.
	static void Leave(GameObject car) {
		if (inside != null) {
			inside.SendMessage("OnTriggerExit", car.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
			car.SendMessage("OnTriggerExit", inside.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
		}
		if (touching != null) {
			// Exits carry no relative velocity and an upward normal at the car's position.
			car.SendMessage("OnCollisionExit", Hit(touching.GetComponent<Collider>(), Vector3.zero, car.transform.position, Vector3.up), SendMessageOptions.DontRequireReceiver);
			touching.SendMessage("OnCollisionExit", Hit(car.GetComponent<Collider>(), Vector3.zero, car.transform.position, Vector3.up), SendMessageOptions.DontRequireReceiver);
		}
		inside = touching = null;
	}

	static Collision Hit(Collider collider, Vector3 relativeVelocity, Vector3 point, Vector3 normal) {
		return new Collision { collider = collider, relativeVelocity = relativeVelocity, contacts = new ContactPoint[] { new ContactPoint { point = point, normal = normal } } };
	}
}

// The host's stand-in for the car's motion: while driving, the velocity is set each fixed step (the car's heading turns it);
// otherwise the car rolls on, slowing down (about 0.2 g, and 1 g more while its controller brakes).
class CarMotion : MonoBehaviour {
	public Vector3 localVelocity;
	public bool driving;
	const float rolling = 0.2f;	// rolling resistance and engine braking, in g

	void FixedUpdate() {
		Rigidbody body = GetComponent<Rigidbody>();
		if (body.isKinematic) return;
		if (driving) {
			// Recomputed each step from the current rotation, so turning the car turns its path.
			body.velocity = transform.rotation * localVelocity;
			return;
		}
		CarController controller = GetComponent<CarDynamics>().carController;
		// Loss per step is 9.81 × (0.2 + brake) × the step: at 0.2 g, about 1.96 m/s², a car at 20
		// m/s rolls to a stop in about 10 s.
		float speed = body.velocity.magnitude, slower = 9.81f * (rolling + (controller != null ? controller.brake : 0f)) * Time.deltaTime;
		// Shrinks the speed and keeps the direction; a speed below one step's loss stops at zero
		// instead of reversing.
		body.velocity = speed > slower ? body.velocity * ((speed - slower) / speed) : Vector3.zero;
	}
}
