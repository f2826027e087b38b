using UnityEngine;

[System.Serializable]
public class CameraLocation
{
	// If true, this is the currently active camera location
	public bool			isActive;
	// Name of our camera position (pit, track) etc.
	public string		name;
	// Position relative to the target
	public Vector3		position;

	// Store eulerAngles in the inspector (due to gimbal lock issues, we don't store the quaternion in the inspector)
	public Vector3		eulerAngles;

	// Car Y euler angle when the camera transition start. This is used to know when the car is aligned with the camera, in case the camera has to freeze after any transition.
	public float		carEulerAngleY;

	// Rotation of our camera as a quaternion, used when the target is not defined by euler angles
	[HideInInspector]
	public Quaternion	rotation;
	// Attractor to keep the rotation (around Y-axis) interpolated over time (yaw angle)
	public bool			attractorAroundY;
	// Attractor to keep the rotation (around X-axis) interpolated over time (pitch angle)
	public bool			attractorAroundX;
	// If true, we won't be able to rotate the car using the mouse (the car movements won't make itself outside the camera view)
	public bool			stopCarRotation;
	// If true, the car has rached it camera position
	public bool			carHasReachedPosition;

	// Distance from the target
	public float		distance;
	public float		minimumDistance;
	public float		maximumDistance;
	// Our pitch angle
	public float		pitch;
	public float		minimumPitch;
	public float		maximumPitch;

	public bool			isDraggingEnabled	= true;
	public float		attractorStrength	= 1f;
	public float		rotateFactor		= 1f;
}

/// <summary>
/// Orbits the camera using per-location offsets, with drag, pinch and wheel input, and eases it to
/// a new location after SetTarget.
/// </summary>
public class PitchCamera : MonoBehaviour
{
	public GameObject		spawnPosition;
	
	public float			yawSpeed		= 1f;
	public float			pitchSpeed		= 1f;
	public float			pinchSpeed		= 1f;
	public bool				enableCameraRotation;

	[HideInInspector]
	public float			smoothTime 		= 0.3f;
	[HideInInspector]
	public bool				active 			= true;
	
	// our yaw angle
	public float			yaw 			= 0f;
	private float			curDist;
	
	// Smoothed versions of our yaw and pitch angles
	private float			yawSmoothed		= 0F;
	private float			pitchSmoothed	= 0F;
	// Velocity of our yaw and pitch angles
	[HideInInspector]
	public float			yawVelocity		= 0F;
	private float			pitchVelocity	= 0F;
    
    // Our current active location
    public int                  activeLocation					= 0;
    // All available locations we can have
    public CameraLocation[]     cameraLocations;

	// Final target rotation of our smoothed camera, this is where the camera will be interpolated to
	[HideInInspector]
	public Quaternion	targetRotation;
	// Final target position of our smoothed camera, this is where the camera will be interpolated to
	[HideInInspector]
	public Vector3		targetPosition;

	public bool			cameraOnPosition = true;
	private bool		firstTime = true;

	[HideInInspector]
	public bool			pressed;
	
	private float		firstValue;
	private float		factor;
	private float		deltaYaw;
	private float		deltaPitch;

	private float		positionShiftZ;

	// This method allow to set a new target for our smoothed camera
	public void	SetTarget (int myActiveLocation, bool useEulerAngles = true, CameraPosRot myCameraPosRot = null, float mpositionShiftZ = 0)
	{
		// If we have already a camera active and if this new active camera isn't our current camera, then disable it
		if (activeLocation != myActiveLocation)
		{
			// Flags of the previous location are cleared only when the index changes; selecting
			// the same index again keeps its carHasReachedPosition.
			cameraLocations[activeLocation].isActive 				= false;
			cameraLocations[activeLocation].carHasReachedPosition 	= false;
		}

		// Create our new active camera, and enable it
		activeLocation 						= myActiveLocation;
		cameraLocations[activeLocation].isActive				= true;

		// Reset our new camera's distance and pitch
		cameraLocations[activeLocation].pitch 					= 0;
		// Zero is brought into the location's range by the clamps once the camera is on position.
		cameraLocations[activeLocation].distance 				= 0;

		if (myCameraPosRot != null)
		{
			cameraLocations[activeLocation].position			= new Vector3 (myCameraPosRot.cameraPosition.x, myCameraPosRot.cameraPosition.y, myCameraPosRot.cameraPosition.z);
			cameraLocations[activeLocation].eulerAngles			= new Vector3 (myCameraPosRot.cameraEulerAngles.x, myCameraPosRot.cameraEulerAngles.y, myCameraPosRot.cameraEulerAngles.z);
		}

		positionShiftZ											= mpositionShiftZ;

		// If we start from euler angles to define the rotation, then calculate the rotation with euler angle
		// Else the creator of our CameraLocation will define a rotation as a quaternion (this is useful to set the rotation of the loading screen camera, as we should always start rotation angle of 0)
		if (useEulerAngles)
		{
			// yawSmoothed is included so the target keeps the yaw the player has already applied.
			targetRotation 	= Quaternion.Euler(cameraLocations[activeLocation].eulerAngles.x + cameraLocations[activeLocation].pitch, cameraLocations[activeLocation].eulerAngles.y + yawSmoothed, cameraLocations[activeLocation].eulerAngles.z);
			// Distance, position.z and positionShiftZ add up along -Z: 2 + 3 + 1 gives z = -6,
			// then the offset is rotated.
			Vector3	offset 	= new Vector3(cameraLocations[activeLocation].position.x, cameraLocations[activeLocation].position.y, - (cameraLocations[activeLocation].distance + cameraLocations[activeLocation].position.z + positionShiftZ));
			targetPosition	= targetRotation * offset;
		}
		else
		{
			// On this path distance and positionShiftZ are ignored; the stored position and
			// quaternion are used as they are.
			targetPosition	= cameraLocations[activeLocation].position;
			targetRotation 	= cameraLocations[activeLocation].rotation;
		}
		
		cameraOnPosition = false;
		// Makes the next transition record its starting distance as firstValue.
		firstTime = true;
	}

	private void	OnRotatePress ()
	{
		pressed = true;
	}

	private void	OnRotateRelease ()
	{
		pressed = false;
	}

	// Set the final rotation and position
    void    LateUpdate () 
    {
		// While inactive, the transform is left where it is and no input is read.
		if (active == false)
			return ;

		if (cameraOnPosition)
		{
			// If we can drag, then create our different rotation considering the sensitivity setted in the inspector, and how we move our finger or the mouse
			if (pressed && cameraLocations[activeLocation].isDraggingEnabled)
			{
				// Requiring zero touches keeps a touch that also drives the mouse button from
				// being counted twice.
				if (Input.GetMouseButton(0) && Input.touchCount == 0)
				{
					// Multiplying the axis by its own absolute value squares it but keeps the
					// sign, so small moves are damped and fast ones amplified: 0.5 gives 0.25, -2
					// gives -4, before yawSpeed.
					deltaYaw 	= Input.GetAxis("Mouse X") * Mathf.Abs(Input.GetAxis("Mouse X")) * yawSpeed;
					deltaPitch 	= Input.GetAxis("Mouse Y") * Mathf.Abs(Input.GetAxis("Mouse Y")) * pitchSpeed;
				}
				else if (Input.touchCount == 1)
				{
					deltaYaw 	= Input.GetTouch(0).deltaPosition.x * yawSpeed;
					deltaPitch 	= Input.GetTouch(0).deltaPosition.y * pitchSpeed;
				}
				else
				{
					deltaYaw	= 0;
					deltaPitch	= 0;
				}
				
				// Only yaw is limited per frame, to ±25 degrees; pitch is limited later by the
				// location's minimum and maximum pitch.
				deltaYaw	= Mathf.Clamp(deltaYaw, -25f, 25f);

				if (enableCameraRotation)
					yaw				+= deltaYaw;
				cameraLocations[activeLocation].pitch 	-= deltaPitch;
				factor			= 0;
			}
			// Else, if there is no dragging by the player, then bring the pitch back to zero over time (rotation around the X-axis)
			else if (cameraLocations[activeLocation].attractorAroundX == true && cameraLocations[activeLocation].pitch != 0)
			{
				// factor keeps growing while the player is not dragging, so with strength 1 the
				// Lerp reaches 0 after 0.1 s; dragging resets it to 0.
				factor					+= Time.deltaTime * 10f * cameraLocations[activeLocation].attractorStrength;
				cameraLocations[activeLocation].pitch		= Mathf.Lerp(cameraLocations[activeLocation].pitch, 0, factor);
			}

			// Pitch clamp to stop the camera from watching the sky
			cameraLocations[activeLocation].pitch 			= Mathf.Clamp(cameraLocations[activeLocation].pitch, cameraLocations[activeLocation].minimumPitch, cameraLocations[activeLocation].maximumPitch);

			// If we have two fingers on the screen, and if we move our fingers, then calculate the new distance of the camera
			if (Input.touchCount > 1 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved))
			{
				// Get our first and second finger touch
				Touch touchZero = Input.GetTouch(0);
				Touch touchOne = Input.GetTouch(1);
				
				// Calculate the distance between the two fingers
				curDist = Vector2.Distance(touchZero.position, touchOne.position);
				
				// If the fingers moved apart since the last frame, then zoom the camera in and vice versa
				if (curDist > Vector2.Distance(touchZero.position - touchZero.deltaPosition, touchOne.position - touchOne.deltaPosition))
					cameraLocations[activeLocation].distance 	-= Vector2.Distance(touchZero.deltaPosition, touchOne.deltaPosition) * pinchSpeed * 0.01f;
				else
					cameraLocations[activeLocation].distance 	+= Vector2.Distance(touchZero.deltaPosition, touchOne.deltaPosition) * pinchSpeed * 0.01f;
				
				// Save the new distance as the last distance
			}
			// Else, we can also use the mouse wheel to zoom the camera
			else
			{
				if (Input.GetAxis("Mouse ScrollWheel") != 0)
				{
					cameraLocations[activeLocation].distance 	+= Input.GetAxis("Mouse ScrollWheel");
				}
			}

			// Clamp the distance, so the user can't unzoom the camera further than his planned distance
			cameraLocations[activeLocation].distance 		= Mathf.Clamp(cameraLocations[activeLocation].distance, cameraLocations[activeLocation].minimumDistance, cameraLocations[activeLocation].maximumDistance);

			// Smooth the yaw and the pitch to always follow our target
			if (enableCameraRotation)
				yawSmoothed 		= Mathf.SmoothDamp (yawSmoothed, yaw, ref yawVelocity, smoothTime);
			else
				yawSmoothed			= 0;
			pitchSmoothed 		= Mathf.SmoothDamp (pitchSmoothed, cameraLocations[activeLocation].pitch, ref pitchVelocity, smoothTime);

			// Start to be a little bit complex... create our rotation quaternion by using our speed settings, our current distance, our pitch... etc
			Quaternion	rotation 				= Quaternion.Euler(cameraLocations[activeLocation].eulerAngles.x + pitchSmoothed, cameraLocations[activeLocation].eulerAngles.y + yawSmoothed, cameraLocations[activeLocation].eulerAngles.z);
			Vector3 	offset 					= new Vector3(cameraLocations[activeLocation].position.x, cameraLocations[activeLocation].position.y, -(cameraLocations[activeLocation].distance + cameraLocations[activeLocation].position.z + positionShiftZ));
			Vector3 	position 				= rotation * offset;

			// The position is the rotated offset around the world origin; no target position is
			// added.
			transform.rotation 					= rotation;
			transform.position 					= position;

			if (spawnPosition)
				Debug.DrawLine(transform.position, spawnPosition.transform.position);
		}
		else
		{
			// Move the camera towards the target
			MoveCameraTowardsTarget(targetPosition, targetRotation);
		}
	} 

	void	MoveCameraTowardsTarget (Vector3 targetPosition, Quaternion targetRotation)
	{
		// Keeping yawSmoothed equal to yaw during the transition means SmoothDamp resumes from the
		// current yaw without a swing.
		yawSmoothed 			 	= yaw;

		float	dist				= (transform.position - targetPosition).magnitude;
		if (firstTime)
		{
			firstValue 				= dist;
			firstTime				= false;
		}
		
		float	deltaAngle 			= Quaternion.Angle(transform.rotation, targetRotation);
		
		// The approach speeds up only in the last 20% of the starting distance. With firstValue 10
		// and dist 1, perc is (2 - 1) / 2 = 0.5 and the rate is 2 + 0.5 * 5 = 4.5 per second;
		// farther than 2 it stays at 2.
		float	perc				= firstValue * 0.2f - dist;
		if (perc < 0)
			perc 					= 0f;
		// A transition that starts already on the target has firstValue 0; skipping the division
		// avoids a divide by zero.
		if (firstValue != 0)
			perc 					/= (firstValue * 0.2f);
		
		transform.rotation 			= Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * (2f + perc * 5f));
		transform.position 			= Vector3.Slerp(transform.position, targetPosition, Time.deltaTime * (2f + perc * 5f));
		
		// Angle and distance are measured before this frame's move, so the camera is marked on
		// position one frame after it comes within tolerance, and it is not snapped.
		if (deltaAngle < 0.01f && dist < 0.01f)
			cameraOnPosition 		= true;
	}
}
