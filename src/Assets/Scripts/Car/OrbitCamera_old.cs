/*
 * Orbits the view camera, or Camera.main when none is set, around a focus point that slides among
 * orbitCenter, orbitMin and orbitMax depending on azimuth and zoom. Update collects input:
 * left-button drags are smoothed into _storedMouseDelta, which keeps decaying by dampening after
 * release to give inertia, while scroll or arrow keys scale distance. LateUpdate turns the stored
 * motion into angles in UpdatePosition, then rebuilds the camera pose in UpdateView.
 */
using UnityEngine;

public class OrbitCamera_old : MonoBehaviour {
	
	public Transform orbitCenter;
	public Transform orbitMin;
	public Transform orbitMax;
	public Vector2 tiltAngleMinMax = new Vector2(-20f, 20f);
	
	public Vector2 initAngles;
	public float initDistance = 5f; // ORBIT INIT DISTANCE
	
	public Vector2 distanceMinMax = new Vector2(1f, 10f);
	public Vector2 centerDistanceEffectMinMax = new Vector2(1f, 5f);
	
	public float azimuthAngle;
	private float tiltAngle;
	
	public float rotationSpeed = 1f; // sensibililty to the move around
	public float dampening = 0.95f; // dampening effect at the end and the start
	
	public float minHeight = 0.1f; // minimal height for the camera center focus
	
	private Vector3 _orbitCenter = Vector3.zero;
	
	public float distance = 1f;
	public float ler;
	
	public float dofDistMin = 1f;
	public float dofDistMax = 2f;
	public float dofFocalMin = 1f;
	public float dofFocalMax = 2f;
	
	public Camera view;
	
	private Vector3 _storedMouseDelta = Vector2.zero; // last mouse delta
	
	private bool _captureOrbit = false;
	
	private Vector3 _previousMousePosition;
	
	public Vector2 additionalRotation;
	
	void Start()
	{
		// get camera
		if (view == null)
		{
			view = Camera.main;
		}
		
		Init();
	}
	
	void Init()
	{
		// init all variables and parameters
		distance = initDistance;
		azimuthAngle = initAngles.x;
		tiltAngle = initAngles.y;
		_storedMouseDelta = Vector2.zero;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( Input.GetMouseButtonDown(0) )
		{
			_captureOrbit = true;
			_storedMouseDelta = Vector2.zero;
			_previousMousePosition = Input.mousePosition;
		}
		
		//Emergency end of orbit when mouse button up
		if( Input.GetMouseButtonUp(0) )
		{
			_captureOrbit = false;
		}
		
		// smooth the camera stored delta mouse motion
		if( _captureOrbit )
		{
			// This is a running average of half the old delta and half of this frame's pixel
			// motion: a stored (10,0) and a new move of (20,0) give (15,0).
			_storedMouseDelta = (_storedMouseDelta*0.5f) + (Input.mousePosition - _previousMousePosition)*0.5f;
			_previousMousePosition = Input.mousePosition;
		}
		else
			_storedMouseDelta *= dampening;
		
		float dx = Input.GetAxis("Mouse ScrollWheel");
		// The arrow keys override the scroll value with ±Time.deltaTime; if both are held,
		// DownArrow wins because it is checked last.
		if( Input.GetKey(KeyCode.UpArrow) )
			dx = Time.deltaTime;
		if( Input.GetKey(KeyCode.DownArrow) )
			dx = -Time.deltaTime;
		
		// Zoom is multiplicative: dx 0.1 at distance 5 gives 4.5, and the result is then clamped
		// to distanceMinMax.
		if( Mathf.Abs(dx) > 0 )
			distance = Mathf.Clamp( distance*(1f-dx), distanceMinMax.x, distanceMinMax.y );
	}
	
	void LateUpdate () {
		UpdatePosition();
		UpdateView();
	}
	
	void UpdatePosition()
	{
		// only if we move
		if (_storedMouseDelta.sqrMagnitude > 0.0001f || Vector2.SqrMagnitude(additionalRotation) > 0.00001f)
		{
			// Each frame the remaining additionalRotation shrinks by the fraction min(deltaTime ×
			// 5, 1), and the reduced remainder is what gets added below, so an injected rotation
			// fades out over several frames.
			float tx = additionalRotation.x * Mathf.Min(Time.deltaTime * 5f, 1f);
			additionalRotation.x -= tx;
			
			float ty = additionalRotation.y * Mathf.Min(Time.deltaTime * 5f, 1f);
			additionalRotation.y -= ty;
			
			// Mouse motion is scaled by screen size, so with rotationSpeed 1 a stored delta of
			// half the screen width adds 0.5 degrees.
			azimuthAngle += additionalRotation.x + (_storedMouseDelta.x / Screen.width) * rotationSpeed;
			
			while (azimuthAngle > 180f) azimuthAngle -= 360f;
			while (azimuthAngle < -180f) azimuthAngle += 360f;
			
			// Azimuth has just been wrapped into [-180, 180], which the sign test in UpdateView
			// relies on. Tilt is clamped to tiltAngleMinMax and moves opposite to upward mouse
			// motion.
			tiltAngle = Mathf.Clamp(tiltAngle + additionalRotation.y - (_storedMouseDelta.y / Screen.height) * rotationSpeed, tiltAngleMinMax.x, tiltAngleMinMax.y);
		}
	}
	
	void UpdateView()
	{
		if (azimuthAngle >= 0)
		{
			// ler is 1 at azimuth 90, putting the focus fully at orbitMin, and falls to 0 at 0 or
			// 180; at 45 it is 0.5. The negative side mirrors this toward orbitMax.
			ler = 1f - Mathf.Abs(90f - azimuthAngle) / 90f;
			_orbitCenter = Vector3.Lerp(orbitCenter.position, orbitMin.position, ler);
		}
		else
		{
			ler = 1f - Mathf.Abs(-90f - azimuthAngle) / 90f;
			_orbitCenter = Vector3.Lerp(orbitCenter.position, orbitMax.position, ler);
		}
		
		// Zooming out pulls the focus back to orbitCenter. Vector3.Lerp clamps its factor, so with
		// the default range (1, 5) a distance of 3 keeps half the offset, and 5 or more removes
		// it.
		_orbitCenter = Vector3.Lerp(_orbitCenter, orbitCenter.position, (distance - centerDistanceEffectMinMax.x) / (centerDistanceEffectMinMax.y - centerDistanceEffectMinMax.x));
		
		// The pose is rebuilt from scratch: start at the focus facing +z, yaw about world up, tilt
		// about this component's own right axis, then back off by distance along the camera's
		// forward.
		view.transform.position = _orbitCenter;
		view.transform.rotation = Quaternion.LookRotation(Vector3.forward);
		view.transform.RotateAround(_orbitCenter, Vector3.up, azimuthAngle);
		view.transform.RotateAround(_orbitCenter, transform.right, tiltAngle);
		view.transform.Translate(0f, 0f, -distance);
		
		// If that leaves the camera below minHeight, it is lifted and re-aimed at the focus
		// instead of keeping its orbit angle.
		if (view.transform.position.y < minHeight)
		{
			Vector3 temp = view.transform.position;
			temp.y = minHeight;
			view.transform.position = temp;
			view.transform.LookAt(_orbitCenter);
		}
	}
}
