using UnityEngine;

//Simple camera script. If this is used then the camera becomes independent of the rigidbody and the car rolls about and the camera catches up.
// multiple cameras can be used with different positional, damping and lag properties and switch between them using toggle key.

[System.Serializable]
public class MyCamera {

	public CarCameras.Types	type;
	public Transform		target;				//Can be left blank. If blank then target is set to current transform i.e. car.
	public Transform		position;			//Primarily only used in Headphysics mode.
	public int				fieldOfView = 60;
	public float			distance = 10f;
	public float			height = 2.5f;
	public float			yawAngle;			//rotate camera left/right around car
	public float			pitchAngle;			//rotate camera up/down around car
	public float			rotationDamping = 3f;
	/// <summary>
	/// Used as a divisor for the speed pull-back and as a Slerp rate; 500 acts as no damping.
	/// </summary>
	public float			distanceDamping = 500f;
	public bool 			onClickMouseOrbit;
	public bool				cameraPositionFromTargetDimension;
	public bool				isSelectable = true;
	public bool				isReplay;
	public bool				isForRaceStart = true;
}

public class CarCameras : MonoBehaviour {
	public enum Types {SmoothLookAt, FreeOrbit, FixedTo, HeadPhysics, StandStill, Ariel}
	OptionsManager			OptionsManager;
	ReplayCamManager		replayCamManager;
	public Camera			activeCamera;		//The active camera	object
	[HideInInspector]
	public MyCamera			myActiveCamera;		//The active camera...
	public bool				useFirstMainCamera = true;
	
	public MyCamera[]		cameras = new MyCamera[1];	//One or more cameras
	
	//	FreeOrbit
	private Vector3 offset = new Vector3(9,6,9); 
	public float orbitSpeed = 10.0f;
	float orbitAngle = 80;
	float xSpeed = 1.0f;
	float ySpeed = 1.0f;
	float pinchSpeed = 1.0f;
	public float yMinLimit = -20;
	public float yMaxLimit = 80;
	public float distanceMin = 4;
	public float distanceMax = 30;
	float orbitDamping = 10.0f;
	
	//	Stuff
	public Vector3 lastCameraPosition;
	Quaternion lastCameraRotation;
	public float lastPitchAngle;
	public float lastHeight;
	Transform parentTarget;				//This is the top Transform we are looking for. the Transform with Rigidbody.
	Transform activeCameraTransform;	//Cache activeCamera.transform. 
	public float x;
	public float y;
	float deltaPitchAngle;
	float curDist;
	Vector3 deltaMovement;
	Vector3 oldVelocity;
	Vector3 deltaVelocity;
	Vector3 velocity;
	Vector3 accel;
	Vector3 accel2;
	Vector3 compression;	
	CarDynamics cardynamics;
	Drivetrain drivetrain;
	float sizex;
	float sizey;
	float sizez;
	[HideInInspector]
	public float externalSizex;
	[HideInInspector]
	public float externalSizey;
	[HideInInspector]
	public float externalSizez;
	float maxBoundingSize;
	Quaternion rotation;
	public int activeCameraIndex;
	public int oldCameraIndex;
	float veloDistance;
	public float hitWallDistance;
	public bool hitWall;
	RaycastHit hitInfo;

	void Awake () {
		OptionsManager = FindObjectOfType(typeof(OptionsManager)) as OptionsManager;
		replayCamManager = FindObjectOfType(typeof(ReplayCamManager)) as ReplayCamManager;
	}
	void Start () {
		if (activeCamera == null && useFirstMainCamera) {
			Debug.Log("UnityCar: active camera not assigned. Using first main camera (" + transform.name + ")");
			activeCamera = Camera.main;
		}
		
		if (activeCamera != null ) {
			activeCameraTransform = activeCamera.transform;
		}
		
		if (activeCameraTransform != null)
			lastCameraPosition = activeCameraTransform.position;

		// Fills a null target before ChangeParentTarget, which finds nothing from a null start.
		if (cameras[activeCameraIndex].target == null) {									//If the target is left null then constraint the camera to this transform. Usefull for constraing camera to a car wheel for example
			cameras[activeCameraIndex].target = transform;
		}
		
		ChangeParentTarget( cameras[activeCameraIndex].target );	//Find the parentTarget transofrom with a rigidbody using the target transform as a starting point. 
		
		Collider[] colliders = parentTarget.gameObject.GetComponentsInChildren<Collider>();
		maxBoundingSize = FindMaxBoundingSize (colliders);				//Find the max size of the car bodyparts
		if (OptionsManager != null)
			activeCameraIndex = oldCameraIndex = OptionsManager.activeCameraIndex;
		// The index saved in the options replaces the inspector one; a camera not meant for the
		// race start falls back to camera 0.
		if (!cameras[activeCameraIndex].isForRaceStart)
			activeCameraIndex = 0;
		myActiveCamera = cameras[activeCameraIndex];
		if (replayCamManager)
			replayCamManager.activeCamera = myActiveCamera;
	}
	
	public void ChangeParentTarget (Transform target) {										//Function for changing the parent target
		
		if ( target != null) {
			Transform t = target;
			// Climbs to the first transform with a Rigidbody; if none is found, parentTarget and
			// the cached components stay as they were.
			while ( (t != null) && t.GetComponent<Rigidbody>() == null) {
				t = t.parent;
			}
			if ( t != null) {
				parentTarget = t;
				cardynamics = parentTarget.GetComponent<CarDynamics>();
				drivetrain = parentTarget.GetComponent<Drivetrain>();
			}
		}
	}
	
	//	Finds bounding box for active camera. Ignores wheels and goes for fuelTank
	float FindMaxBoundingSize (Collider[] colliders) {
		sizex = 0;
		sizey = 0;
		sizez = 0;
		if (colliders.Length != 0) {
			foreach (Collider c in colliders) {
				// Sizes are summed per axis over every collider except wheels and the fuel tank,
				// the external sizes added, and the largest axis returned: bodies 2 m and 4 m long
				// give 6.
				if (c.gameObject.layer != LayerMask.NameToLayer("Wheel") && c.transform.GetComponent<FuelTank>() == null) {
					sizex += c.bounds.size.x;
					sizey += c.bounds.size.y;
					sizez += c.bounds.size.z;
				}
			}
		}
		return Mathf.Max ( sizex + externalSizex, sizey + externalSizey, sizez + externalSizez );
	}
	
	void OnDrawGizmos () {
		if (activeCameraTransform != null) {
			Vector3 targetPos = new Vector3 (myActiveCamera.target.position.x, activeCameraTransform.position.y , myActiveCamera.target.position.z); //origo
			Vector3 cameraPos = activeCameraTransform.position;
			Vector3 targetCamRay = cameraPos - targetPos;
			Gizmos.color = Color.black;
			Gizmos.DrawSphere (targetPos, 0.1f);
			Gizmos.DrawRay(targetPos, targetCamRay);
		}
	}
	
	void LateUpdate () {
		if (activeCamera == null ) {
			return;
		}
		if (myActiveCamera.target == null)							//If the target is left null then constraint the camera to this transform. Usefull for constraing camera to a car wheel for example
			myActiveCamera.target = parentTarget;
		if (myActiveCamera.fieldOfView > 0)
			activeCamera.fieldOfView = myActiveCamera.fieldOfView;
		// Non-positive damping is forced to 1, so Slerp still moves and the division in
		// SetCameraPosition never uses zero.
		if (myActiveCamera.rotationDamping <= 0 )
			myActiveCamera.rotationDamping = 1;
		if (myActiveCamera.distanceDamping <= 0 )
			myActiveCamera.distanceDamping = 1;
		
		//*** MOUSE OPTIONS ***
		if (myActiveCamera.type == CarCameras.Types.FreeOrbit) {		//mouse free orbit
			// Right mouse orbits only when there are no touches; one finger orbits at a tenth of
			// the mouse rate, since the mouse is scaled by 10 here.
			if (Input.GetMouseButton(1) && Input.touchCount == 0) {
				x += Input.GetAxis("Mouse X") * xSpeed * 10;
				y -= Input.GetAxis("Mouse Y") * ySpeed * 10;
			} else if (Input.touchCount == 1) {
				x += Input.GetTouch(0).deltaPosition.x * xSpeed;
				y -= Input.GetTouch(0).deltaPosition.y * ySpeed;
				
			}
        	y = ClampAngle(y, yMinLimit, yMaxLimit);
			// A fixed 0.2 of the way per frame toward the orbit rotation, built on
			// lastCameraRotation (camera 0's rotation at the switch, otherwise identity).
			rotation = Quaternion.Slerp(activeCameraTransform.rotation, lastCameraRotation * Quaternion.Euler(y, x, 0), 0.02f*orbitDamping);
			if (Input.touchCount > 1 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)) { // Two finger pinch gives Camera.fov a pull/push action
				 Touch tempTouch = Input.GetTouch(0), tempTouch1 = Input.GetTouch(1);
				 curDist = Vector2.Distance(tempTouch.position, tempTouch1.position); //compare the difference of the previous distance between the two fingers with the new distance
				 // Fingers farther apart than last frame shrink the distance (zoom in); the change
				 // is the difference of their deltas × 0.01.
				 if (curDist > Vector2.Distance(tempTouch.position - tempTouch.deltaPosition, tempTouch1.position - tempTouch1.deltaPosition)) { 
					myActiveCamera.distance -= Vector2.Distance(tempTouch.deltaPosition, tempTouch1.deltaPosition) * pinchSpeed * 0.01f; //Check which action is needed: Zoom in or out.
				 } else { 
					myActiveCamera.distance += Vector2.Distance(tempTouch.deltaPosition, tempTouch1.deltaPosition) * pinchSpeed * 0.01f; 
				 }
			} else {
				if (Input.GetAxis("Mouse ScrollWheel") != 0) {
					myActiveCamera.distance += Input.GetAxis("Mouse ScrollWheel");
				}
			}
			myActiveCamera.distance = Mathf.Clamp(myActiveCamera.distance, distanceMin, distanceMax);
			var rotatedVector = new Vector3(0,0,-myActiveCamera.distance);
			var position = rotation * rotatedVector + myActiveCamera.target.position;
			activeCameraTransform.rotation = rotation;
			activeCameraTransform.position = position;
		}
		
		//*** ALL THE REST ***
		else {																						//rest of the controllers
			if (myActiveCamera.cameraPositionFromTargetDimension) {
				// Distance is 1.5 × the largest size but at least 4, height a quarter of it, and
				// pitch in degrees equal to the height: a size of 6 gives 9, 2.25 and 2.25°.
				myActiveCamera.distance = maxBoundingSize * 1.5f;
				if (myActiveCamera.distance < 4)									// hack. we dont want to zoom inside cars
					myActiveCamera.distance = 4;
				myActiveCamera.height = myActiveCamera.distance * 0.25f;
				myActiveCamera.pitchAngle = myActiveCamera.height;
			}
			
			// Mouse Orbiting around a target
			if (myActiveCamera.onClickMouseOrbit) {
				if (Input.GetMouseButton(1) && Input.touchCount == 0) {
					x += Input.GetAxis("Mouse X") * xSpeed; 
					y -= Input.GetAxis("Mouse Y") * ySpeed;
					y = ClampAngle(y, yMinLimit, yMaxLimit);
				} else if (Input.touchCount == 1) {
					x += Input.GetTouch(0).deltaPosition.x * xSpeed * 0.1f;
					y -= Input.GetTouch(0).deltaPosition.y * ySpeed * 0.1f;
					y = ClampAngle(y, yMinLimit, yMaxLimit);
				} else {
					// With no input, x and y decay by 10 × |value| per second, keeping two thirds
					// per frame at 1/30 s, and snap to 0 once within 1.
					if (Mathf.Abs(x) > 1)
						x -= 10f * Mathf.Abs(x) * Time.deltaTime * (Mathf.Sign(x));
					else
						x = 0;
					if (Mathf.Abs(y) > 1)
						y -= 10f * Mathf.Abs(y) * Time.deltaTime * (Mathf.Sign(y));
					else
						y = 0;
				}
			} else {
				x = y = 0;
			}
			
		    float rotationDamping = 500.0f;		//500 is special value - no damping
			float distanceDamping = 500.0f;		//500 is special value - no damping
		
			Transform cameraRotationToTarget = myActiveCamera.target;	// Determines what the camera should rotate and follow
			Transform cameraPositionToTarget = myActiveCamera.target;	// Determines what the camera should follow so that camera is correct height when target is over a bump
			
			// The replay camera manager's object is active only while the StandStill camera is.
			if (replayCamManager)
				replayCamManager.gameObject.SetActive(myActiveCamera.type == CarCameras.Types.StandStill);
			
			if (myActiveCamera.type == CarCameras.Types.SmoothLookAt) {		//Type 0 = Car Camera
				// The configured damping applies only while not orbiting; while orbiting, 500
				// makes the camera follow at once.
				if (x == 0 && y == 0) {
					rotationDamping = myActiveCamera.rotationDamping;
					distanceDamping = myActiveCamera.distanceDamping;
				}
				cameraRotationToTarget = myActiveCamera.target;
				cameraPositionToTarget = myActiveCamera.target;				
			} else if (myActiveCamera.type == CarCameras.Types.FixedTo) {
				cameraRotationToTarget = myActiveCamera.position;
				cameraPositionToTarget = myActiveCamera.position;
			} else if (myActiveCamera.type == CarCameras.Types.HeadPhysics) {	//Head Physics
				cameraRotationToTarget = myActiveCamera.position;
				cameraPositionToTarget = myActiveCamera.position;
			} else if (myActiveCamera.type == CarCameras.Types.StandStill) {	//Track Side (Stand Still)
				if (replayCamManager) {
					// Zero, so the look point is the target's own height.
					lastHeight = 0; 
				}
				cameraRotationToTarget = myActiveCamera.target;			//Position camera instead to target live car
				cameraPositionToTarget = myActiveCamera.position;		
			} else if (myActiveCamera.type == CarCameras.Types.Ariel) {	//Ariel
				cameraRotationToTarget = myActiveCamera.target;
				cameraPositionToTarget = myActiveCamera.target;		
			}
			
			// StandStill moves first and then looks at the target from the new place; the others
			// turn first because their position is set back along the new forward.
			if (myActiveCamera.type == CarCameras.Types.StandStill) {
		 		SetCameraPosition ( cameraPositionToTarget, distanceDamping, myActiveCamera.type );
				SetCameraRotation (cameraRotationToTarget, rotationDamping, myActiveCamera.type);
			} else {
				SetCameraRotation (cameraRotationToTarget, rotationDamping, myActiveCamera.type);
				SetCameraPosition ( cameraPositionToTarget, distanceDamping, myActiveCamera.type );			
			}
		}
		
		//Detect if there is a wall between camera and target. then move the camera a bit closer.
		Vector3 targetPos = new Vector3 (myActiveCamera.target.position.x, activeCameraTransform.position.y , myActiveCamera.target.position.z);
		Vector3 targetCamRay = activeCameraTransform.position - targetPos;
		float targetCamDistance = targetCamRay.magnitude;
		// The ray starts at the target's x and z but at the camera's height, so a slope between
		// them does not count as a wall.
		hitWall = Physics.Raycast(targetPos, targetCamRay, out hitInfo , targetCamDistance);
		if (hitWall && !hitInfo.collider.isTrigger && hitInfo.transform != myActiveCamera.target ) {
			// The part of the distance beyond the hit: camera 10 m away, wall at 7 m, moved 3 m
			// forward; clamped to 0 … distance.
			hitWallDistance = targetCamDistance - hitInfo.distance;
		} else {
			hitWallDistance = 0;
		}
		hitWallDistance = Mathf.Clamp(hitWallDistance, 0, myActiveCamera.distance );
		Debug.DrawRay(targetPos, targetCamRay);
		activeCameraTransform.position = activeCameraTransform.position + activeCameraTransform.forward * hitWallDistance;
	}
	
	//Sets the camera rotation
	void SetCameraRotation ( Transform myTransform, float rotationDamping , CarCameras.Types cameraType) {
		if (myTransform != null) {
			if (myActiveCamera.type == CarCameras.Types.StandStill) {	//StandStill
				activeCameraTransform.LookAt(new Vector3(
					                             myTransform.position.x, myTransform.position.y + lastHeight,
					                             myTransform.position.z));
			} else if (myActiveCamera.type == CarCameras.Types.SmoothLookAt) {	// normal
				// This type drops the target's roll; the last branch keeps it.
				Quaternion q = Quaternion.Euler(y + myTransform.eulerAngles.x + myActiveCamera.pitchAngle + deltaPitchAngle,
				                               x + myTransform.eulerAngles.y + myActiveCamera.yawAngle, 0);	//Vector3 (tilt/pitch ver, left/right, cant for jumps etc)
				// The Slerp factor is frame time × damping: at 1/30 s, 3 gives 0.1 per frame,
				// while 500 passes 1 and lands on the target rotation.
				rotation = Quaternion.Slerp(activeCameraTransform.rotation, q, Time.deltaTime * rotationDamping);	//Slerp allows us to set settings.. higher = quicker lower = slower damping 
				activeCameraTransform.rotation = rotation;
			}
			else if (myActiveCamera.type == CarCameras.Types.Ariel) {		// Ariel - Rotating camera and car towards it
				orbitAngle += orbitSpeed * Time.deltaTime;
				// Kept within 0 to 360 so the angle does not grow without bound.
				if (orbitAngle > 360)
					orbitAngle -= 360;
				else if (orbitAngle < 0)
					orbitAngle += 360;
						
				// Reset to the fixed offset each frame before rotating by the whole angle, so
				// turns do not accumulate.
				this.activeCameraTransform.position = myTransform.position + offset;
				this.activeCameraTransform.RotateAround(myTransform.position, Vector3.up, orbitAngle);
				
				Quaternion q;
				q = new Quaternion();
				q.SetLookRotation(myTransform.position - this.activeCameraTransform.position);
				this.activeCameraTransform.rotation = q;
			
			} else {											// normal + xyz_rotation
				Quaternion q = Quaternion.Euler(y + myTransform.eulerAngles.x + myActiveCamera.pitchAngle + deltaPitchAngle, x + myTransform.eulerAngles.y + myActiveCamera.yawAngle , myTransform.eulerAngles.z);
				rotation = Quaternion.Slerp(activeCameraTransform.rotation, q, Time.deltaTime * rotationDamping);	//Slerp allows us to set settings.. higher = quicker lower = slower damping 
				activeCameraTransform.rotation = rotation;
			}
		}
	}
	
	//Set the camera position position
	void SetCameraPosition ( Transform myTransform, float distanceDamping , CarCameras.Types cameraType ) {
		if (myActiveCamera.type == CarCameras.Types.StandStill && myTransform != null) {		//If position transform available then position camera on this transform

				// With a position transform, the StandStill camera sits exactly on it.
				activeCameraTransform.position = myTransform.position;
		}
		else if (myActiveCamera.type == CarCameras.Types.StandStill && myTransform == null) {		//If in StandStill Position
			// veloDistance moves toward velo ÷ damping by at most 1 ÷ damping per frame, pulling
			// the camera back as speed rises: damping 3 and velo 30 aim at 10 in steps of a third.
			veloDistance += Mathf.Clamp((drivetrain.velo / distanceDamping) - veloDistance, -1 / distanceDamping, 1 / distanceDamping);
			Vector3 targetPosition = lastCameraPosition
				- activeCameraTransform.forward * (myActiveCamera.distance + veloDistance)
					+ Vector3.up * myActiveCamera.height;
			
			activeCameraTransform.position = targetPosition;
			
		} else if (myActiveCamera.type == CarCameras.Types.HeadPhysics) {			//Head Physics position the head
			// Backed off along the camera's forward by distance, less deltaMovement in the
			// position transform's axes.
			Vector3 compTransform = -activeCameraTransform.forward * myActiveCamera.distance - (deltaMovement.z * myActiveCamera.position.forward + deltaMovement.y * myActiveCamera.position.up + deltaMovement.x * myActiveCamera.position.right);
			Vector3 head = new Vector3 (myActiveCamera.position.position.x, myActiveCamera.position.position.y + myActiveCamera.height, myActiveCamera.position.position.z) + compTransform;
			
			activeCameraTransform.position = head;
			
		}
		else if ( myActiveCamera.type == CarCameras.Types.Ariel) {}		//Ariel
		
		else if (myTransform != null) {						// This is the normal camera option with no head physics. 
		//	Normal
			if (myActiveCamera.type == CarCameras.Types.FixedTo ) {
				veloDistance = 0;
			} else {
				veloDistance += Mathf.Clamp((drivetrain.velo / distanceDamping) - veloDistance, -1 / distanceDamping, 1 / distanceDamping);
			}
    		Vector3 targetPosition = myTransform.position - activeCameraTransform.forward*(myActiveCamera.distance + veloDistance) + Vector3.up*myActiveCamera.height;
			
			activeCameraTransform.position = targetPosition;
		}
	}
	
	
	public void ChangeCamera ( int _newCameraIndex, int _oldCameraIndex, bool saveIndex = true) {
		
		x = y = 0.0f; //reset Mouse x & y position to zero
		
		// Pose, pitch and height of the old camera are saved before the switch; pitch and roll are
		// then zeroed, keeping yaw.
		lastCameraPosition = activeCameraTransform.position;
		lastPitchAngle = cameras[_oldCameraIndex].pitchAngle;
		lastHeight = cameras[_oldCameraIndex].height;
		activeCameraTransform.localEulerAngles = new Vector3 (0, activeCameraTransform.localEulerAngles.y, 0);
		if (_oldCameraIndex == 0) {	//if old camera is the first in the list then save the current rotation of it so we can apply this to the second camera. Allows a more seamless cut from first camera
			lastCameraRotation = activeCameraTransform.rotation;
		} else {
			lastCameraRotation = Quaternion.identity;
		}
		
		activeCameraIndex = _newCameraIndex;
		oldCameraIndex = _oldCameraIndex;
		if (cameras[activeCameraIndex].type == CarCameras.Types.FreeOrbit) {
			y = 15;					//Tilt the camera so it swings when changing to the free orbit camera
			// Every switch to FreeOrbit overwrites its stored distance with 4.5.
			cameras[activeCameraIndex].distance = 4.5f;
		}
		myActiveCamera = cameras[activeCameraIndex];
		if (replayCamManager)
			replayCamManager.activeCamera = myActiveCamera;
		// Saved only when asked, for a non-replay camera, and when options exist.
		if (saveIndex && !cameras[activeCameraIndex].isReplay && OptionsManager != null) {
			OptionsManager.activeCameraIndex = activeCameraIndex;
			OptionsManager.SaveOptions();
		}
	}
	
	void Update () {
	if (cardynamics.carController.changeCameraInput) {		//If we want to change camera
			oldCameraIndex = activeCameraIndex;
			activeCameraIndex ++;
			if (activeCameraIndex >= cameras.Length) {
				activeCameraIndex = 0;
			}
			// Skips unselectable cameras with wraparound; at least one camera must be selectable
			// for this to end.
			while (!cameras[activeCameraIndex].isSelectable) {
				activeCameraIndex ++;
				if (activeCameraIndex >= cameras.Length) {
					activeCameraIndex = 0;
				}
			}
			ChangeCamera(activeCameraIndex, oldCameraIndex);
		}
	}
	
	//Clamps the yAngle.. We dont wan't the camera to go upside down so we clmap its absolute value.
	static float ClampAngle (float angle, float min, float max) {
		// Wraps once by 360 before clamping: 370 becomes 10 and stays inside -20 … 80.
		if (angle < -360) {
			angle += 360;
		} else if (angle > 360) {
			angle -= 360;
		}
		return Mathf.Clamp(angle, min, max);
	}
}
