/*
 * Records the player's car each physics step into recordSnapShot: body pose, wheel steering,
 * drivetrain values and velocities. CopyRecordDataToPlaybackData cuts a window of those steps into
 * playbackSnapShot, which can be saved to and loaded from PlayerPrefs as a string. Playback writes
 * the steps back onto either a ghost built from the recorded vehicle's prefab (InitGhost) or the
 * player's own car (InitReplay). FixedUpdate runs both while isActive is set and the manager is
 * not paused. raceManager must be set before StartRecording or InitGhost, and a playback car must
 * be chosen before StartPlayback.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReplayManager : MonoBehaviour {
	public bool isActive;
	public bool isRecording;
	public bool isPlaying;
	public bool isGhostMode;		// playback drives the ghost car; false once InitReplay hands it the player's car
	public bool isPaused;
	public bool loopPlayback;

	public RaceManager raceManager;
	public int playerIndexC;

	public int counter;				// fixed steps recorded so far
	public int startRecordPoint;	// first recorded step that CopyRecordDataToPlaybackData takes
	public int endRecordPoint;		// the step after the last one it takes
	public float lapTimer;			// recorded time of the current lap (or race)
	public float playbackShift;		// recorded time at startRecordPoint
	public float totalRecordTimer;

	/// <summary>
	/// Starts with no wheel lists. StartRecording replaces it with a snapshot sized to the car's
	/// wheels whenever it holds no steps.
	/// </summary>
	public SnapShot recordSnapShot = NewSnapShot(0);
	public SnapShot playbackSnapShot = NewSnapShot(0);
	public Transform playbackTransform;

	private const string keyPrefix = "replay_";
	private const float ghostAlpha = 0.35f;

	private int playbackIndex;

	private Transform recordTransform;
	private Rigidbody recordBody;
	private Drivetrain recordDrivetrain;
	private CarController recordCarController;
	private Wheel[] recordWheels;

	private Rigidbody playbackBody;
	private Drivetrain playbackDrivetrain;
	private Wheel[] playbackWheels;

	private static SnapShot NewSnapShot(int wheels) {
		SnapShot snapShot = new SnapShot();
		snapShot.wheelValues = new List<WheelValue>[wheels];
		for (int i = 0; i < wheels; i++) {
			snapShot.wheelValues[i] = new List<WheelValue>();
		}
		return snapShot;
	}

	public void LoadPlaybackData(string id) {
		string data = PlayerPrefs.GetString(keyPrefix + id, string.Empty);
		// An id with nothing saved gives an empty snapshot with no wheel lists.
		playbackSnapShot = data != string.Empty ? SnapShot.Deserialize(data) : NewSnapShot(0);
	}

	public void SavePlaybackData(string id) {
		PlayerPrefs.SetString(keyPrefix + id, SnapShot.Serialize(playbackSnapShot));
		PlayerPrefs.Save();
	}

	// Makes the ghost from the prefab of the recorded vehicle: it only shows, and stays hidden until the race shows it
	public void InitGhost(bool transparent) {
		// A negative stored vehicle index falls back to the player's current car.
		int indexC = playbackSnapShot.replayIndexC >= 0 ? playbackSnapShot.replayIndexC : playerIndexC;
		Transform playerTransform = raceManager.playerCar.transform;
		GameObject ghost = (GameObject) Instantiate(Resources.Load(raceManager.persistentData.vehicles[indexC].prefabPath), playerTransform.position, playerTransform.rotation);
		ghost.name = "Ghost";

		// Every script, including those on inactive children, is switched off and every collider
		// removed. With a kinematic body, the ghost moves only where Play puts it.
		foreach (MonoBehaviour behaviour in ghost.GetComponentsInChildren<MonoBehaviour>(true)) {
			behaviour.enabled = false;
		}
		foreach (Collider collider in ghost.GetComponentsInChildren<Collider>(true)) {
			Destroy(collider);
		}
		ghost.GetComponent<Rigidbody>().isKinematic = true;

		if (transparent) {
			foreach (Renderer renderer in ghost.GetComponentsInChildren<Renderer>(true)) {
				foreach (Material material in renderer.materials) {
					Color color = material.color;
					color.a = ghostAlpha;
					material.color = color;
				}
			}
		}

		ghost.SetActive(false);
		SetPlaybackCar(ghost);
		isGhostMode = true;
	}

	// Replays the race with the player's own car
	public void InitReplay() {
		// StopPlayback only stops a ghost. The old ghost is hidden before the player's car takes
		// over playback.
		StopPlayback();
		StopRecording();
		if (playbackTransform != null) {
			playbackTransform.gameObject.SetActive(false);
		}

		GameObject car = raceManager.playerCar;
		// Kinematic, so physics no longer moves the car against the recorded poses.
		car.GetComponent<Rigidbody>().isKinematic = true;
		SetPlaybackCar(car);
		isGhostMode = false;
	}

	private void SetPlaybackCar(GameObject car) {
		playbackTransform = car.transform;
		playbackBody = car.GetComponent<Rigidbody>();
		playbackDrivetrain = car.GetComponent<Drivetrain>();
		Axles axles = car.GetComponent<Axles>();
		// A car without Axles gets no wheels, and Play then drives only its body and drivetrain.
		playbackWheels = axles != null ? axles.allWheels : new Wheel[0];
	}

	public void StartRecording() {
		// The car and its components are cached on the first call only. Later calls keep recording
		// that same car.
		if (recordTransform == null) {
			GameObject car = raceManager.playerCar;
			recordTransform = car.transform;
			recordBody = car.GetComponent<Rigidbody>();
			recordDrivetrain = car.GetComponent<Drivetrain>();
			recordCarController = car.GetComponent<CarDynamics>().carController;
			Axles axles = car.GetComponent<Axles>();
			recordWheels = axles != null ? axles.allWheels : new Wheel[0];
		}
		// A fresh snapshot is made only when nothing is recorded yet. Stopping and restarting
		// recording appends to the same data.
		if (recordSnapShot.snapShotsCount == 0) {
			recordSnapShot = NewSnapShot(recordWheels.Length);
			recordSnapShot.replayIndexC = playerIndexC;
		}
		isRecording = true;
	}

	public void StopRecording() {
		isRecording = false;
	}

	public void StartPlayback(bool fromStart) {
		if (fromStart) {
			// With fromStart false, playback resumes at the step where it stopped.
			playbackIndex = 0;
		}
		isPlaying = true;
	}

	// Stops the ghost. The replay of the race (after InitReplay) goes on: the race calls this every step once it has ended.
	public void StopPlayback() {
		if (isGhostMode) {
			isPlaying = false;
		}
	}

	// Copies the recorded steps [startRecordPoint, endRecordPoint) to the playback data
	public void CopyRecordDataToPlaybackData() {
		// With startRecordPoint 100 and endRecordPoint 350, steps 100 to 349 are copied, 250 in
		// all. A window outside the recorded steps makes GetRange throw.
		int count = endRecordPoint - startRecordPoint;
		SnapShot snapShot = NewSnapShot(recordSnapShot.wheelValues.Length);
		snapShot.bodyPositions = recordSnapShot.bodyPositions.GetRange(startRecordPoint, count);
		snapShot.bodyRotations = recordSnapShot.bodyRotations.GetRange(startRecordPoint, count);
		for (int i = 0; i < snapShot.wheelValues.Length; i++) {
			snapShot.wheelValues[i] = recordSnapShot.wheelValues[i].GetRange(startRecordPoint, count);
		}
		snapShot.carValues = recordSnapShot.carValues.GetRange(startRecordPoint, count);
		snapShot.snapShotsCount = count;
		snapShot.playbackTime = lapTimer;
		snapShot.startPlaybackShift = playbackShift;
		snapShot.replayIndexC = recordSnapShot.replayIndexC;
		playbackSnapShot = snapShot;
	}

	void FixedUpdate() {
		if (!isActive || isPaused) {
			return;
		}
		if (isRecording) {
			Record();
		}
		if (isPlaying) {
			Play();
		}
	}

	private void Record() {
		// Every list grows by exactly one entry per step, so one index selects matching data
		// across all of them.
		recordSnapShot.bodyPositions.Add(recordTransform.position);
		recordSnapShot.bodyRotations.Add(recordTransform.rotation);

		for (int i = 0; i < recordWheels.Length; i++) {
			WheelValue wheelValue = new WheelValue();
			wheelValue.steering = recordWheels[i].steering;
			recordSnapShot.wheelValues[i].Add(wheelValue);
		}

		CarValue carValue = new CarValue();
		carValue.rpm = recordDrivetrain.rpm;
		carValue.throttle = recordDrivetrain.throttle;
		carValue.currentTurboPressure = recordDrivetrain.currentTurboPressure;
		carValue.gear = recordDrivetrain.gear;
		carValue.brake = recordCarController.brake;
		carValue.velocity = recordBody.velocity;
		carValue.angularVelocity = recordBody.angularVelocity;
		recordSnapShot.carValues.Add(carValue);

		recordSnapShot.snapShotsCount++;
		counter++;
		// With a 0.02 s physics step, 250 recorded steps add 5 s to lapTimer.
		lapTimer += Time.fixedDeltaTime;
		totalRecordTimer += Time.fixedDeltaTime;
	}

	private void Play() {
		if (playbackIndex >= playbackSnapShot.snapShotsCount) {
			// Only a non-empty snapshot loops; an empty one stops at once.
			if (loopPlayback && playbackSnapShot.snapShotsCount > 0) {
				playbackIndex = 0;
			}
			else {
				// a finished ghost leaves the track
				StopPlayback();
				if (isGhostMode && playbackTransform != null) {
					playbackTransform.gameObject.SetActive(false);
				}
				return;
			}
		}

		playbackTransform.position = playbackSnapShot.bodyPositions[playbackIndex];
		playbackTransform.rotation = playbackSnapShot.bodyRotations[playbackIndex];

		// Bounded by both counts, so a car with a different number of wheels than the recording
		// still plays.
		for (int i = 0; i < playbackWheels.Length && i < playbackSnapShot.wheelValues.Length; i++) {
			WheelValue wheelValue = playbackSnapShot.wheelValues[i][playbackIndex];
			playbackWheels[i].steering = wheelValue.steering;
		}

		CarValue carValue = playbackSnapShot.carValues[playbackIndex];
		if (playbackDrivetrain != null) {
			playbackDrivetrain.rpm = carValue.rpm;
			playbackDrivetrain.throttle = carValue.throttle;
			playbackDrivetrain.currentTurboPressure = carValue.currentTurboPressure;
			playbackDrivetrain.gear = carValue.gear;
		}
		playbackBody.velocity = carValue.velocity;
		playbackBody.angularVelocity = carValue.angularVelocity;

		playbackIndex++;
	}
}
