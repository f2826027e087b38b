using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Scores drifting for the player's car once per physics step. Points build up in partialPoints
/// while a drift lasts, are multiplied by driftComboFactor, and are added to totalPoints when the
/// drift stops. The class also tracks the best-drift records, the proximity bonus and the
/// slow-motion effect.
/// </summary>
public class PointsManager : MonoBehaviour
{
	public UILabel 		totalPointsLabel;					// reference to the label used to show how many point the player has made
	public UILabel 		partialPointsLabel;				// reference to the label used to show how many point the player is making

	public UILabel 		driftAngleLabel;					// reference to the label used to show the drift anfle

	/// <summary>
	/// ObscuredInt keeps its value hidden in memory. Arithmetic goes through int conversion and the
	/// result is assigned back.
	/// </summary>
	[HideInInspector]
	public ObscuredInt 	totalPoints  = 0;

	public Transform 	proximityArrowFront;				// reference to the arrow which appear when the player is getting close to an obstacle while he is drifting
	public Transform 	proximityArrowRear;				// reference to the arrow which appear when the player is getting close to an obstacle while he is drifting

	private Rigidbody 	body;								// used to compute the drift angle

	private CarDynamics carDynamics;							// reference to the CarDynamics instance
	private Drivetrain 	drivetrain;							// reference to the Drivetrain instance
	private Arcader 	arcader;							// reference to the Arcader instance
	private WrongDirectionChecker wrongDirectionChecker;			// reference to the WrongDirectionChecker instance

    private PersistentData persistentData;
	
	public  float 		speedFactor;						// the faster the player goes, the more points he gets
	public  float 		driftAngleFactor;					// the higher is the drift angle, the more point the player gets
	public  float 		driftTimeFactor;					// the longer the player drifts, the more point he gets
	public  float 		totalFactor;						// the total factor

	public 	int			partialPoints;						// the player's partial points
	public 	int			oldPartialPoints;					// last frame's partial points
	public 	int			deltaPoints;						// oldPartialPoints - partialPoints
	private float		tmpPartialPoints;					// like partalPoints but iterated point by point
	public ObscuredInt 	driftComboFactor = 1;				// the more pieces of partial points the player gets withour pause, the more this value will increase
	
	public  bool		isDrifting;							// flag indicating the player is drifting

	private bool		driftCombo;							// flag indicating the player is making a drift combo

	public  float 		driftAngle;							// the drift angle

	public 	float		driftTime;
	
	public 	float   	bestDriftAngle;						// best drift angle record
	public 	float 		bestDriftTime;						// best drift time record
	public 	float 		bestDriftSpeed;						// best drift speed record
	public 	float 		bestProximity;						// best proximity record
	public	int			bestCombo;							// best combo record

	public 	int 		proximityFactor = 1;				// the closer the player gets to an obstacle, the more the factor is increased
	public 	float 		driftTimer;						// timer used to pause partial points (total points will be increased by the partial amout of points the player has made and will be reset to zero)
    public 	float 		partialTime2;						// timer used to save de bestDriftAngle (if the partalTime2 reach 0.25 seconds, the new bestDriftAngle will be saved)	
	public 	float 		collisionTimer;					// a partial points loss timer. When reach 2 seconds, partialPointLosses will be set to 0
	public 	float 		proximityTimer;					// a timer used to detect how much is the player close to an obstacole

	public 	float		maximumDistanceForProximity = 0.5f;// magnitude of the ray casted be to detect if the player is close to an obstacole

	private bool		proximityRear; 					// flag indicating if the player is close to an obstacle behind
	private bool		proximityFront;					// flag indicating if the player is close to an obstacle in front
	private bool 		onCollisionStay;						// flag indicating the player is stopped and colliding
     
	[HideInInspector]
	public  bool 		calcPoints = true;					// flag indicating that the player can gets points. For example it is false during the start counter animation or when the meteor destroy the player's car 

	private Transform	myTransform;						// reference to a cached transform
	
	private RaycastHit 	hit; 								// raycast hit
	private int 		layerMask;							// layerMask used by the raycats during proximity detection
	public float 		hitDistance;						// used to store record if collider was hit
	
	private GameObject 	boundPositionRearLeft;			// GameObject that represent the max left rear point of the player's car 
	private GameObject 	boundPositionRearRight;			// GameObject that represent the max right rear point of the player's car 
	private GameObject 	boundPositionFrontLeft;			// GameObject that represent the max left front point of the player's car 
	private GameObject 	boundPositionFrontRight;			// GameObject that represent the max right front point of the player's car 

	private Vector3		boundPositionRear;					// position used to throw the proximity ray
	private Vector3		boundPositionFront;				// position used to throw the proximity ray

	private Quaternion 	quat;								// the quat used to calculate the cast direction for the proximity raycast
	private Vector3		castDirectionRear;					// direction of the raycast 
	private Vector3		castDirectionFront;					// direction of the raycast

	public	int[]		powOf2;

	private bool		collision;	

	public  bool		raceEnded;							// is race ended?
    public bool comboUpdated;
    private ParticleSystem slowdownParticles;	// slowdown effect particles

    // new best
    public  bool        newBest;
    public  float       newBestCounter;
    public  string      newBestText;

    public bool pointsCalcEnabled;
	
	/// <summary>
	/// FixedUpdate uses drivetrain, carDynamics, wrongDirectionChecker and persistentData without
	/// null checks, so these must exist when the scene starts.
	/// </summary>
	private void Start ()																		
	{
        persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;

		body			=	GetComponent<Rigidbody>();											// used to compute the drift angle with no arcader
		
		carDynamics		=	GetComponent<CarDynamics>();										// reference to the CarDynamics instance of the player
        drivetrain      =   GetComponent<Drivetrain>();                                        // reference to the Drivetrain instance of the player
		arcader   		=	GetComponent<Arcader>();											// reference to the Arcader instance 

        wrongDirectionChecker = GetComponent<WrongDirectionChecker>();                              
	    // Needs a camera tagged MainCamera. The first ParticleSystem found under it becomes the
	    // slow-motion effect.
	    slowdownParticles = Camera.main.gameObject.GetComponentInChildren<ParticleSystem>();
		myTransform		=	transform;															// cached transform for speed 
		
		// The shift binds before the OR. The inverted mask hits every layer except the car's own
		// layer and "Ignore Raycast", so the proximity rays never hit the car itself.
		layerMask	=	1 << gameObject.layer |									// It casts rays to everything except the specified GameObject
						1 << LayerMask.NameToLayer("Ignore Raycast");			// and objects on layer "Ignore Raycast" 
		layerMask = ~layerMask;

        if (totalPointsLabel != null) {
            totalPointsLabel.text = "0 points";
        }
		
		Vector3 	euler = 	myTransform.eulerAngles;										// euler analges temporary store
		// A rotated car yields a larger world-space box, which would push the ray origins outward.
		// Zeroing the rotation first keeps the bounds tight.
		myTransform.eulerAngles	=	new Vector3(0, 0, 0);													// reset to zero the angles of the player's car to prevent a wrong bounds calclutation

		Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
		Collider[] colliders = GetComponentsInChildren<Collider>();
		// With one collider it uses that one; with several it always uses the second.
		if (colliders.Length == 1) {
			bounds = GetComponentsInChildren<Collider>()[0].bounds;									// computes the bounds for the whole player's car
		}
		else {
			bounds = GetComponentsInChildren<Collider>()[1].bounds;
		}
		
		// The corner at 95% of the extents toward the minimum sits just inside the hull. The four
		// ray origins mirror it by negating x for the other side and z for the other end. Each
		// origin is raised by half the box height.
		Vector3	localBounds = myTransform.InverseTransformPoint( bounds.center - bounds.extents * 0.95f);	// bounds in localspace
		
		// GameObject.Find searches the whole scene. An object already named this way is reused as
		// is, without reparenting or repositioning.
		boundPositionRearLeft = GameObject.Find("boundPositionRearLeft");								// tries to find the boundl position object in the scene
		if (boundPositionRearLeft == null) {
			boundPositionRearLeft = new GameObject("boundPositionRearLeft");						// if it does not exist, create a new one...
			boundPositionRearLeft.transform.parent = myTransform;								// ...and set the transform parent	
			boundPositionRearLeft.transform.localPosition = new Vector3(localBounds.x, localBounds.y + bounds.extents.y * 0.5f, localBounds.z); // ...set the position of the proximity raycast
		}
		boundPositionRearRight = GameObject.Find("boundPositionRearRight");							// tries to find the boundl position object in the scene
		if (boundPositionRearRight == null) {
			boundPositionRearRight = new GameObject("boundPositionRearRight");						// if it does not exist, create a new one...
			boundPositionRearRight.transform.parent = myTransform;								// ...and set the transform parent
			boundPositionRearRight.transform.localPosition = new Vector3(-localBounds.x, localBounds.y + bounds.extents.y * 0.5f, localBounds.z); // ...set the position of the proximity raycast
		}

		boundPositionFrontLeft = GameObject.Find("boundPositionFrontLeft");							// tries to find the boundl position object in the scene
		if (boundPositionFrontLeft == null) {
			boundPositionFrontLeft		=	new GameObject("boundPositionFrontLeft");				// if it does not exist, create a new one...
			boundPositionFrontLeft.transform.parent = myTransform;								// ...and set the transform parent	
			boundPositionFrontLeft.transform.localPosition = new Vector3(-localBounds.x, localBounds.y + bounds.extents.y * 0.5f, -localBounds.z); // ...set the position of the proximity raycast
		}
		boundPositionFrontRight = GameObject.Find("boundPositionFrontRight");							// tries to find the boundl position object in the scene
		if (boundPositionFrontRight == null) {
			boundPositionFrontRight	=	new GameObject("boundPositionFrontRight");				// if it does not exist, create a new one...
			boundPositionFrontRight.transform.parent = myTransform;								// ...and set the transform parent	
			boundPositionFrontRight.transform.localPosition = new Vector3(localBounds.x, localBounds.y + bounds.extents.y * 0.5f, -localBounds.z); // ...set the position of the proximity raycast
		}
		
		myTransform.eulerAngles	=	euler;													// restore the angles
		driftAngle = 0;
		
		// Holds entries 2^0 to 2^16. Callers must keep the index in 0..16; the combo check clamps
		// it with Mathf.Min.
		powOf2 = new int[17];	// create the 2^x lookup table
		for (int i = 0; i <= 16; i++) powOf2[i] = (int)Mathf.Pow(2, i);
	}
	
	private int PowOf2 (int power)
	{
		// return the precalculated table value
		return powOf2[power];
	}
	
	
	/// <summary>
	/// Computes the drift angle and partial points before checking track and direction. When off
	/// track or going the wrong way, the else branch discards them.
	/// </summary>
	private void FixedUpdate ()																		
	{
		// drift angle
		if (arcader != null) {
			driftAngle = arcader.angleY;
		}
		else {
			// Vector3.Angle has no sign and lies in 0..180. The side used for the ray comes from
			// carController.sign instead.
			driftAngle = Vector3.Angle(body.velocity, body.transform.forward);						// a classic compute of a drift angle
		}

		// A zero angle makes totalFactor zero, which the code below treats as the drift having
		// ended.
		if (driftAngle < 5 || driftAngle > 140 || drivetrain.velo < 5) {							// detect the drift angle only between 5 and 140 degree, if the car is going faster of 5 kmh
			driftAngle = 0;
		}

		driftAngleFactor= driftAngle * 0.1f ;
		speedFactor = drivetrain.velo * 0.1f ;
		// Below speedFactor 1 (velo under 10) the time bonus is left out. Example: angle 30, velo
		// 20, driftTimeFactor 1.5, proximity 1 gives 3 * 2 * 1.5 * 1 = 9 points this step.
		if(speedFactor < 1) {
			totalFactor = driftAngleFactor * speedFactor * proximityFactor;	
			}
		else {
			totalFactor = driftAngleFactor * speedFactor * driftTimeFactor * proximityFactor;	
			}
		
		oldPartialPoints = partialPoints;
		partialPoints = partialPoints + Mathf.RoundToInt(totalFactor);		
		deltaPoints = partialPoints - oldPartialPoints;

		// calc points, update hud points, show partial points and so on
		if(!wrongDirectionChecker.wrongDirection && !carDynamics.allWheelsOutOfTrack && pointsCalcEnabled) {											
			
			string proximityText = string.Empty;
			
			if(proximityFactor > 1) {
                string distance;
                if (persistentData.UnitKmh) {
                    // hitDistance * 1000 is shown as millimetres and * 39.37 as inches. Example:
                    // 0.25 shows as "250 mm" or "9.84 inches".
                    distance = Mathf.Round(hitDistance * 1000.0f) + " mm";
                }
                else {
                    distance = RoundTo(hitDistance * 39.37f, 2) + " inches";
                }

                proximityText = "Proximity factor x" + proximityFactor + " (Distance " + distance + ")";
            }

			if (partialPointsLabel != null) {
			
				if(!raceEnded) {
				
                    // tmpPartialPoints is set only by a collision. It stays on screen until
                    // collisionTimer passes 2 seconds.
                    if (tmpPartialPoints != 0f && collision) {                                     // partial points are lost due to a collision
                        partialPointsLabel.text = "\nPoints Lost!" + "\n" + tmpPartialPoints;
                    }
                    else if (driftCombo) {          
                        // text with the partial point, wordy "drift combo" and the drift combo factor multiplier
                        partialPointsLabel.text = proximityText + "\nDrift Combo " + "x" + driftComboFactor + "\n";

                        if (partialPoints != 0) {                                                               
                            partialPointsLabel.text = partialPointsLabel.text + partialPoints;
                        }
                    }
                    else if (partialPoints != 0) {  
                        // text with the partial point
                        partialPointsLabel.text = "\n\n" + partialPoints;
                    }
                    else {              
                        partialPointsLabel.text = string.Empty;                        // reset the partial point label
                    }
                }
				else {
                	partialPointsLabel.text = string.Empty;                        
				}
			}
			
            if (driftAngleLabel != null) {
                driftAngleLabel.text = "drift angle: " + Mathf.Round(driftAngle);
            }

            // A non-zero factor means the drift goes on this step. Reaching 0.5 seconds without
            // one ends isDrifting; reaching 1 second ends the combo.
            if (totalFactor != 0f && !raceEnded) {                                                       
                isDrifting = true;                              
                driftCombo = true;                              // drift combo
                driftTimer = 0f;                                // reset the timer used to pause measures (partial pionts)

                driftTimeFactor += Time.deltaTime;              // the more the player is drifting, the more points he gets

                if (partialPoints > 0) {                                                                    // if there are new points...
                    // The combo goes from 1 to 2 once per drift, when partialPoints enters
                    // 1000..2000. comboUpdated stops it from repeating until the drift stops.
                    if (partialPoints > 1 * 1000 && partialPoints < 2 * 1000 && !comboUpdated) {
                        driftComboFactor = ((int)driftComboFactor + 1); // ...increase the drif combo factor
                        comboUpdated = true;
                    }
                    else if (partialPoints > 1 * 1000 * PowOf2(Mathf.Min(driftComboFactor - 1, 16))) {
                        driftComboFactor = ((int)driftComboFactor + 1); // ...increase the drif combo factor
                    }

                    if (bestCombo < driftComboFactor) {                                                 // if we record a new score...
                        bestCombo = driftComboFactor;                                                       // ...save it
                    }
                }
            }
            else {
                comboUpdated = false;

                // Resetting to 1 makes the time bonus start at 1 and grow by deltaTime per step.
                // After two seconds of drifting it is about 3.
                driftTimeFactor = 1f;                                                       // ...otherwise turn off this functionality
                if (calcPoints) {
                    // This runs on every step without a drift, but partialPoints is zeroed just
                    // after, so each drift is added only once. If calcPoints is false, the points
                    // are thrown away rather than kept.
                    totalPoints = totalPoints + (partialPoints * driftComboFactor);                         // ...add the partial points to the total points
                }
				                        
                if (totalPointsLabel != null && calcPoints) {
					totalPointsLabel.text = totalPoints + " points";                                        // update the HUD with the new points
                }

                partialPoints = 0;                                                          // reset the partial points

                driftTimer = driftTimer + Time.deltaTime;                                   // if the player stops to drift, increase the drift timer
                if (driftTimer > 0.5f) {
                    isDrifting = false;
                }
                // A gap shorter than one second keeps the combo going into the next drift.
                // Resetting the timer makes the next gap count from zero.
                if (driftTimer > 1f) {                                                      // see reset description in the previous paragraph
                    driftTimer = 0;
					
                    driftComboFactor = 1;                                                           // reset the drift combo factor
                    driftCombo = false;
                }
            }

            // calc the drift time
            if (isDrifting && !raceEnded) {
                driftTime += Time.deltaTime;                // increase the drift timer

                // save the time record if reached
                if (bestDriftTime < driftTime) {                                                        // if we record a new driftTime
                    bestDriftTime = driftTime;                                                          // save it
                }

                // save the drift speed record if reached
                if (bestDriftSpeed < drivetrain.velo * 3.6f) {                                          // if we record a new drift speed
                    bestDriftSpeed = drivetrain.velo * 3.6f;                                            // save it
                }
   
                // save the drift angle record if reached
                if (bestDriftAngle < driftAngle) {                                                      // if we record a new driftAngle
                    // The time counts only while the current angle beats the record. It is not
                    // cleared when the angle drops back, so 0.25 seconds spread over several steps
                    // is enough to save a record.
                    partialTime2 = partialTime2 + Time.deltaTime;
                    if (partialTime2 > 0.25f) {
                        bestDriftAngle = driftAngle;                                                        // save it
                        partialTime2 = 0;
                    }
                }
            }
            else {
                driftTime = 0f;
            }

            // partial points loss management
            if(collision) {                                                             // if collision ocurr...
                collisionTimer += Time.deltaTime;                                       // ...increase the collisionTimer
                }
            // This timer advances only inside the on-track branch. Off-track time does not shorten
            // the "Points Lost" display.
            if(collisionTimer > 2) {                                                    // if the collisionTimer reach 2 seconds...
                collision = false;                                                      // ...reset the collision flag
                collisionTimer = 0;                                                     // ...set the collisionTimer to zero
                tmpPartialPoints = 0;                                                   // ...reset the points count
            }

            // Raycast on the body side of the car to detect proximity with Vehicles
            hitDistance = 0f;                                                       // ray hit

			// The factor is recomputed from scratch every step. It stays above 1 only while a ray
			// keeps hitting.
			proximityFactor = 1;
			// chose the card parte used to the cast based on the drift angle (negative or positive)
			float	aSign = carDynamics.carController.sign;
			
			// A zero sign is treated as positive, so the left-side origins are used.
			if(aSign == 0) { aSign = 1f; }
			if(aSign > 0) {
				boundPositionRear = boundPositionRearLeft.transform.position;
				boundPositionFront = boundPositionFrontLeft.transform.position;
				// At zero drift angle the ray points straight out from the side of the car. As the
				// angle grows, the ray turns toward the direction of travel.
				quat = Quaternion.AngleAxis(90 - driftAngle, myTransform.up);						// compute a quaternion used to direct the raycast
			}
			else {
				boundPositionRear = boundPositionRearRight.transform.position;
				boundPositionFront = boundPositionFrontRight.transform.position;
				quat = Quaternion.AngleAxis(driftAngle - 90, myTransform.up);						// compute a quaternion used to direct the raycast
			}

			castDirectionRear = quat * -myTransform.forward;										// calc the direction of raycast
			castDirectionFront = quat * myTransform.forward;										// calc the direction of raycast

            Debug.DrawRay(boundPositionRear, castDirectionRear * maximumDistanceForProximity);
            Debug.DrawRay(boundPositionFront, castDirectionFront * maximumDistanceForProximity);
            
			proximityRear = proximityFront = false;
			
			// The front ray is cast only when the rear one misses. `hit` then holds whichever ray
			// hit.
			if (Physics.Raycast(boundPositionRear, castDirectionRear, out hit, maximumDistanceForProximity, layerMask)) {	// determine if the player is close to an object (behind)
				proximityRear = true;
			}
			else if (Physics.Raycast(boundPositionFront, castDirectionFront, out hit, maximumDistanceForProximity, layerMask)) {	// determine if the player is close to an object (in front)
				proximityFront = true;
			}
  
            if ((proximityRear || proximityFront) && !carDynamics.OneWheelOnAir()) {                   // we can use the proximity only of all the wheels are on the ground
                if (proximityRear) {
                    Debug.DrawLine(boundPositionRear, hit.point, Color.green);                          // display the ray hit
                }
                else {
                    Debug.DrawLine(boundPositionFront, hit.point, Color.green);                          // display the ray hit
                }

                hitDistance = hit.distance;

                // The bonus needs a real drift, points already building up, and no recent or
                // ongoing contact. Otherwise proximityTimer keeps its value but does not grow.
                if (driftAngle > 10 && partialPoints != 0 && !collision && !onCollisionStay) {
                    proximityTimer += Time.deltaTime;                                                      // accumulated time while the player car is close the an obstacle

                    // The car must stay close for more than 0.25 seconds before the bonus and the
                    // arrows appear.
                    if (proximityTimer > 0.25f) {
                        if (slowdownParticles != null && persistentData.slowMotionEffect) {
                            slowdownParticles.Play();
                        }

                        // proximity arrow
                        if (proximityArrowRear != null && proximityRear) {
                            proximityArrowRear.gameObject.SetActive(true);                                          // enable the object
                            proximityArrowRear.position = boundPositionRear;                                          // ...set the position...
                            proximityArrowRear.localEulerAngles =
                                new Vector3(proximityArrowRear.localEulerAngles.x,
                                    (90 - driftAngle) * aSign,
                                    proximityArrowRear.localEulerAngles.z);                     // ...set the rotation...
                            proximityArrowRear.localScale = new Vector3(1, 1, hitDistance);                         // ...and the scale
                        }

                        if (proximityArrowFront != null && proximityFront) {
                            proximityArrowFront.gameObject.SetActive(true);                                          // enable the object
                            proximityArrowFront.position = boundPositionFront;                                          // ...set the position...
                            proximityArrowFront.localEulerAngles =
                                new Vector3(proximityArrowFront.localEulerAngles.x,
                                    (90 - driftAngle) * aSign,
                                    proximityArrowFront.localEulerAngles.z);                     // ...set the rotation...
                            proximityArrowFront.localScale = new Vector3(1, 1, hitDistance);                         // ...and the scale
                        }

                        // A bestProximity of zero means no record yet.
                        if (bestProximity > hitDistance || bestProximity == 0) {                                                // if we record a new score...
                            bestProximity = hitDistance;                                                       // ...save it
                        }

                        // Example: hitDistance 0.3 gives ceil(3.33) = 4, so the factor is 8. At
                        // the 0.5 maximum the factor is 4, and it is capped at 50.
                        proximityFactor = (Mathf.CeilToInt(1f / hitDistance)) * 2;                                 // calc the proximity factor
                        if (proximityFactor > 50) proximityFactor = 50;
                    }
                }
            }
            else {
                proximityTimer = 0f;

                // proximity arrow off
                if (proximityArrowRear != null) {
                    proximityArrowRear.gameObject.SetActive(false);
                }
                if (proximityArrowFront != null) {
                    proximityArrowFront.gameObject.SetActive(false);
                }
                if (slowdownParticles != null && persistentData.slowMotionEffect) {
                    slowdownParticles.Stop();
                }
            }

            // Holding F1 forces the slow-down. timeScale moves by 5 * deltaTime per step toward
            // 0.5 or back toward 1.
            if ((proximityFactor > 1 && persistentData.slowMotionEffect) || Input.GetKey(KeyCode.F1)) {                                                                       // we have proximity...
                if (Time.timeScale > 0.5f) {
                    Time.timeScale -= 5.0f * Time.deltaTime;
                }
            }
            else {
                if (Time.timeScale < 1.0f) {
                    Time.timeScale += 5.0f * Time.deltaTime;
                }
            }
		}
		// off-track or in wrong direction
		else {
			// The partial points are dropped without being added to totalPoints.
			partialPoints = 0;
			driftComboFactor = 1;                                                           // reset the drift combo factor
			driftTimeFactor = 1f;				
			
			if(partialPointsLabel != null) { 
				if(wrongDirectionChecker.wrongDirection) {
					partialPointsLabel.text = string.Empty;                        // reset the partial point label
				}
				else if(carDynamics.allWheelsOutOfTrack) {                  // if off-track...
					partialPointsLabel.text = "Off-Track";                 // ...show an off-track message
				}
			}
		}

        // manage the "new best" special appearing if needed
        if (newBest && newBestCounter <= 3f) {                          // new best ;-)
            if (partialPointsLabel != null) {
                partialPointsLabel.text = newBestText;
            }

            if (newBestCounter != -1f) {
                newBestCounter += Time.deltaTime;
            }
        }
	}
	
	// collision!
	private void OnCollisionEnter (Collision collInfo)
	{
		// Only the approach speed along the first contact normal counts. Grazing or resting
		// contacts at 1 or less are ignored.
		if(Mathf.Abs(Vector3.Dot(collInfo.contacts[0].normal, collInfo.relativeVelocity)) > 1f) {						// if the objects are striking
			if(partialPoints != 0 && !collision) {				
				// Example: 500 points * combo 3 * proximity 4 shows 6000 lost. Further hits while
				// collision is set keep that first figure.
				tmpPartialPoints = partialPoints * Mathf.Max((int)driftComboFactor ,1) * proximityFactor;									// partial points lost!
			}

			driftCombo = false;                                                             // we don't have any more drift combo
			driftComboFactor = 1;                                                           // reset the drift combo factor
			proximityFactor = 1;

			partialPoints = 0;                                                              // reset the points count
			driftTime = 0f;

			// Restores normal speed at once, unless F1 is holding the slow-down.
			if(!Input.GetKey(KeyCode.F1)) Time.timeScale = 1f;

			collision = true;
		}
    }

    /// <summary>
    /// onCollisionStay blocks the proximity bonus while the car touches anything.
    /// </summary>
    private void OnCollisionStay()
    {
        onCollisionStay = true;
    }

    private void OnCollisionExit()
    {
        onCollisionStay = false;
    }

    // rounds a float with precision
    private float RoundTo(float value, int precision)
    {
        // Example: RoundTo(3.14159, 2) scales by 100 to 314.159, rounds to 314 and returns 3.14. A
        // precision of 0 is a plain round.
        int temp = 1;
        for (int i = 1; i <= precision; i++) {
            temp = temp * 10;
        }

        return (Mathf.Round(value * temp) / temp);
    }
}
