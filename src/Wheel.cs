using UnityEngine;

/// <summary>
/// A raycast suspension wheel. Each physics step it casts down, then applies spring, damping and
/// slip-dependent forward and sideways friction to the car's rigidbody at the hit point. Back-right
/// wheels of the local car also score air time and jumps.
/// </summary>
public class Wheel : MonoBehaviour {

	public WheelType wheelType;
	public Transform wheelGraphicTransform;

	public float mass = 1.0f;				// Mass of wheel (not used now, but could be in the future)
	public float wheelRadius = 0.25f;		// Radius of wheel
	public float suspensionRange = 0.27f;
	public float suspensionForce = 190.0f;	// Compression
	public float suspensionDamp = 40.0f;	// Bounce back
	public float compressionFrictionFactor = 0.7f;
	public float sidewaysFriction = 60.0f;	// Turning when being pressed by car
	public float sidewaysDamp = 20.0f;		// How fast turning stops when being pressed by car
	public float sidewaysSlipVelocity = 3.0f;	// How fast turning is after it looses friction with the ground and will slip
	public float sidewaysSlipForce = 20.0f;		// How fast it should switch to slip-shape
	public float sidewaysSlipFriction = 20.0f;	// Turning back when loosing friction with ground
	public float sidewaysStiffnessFactor = 0.3f;
	public float forwardFriction = 40.0f;
	public float forwardSlipVelocity = 7.0f;
	public float forwardSlipForce = 50.0f;
	public float forwardSlipFriction = 5.0f;
	public float forwardStiffnessFactor = 0.5f;
	public float frictionSmoothing = 1.0f;

	private RaycastHit hit;

	private Rigidbody parent;
	private float wheelCircumference;
	private float usedSideFriction;
	private float usedForwardFriction;
	private float sideSlip;
	private float forwardSlip;

	private Car car;
	public bool isLocalPlayer;

	public bool driven;
	public float speed;
	public bool brake;	// Public, so we can skidbrake
	public bool skidbrake;

	private bool trackHighscore;
	private float lastGroundTouch;

	private bool flying;
    private Vector3 lastGroundPos;
	private Vector3 lastPosition;

	private Chat chatScript;

	// My transform
	private Transform myTrans;


	// Particle for slip
	private Transform slipParticlePrefab;

	// Scoreboard
	private Scoreboard scoreBoard;

	/// <summary>
	/// This transform takes the graphic's parent and position, and the graphic becomes its child so
	/// it can be shifted along the suspension. wheelGraphicTransform must be assigned in the
	/// inspector.
	/// </summary>
	private void Awake () {

		// Get the rootparent
		parent = transform.root.GetComponentInChildren<Rigidbody>();

		// Calculate circumference
		wheelCircumference = wheelRadius * Mathf.PI * 2.0f;

		// Set my transform
		myTrans = transform;

		
		// Parent to graphical wheel
		myTrans.parent = wheelGraphicTransform.parent;
		
		// Set the same local position
		myTrans.localPosition = wheelGraphicTransform.localPosition;
		
		// Get the car
		car = myTrans.root.GetComponent<Car>();
		
		// Parent the graphical to raycastcollider
		wheelGraphicTransform.parent = myTrans;
		
		// Create a wheel raycast collider
		GameObject newWheelCollider = new GameObject("WheelRaycastCollider");
		
		// Get the transform
		var newWheelColliderTransform = newWheelCollider.transform;
		
		// Parent it
		newWheelColliderTransform.parent = myTrans;
		
		// Set its position to the same of the wheel graphics
		// Position it correct
		newWheelColliderTransform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		// The two 180 degree turns below depend on wheel side and on the graphic parent's yaw, so
		// the collider faces the same way on every wheel.
		newWheelColliderTransform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f); // (HAS TO!) Kolla ALLTID ner

		
		// Cars facing different direction handling
		
		// Needs on right side fix (make it look at front)
		if(wheelGraphicTransform.parent.localEulerAngles.y == 0) {
						
			// Set direction
			if(wheelType == WheelType.FrontRight || wheelType == WheelType.BackRight) {
				newWheelColliderTransform.localEulerAngles+= new Vector3(0, 180, 0);
			}
			
		}
			
		
		// Set direction
		if(wheelType == WheelType.FrontRight || wheelType == WheelType.BackLeft) {
			newWheelColliderTransform.localEulerAngles+= new Vector3(0, 180, 0);
		}
		
		
		// Set scale
		newWheelColliderTransform.localScale = new Vector3(1, 1, 1);
		
		// Then add a wheelcollider
		var wheelCollider = newWheelCollider.AddComponent<WheelCollider>();
		
		// Match radius
		wheelCollider.radius = wheelRadius;
		
		
		
		// Track highscore on this wheel
		if(wheelType == WheelType.BackRight) {
			// Only one wheel tracks score, so each landing is counted once.
			trackHighscore =true;
		}
		
		// Don't continue if in mainmenu
		if(Application.loadedLevel <= 1) { return; }
		
	}

	void Start () {

		// Get scoreboard
		scoreBoard = Scoreboard.SP;

		// Are we a local player?
		isLocalPlayer = car.playerCar;

	}
	
	/// <summary>
	/// Ignores status and always clears the flag.
	/// </summary>
	public void SetFlying (bool status) {		
		flying = false;
	}
	
	public bool IsFlying () {
		return flying;		
	}
	
	/// <summary>
	/// Hits on objects named "GAP", on checkpoints and on the car's own hierarchy count as no
	/// ground. Jump pits and trigger gates therefore leave the wheel flying.
	/// </summary>
	void FixedUpdate () {
		
		// Create direction vector
		Vector3 direction = myTrans.TransformDirection(Vector3.down);
		
		// Raycast to the ground, break if hit null
		if(Physics.Raycast(myTrans.position, direction, out hit, suspensionRange+wheelRadius) && hit.collider.name != "GAP" && hit.collider.tag != "Checkpoint" && hit.collider.transform.root != myTrans.root) {
			

			// Check Score for local player
			if(isLocalPlayer && trackHighscore) {
					
				// Track air-time
				if(flying) {
					
					// Set to not flying
					flying = false;
					
					// Get the highest, but max 30
					var airTime = Mathf.Floor((Time.time-lastGroundTouch)*100.0f)/100.0f;
					
					// If more than 2 seconds
					if(airTime > 2 && airTime < 30) {
													
						// Give score
						scoreBoard.AddScore((int)airTime*10);
						
						// New besttime!
						if(Scoreboard.bestAirTime < airTime && airTime > 2.0f) {
															
							// Set it
							Scoreboard.bestAirTime = airTime;
							
							// Message
							StartCoroutine(scoreBoard.NewScoreMessage(Language.Get("SCORE_NEWBESTAIRTIME").Replace("${X}", airTime+""), 3.0f));
															
						} else if(airTime > 4.0f) {
							
							// Message for good airtime
							StartCoroutine(scoreBoard.NewScoreMessage(Language.Get("SCORE_AIRTIME").Replace("${X}", airTime+""), 3.0f));
			
						}
						
						// Set the lasttime
						Scoreboard.lastAirTime = airTime;
						
						
						
						// Jumplength
						var jumpLength = Mathf.Floor(Vector3.Distance(myTrans.position, lastGroundPos)*100.0f)/100.0f;
											
						// Give score
						scoreBoard.AddScore((int)(jumpLength*0.5f));
																				
						// New best jump?
						if(Scoreboard.bestJump < jumpLength && jumpLength > 50.0f) {
																																		
							// Set it
							Scoreboard.bestJump = jumpLength;
							
							// Message
							StartCoroutine(scoreBoard.NewScoreMessage(Language.Get("SCORE_NEWBESTJUMP").Replace("${X}", jumpLength+""), 3.0f));
			
						} else if(jumpLength >= 50.0f) {
							
							// Message
							StartCoroutine(scoreBoard.NewScoreMessage(Language.Get("SCORE_JUMP").Replace("${X}", jumpLength+""), 3.0f));
			
						}
						
						// Set the lasttime
						Scoreboard.lastJump = jumpLength;
						
						
					}
																	
				// Any slipping?
				} else if(sideSlip > 2.0f || forwardSlip >= 0.2f) {
					
					// Play slip sound
					if(!audio.isPlaying) {
						audio.Play();
					}
					
				} else {
					
					// Stop slip sound
					audio.Stop();
					
				}
				
			}

			// A wheel on the ground is not flying; Car reads this on the front-left wheel.
			flying = false;
				
			// Too high?
			if(slipParticlePrefab != null && sideSlip >= 2.5f && QualitySettings.currentLevel >= QualityLevel.Good) {
				
				// Instantiate
				Instantiate(slipParticlePrefab, hit.point, Quaternion.identity);
				
			}
			
			// Collider found - external force vector
			Vector3 pointVelocity = parent.GetPointVelocity(hit.point);
			
			// Calculate the wheel force based on raycast
			float relative = Mathf.Lerp(1.0f, 0.0f, hit.distance / (suspensionRange + wheelRadius));

			// Get the wheel force by net spring and damping forces
			Vector3 wheelForce = (-direction) * relative * suspensionForce;
			
			// Get the velocity the wheel is experiencing
			Vector3 nVel = base.transform.InverseTransformDirection(pointVelocity);
			// Only the velocity along the wheel's up axis is kept, so the damping resists
			// compression speed alone.
			nVel.z = nVel.x = 0.0f;
			
			// Get the wheel damp by the damp of that velocity
			Vector3 wheelDamp = base.transform.TransformDirection(nVel) * -suspensionDamp;
			
			// Dirty fix
			if(float.IsNaN(speed)) {
				speed = 0.0f;
			}
						
			// Forward slip (difference from feed speed and current speed, basically)
			float forwardSlipSpeed = base.transform.InverseTransformDirection(pointVelocity).z - speed;

			// Calculate friction based on amount of slip
			float friction = Mathf.Lerp (forwardFriction, forwardSlipFriction, forwardSlip * forwardSlip);

			// Friction loss due to compression
			friction = Mathf.Lerp(friction, friction * relative * 1.0f, compressionFrictionFactor);

			// Smooth friction over time
			if(frictionSmoothing>0.0f) {
				// Moves a fraction fixedDeltaTime/frictionSmoothing towards the target per step,
				// so with 0.02 and 1.0 it takes about 50 steps to mostly settle.
				usedForwardFriction = Mathf.Lerp (usedForwardFriction, friction, Time.fixedDeltaTime / frictionSmoothing);				
			} else {
				usedForwardFriction = friction;				
			}
			
			// Forward friction due to slip
			Vector3 forwardFrictionForce = myTrans.TransformDirection(new Vector3(0, 0, -forwardSlipSpeed)) * usedForwardFriction;		
	
			// Compute the forwards stiffness based on slip
			forwardSlip = Mathf.Lerp(forwardFrictionForce.magnitude / forwardSlipForce, forwardSlipSpeed / forwardSlipVelocity, forwardStiffnessFactor);
			
			
			// Sideways slip angle
			float sideSlipAngle = base.transform.InverseTransformDirection(pointVelocity).x;
			
			// Calculate friction viability based on slip angle
			float sideFriction = Mathf.Lerp(sidewaysFriction, sidewaysSlipFriction, sideSlip * sideSlip);
			
			// Friction is loss due to compression
			sideFriction = Mathf.Lerp(sideFriction, sideFriction * relative * 1.0f, compressionFrictionFactor);
			
			// Smooth friction over time
			if(frictionSmoothing>0.0f) {
				usedSideFriction = Mathf.Lerp (usedSideFriction, sideFriction, Time.fixedDeltaTime / frictionSmoothing);				
			} else {
				usedSideFriction = sideFriction;				
			}
						
			// Sideways friction forces
			Vector3 sidewaysFrictionForce = myTrans.TransformDirection(new Vector3(-sideSlipAngle, 0, 0)) * usedSideFriction;

			// Compute the sideways stiffness based on slip
			sideSlip = Mathf.Lerp(sidewaysFrictionForce.magnitude / sidewaysSlipForce, sideSlipAngle / sidewaysSlipVelocity, sidewaysStiffnessFactor);
			
			// Sideways damping forces - velocity
			nVel = base.transform.InverseTransformDirection( pointVelocity );
			nVel.z = nVel.y = 0.0f;
			
			Vector3 sidewaysDampForce = base.transform.TransformDirection( nVel ) * -sidewaysDamp;
						
			// End of calcs. Add force on wheel
			parent.AddForceAtPosition((wheelForce) + wheelDamp + forwardFrictionForce + sidewaysFrictionForce + sidewaysDampForce, hit.point);
			
			// Set rotation momentum before
			if(driven) {
				
				// Put force on to a motor
				car.AddForceOnMotor((forwardSlipSpeed*usedForwardFriction*Time.fixedDeltaTime));
								
			} else {
				
				// Add to momentum
				speed += forwardSlipSpeed;				
			
			}
			
			
			// Calculate distance traveled in meters since last point
            float distanceSinceLastHit = Mathf.Clamp(hit.distance - wheelRadius, -0.0f, 0.25f);
			
			// Put wheel graphics at hit
			wheelGraphicTransform.localPosition = direction * distanceSinceLastHit;

            
            
		} else {

            // Get diff
            var diff = Vector3.Distance(myTrans.position, lastPosition);

            // Make sure we don't jump between
            if (!flying || diff <= 0.01f)
            {
                // We're no longer in contact with the ground
                lastGroundTouch = Time.time;
                // Take-off time and position are only refreshed while grounded or while nearly
                // still (moving 0.01 or less since the last step). A wheel in flight keeps its
                // take-off point.
                lastGroundPos = myTrans.position;
            }

			// Lost ground
			if(!flying) {
				flying = true;
			}
	
			lastPosition = myTrans.position;
		
			

		}
		
		
		// Put it simply, the wheel spins with a speed on the axle
		wheelGraphicTransform.Rotate(-360.0f * (speed/wheelCircumference) * Time.fixedDeltaTime, 0f, 0f);


	}


}
