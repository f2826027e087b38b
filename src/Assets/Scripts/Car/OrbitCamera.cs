/*
 * Places this camera on an orbit around the world origin and rebuilds its pose every LateUpdate
 * from yaw, pitch, a height offset and a distance. Drags count only while press is true, which the
 * OnSelectPress and OnSelectRelease messages toggle. Mouse and one-finger drags turn the camera.
 * Two-finger pinches and the scroll wheel zoom, but only when enableCameraRotation is set. Yaw
 * eases toward its target through SmoothDamp, while pitch and distance are clamped to their limits
 * each frame.
 */
using UnityEngine;

public class OrbitCamera : MonoBehaviour {
	
	public bool enableCameraRotation;
	
	public float			factor;
	
	public float 			xSpeed 			= 1;
	public float 			rotationSpeed	= 5f;
	public float 			stopAngle 		= 135;
	public float 			pitchSpeed 		= 1.0f;
	public float 			pinchSpeed 		= 1;
	public float 			distance 		= 10.0f;

	public float 			x				= 0.0f;
	public float			y 				= 0.0f;

	public bool				stopRotation	= false;
	public GameObject		spawnPosition;
	
	public float 			minimumDistance = 5.0f;
	public float 			maximumDistance = 100.0f;
	
	float curDist = 0.0f;
	
	float 					smoothTime 		= 0.3f;
	float 					xSmooth			= 0.0f;
	float 					xVelocity		= 0.0f;

	private bool 			firstTime 		= true;
	private float 			smoothFactor 	= 1.0f;
	
	public float 			pitch			= 0.0f;
	public float			minimumPitch 	= -20.0f;
	public float 			maximumPitch 	= 60.0f;
	
	public bool 			cameraOnPosition;
	
	Vector3 				vdistance;
	Quaternion 				targetRotation;
	Vector3 				targetPosition;
	
	void  OnEnable () {
		targetRotation 	= Quaternion.Euler( pitch, x, 0 );
		vdistance 		= new Vector3( 0.0f, y, -distance );
		targetPosition 	= targetRotation * vdistance;
		
		cameraOnPosition = true;
		firstTime = true;
	}
	
	private bool press = false;
	void OnSelectPress(){
		press = true;
	}
	
	void OnSelectRelease(){
		press = false;
	}
	
	float firstValue = 0.0f;
	void LateUpdate () {
		if( Input.GetMouseButton(0) && Input.touchCount == 0 && press ){
			if( enableCameraRotation ){
				// The axis value is multiplied by its own magnitude, which softens small moves and
				// amplifies fast ones while keeping their sign: 0.5 gives 0.25 and 2 gives 4,
				// before xSpeed is applied.
				x += Input.GetAxis("Mouse X")*Mathf.Abs( Input.GetAxis("Mouse X") ) * xSpeed;
			}
			
			pitch -= Input.GetAxis("Mouse Y")*Mathf.Abs( Input.GetAxis("Mouse Y") ) * pitchSpeed;
		}else{
			// Touch drags are read only when the mouse branch did not run, and only with exactly
			// one finger down.
			if( Input.touchCount == 1 && press ){
				if( enableCameraRotation ){
					x += Input.GetTouch(0).deltaPosition.x * xSpeed;
				}
				
				pitch -= Input.GetTouch(0).deltaPosition.y * pitchSpeed;
			}
		}
		
		pitch = Mathf.Clamp(pitch, minimumPitch, maximumPitch);
		
		bool pinched = false;
		if( Input.touchCount > 1 ){
			if( Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved ){
				if( enableCameraRotation ){
					Touch touchZero = Input.GetTouch(0);
					Touch touchOne 	= Input.GetTouch(1);
					
					curDist = Vector2.Distance(touchZero.position, touchOne.position);
					// The previous finger positions are rebuilt by subtracting deltaPosition, and
					// spreading the fingers moves the camera in. Deltas of (5,0) and (-5,0) with
					// pinchSpeed 1 change distance by 10 × 1 × 0.01 = 0.1.
					if( curDist > Vector2.Distance(touchZero.position - touchZero.deltaPosition, touchOne.position - touchOne.deltaPosition) ){
						distance -= Vector2.Distance(touchZero.deltaPosition, touchOne.deltaPosition) * pinchSpeed * 0.01f;
					}else{
						distance += Vector2.Distance(touchZero.deltaPosition, touchOne.deltaPosition) * pinchSpeed * 0.01f;
					}
					pinched = true;
				}
			}
		}
		// Skipped in any frame that pinched, so the two zoom inputs never add up; a positive
		// scroll value moves the camera out.
		if( !pinched && Input.GetAxis("Mouse ScrollWheel") != 0.0f && enableCameraRotation){
			distance += Input.GetAxis("Mouse ScrollWheel");
		}
		
		distance = Mathf.Clamp(distance, minimumDistance, maximumDistance);
		
		if( enableCameraRotation ){
			xSmooth = Mathf.SmoothDamp(xSmooth, x, ref xVelocity, smoothTime * smoothFactor);
		}else{
			// With rotation off the view snaps to yaw 0, but x is kept, so turning rotation back
			// on eases the view back to it.
			xSmooth = 0;
		}
		
		Quaternion 	rotation 	= Quaternion.Euler( pitch, xSmooth, 0);
		// With pitch 0, yaw 0, y 0 and distance 10, the camera lands at (0, 0, -10) facing +z.
		Vector3 	position	= new Vector3(0.0f, y, -distance);
		
		Vector3 vec = rotation * position;
		
		transform.rotation	= rotation;
		transform.position	= vec;
		
		Debug.DrawLine( transform.position, spawnPosition.transform.position );
	}
}
