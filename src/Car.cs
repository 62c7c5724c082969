/*
 * Drives a four-wheel car from touch zones, on-screen buttons or keyboard axes, and scores flips,
 * gaps and loopings for the local player. Awake strips the car down on levels 0 and 1. On other
 * levels it finds the four Wheel children and marks the driven ones. SetIsLocalPlayer(true) must
 * run before FixedUpdate, because FixedUpdate uses the camera script it binds. FixedUpdate turns
 * input into steeringInput and motorInput, spends or refills boost, and feeds a simulated
 * motorSpeed to the driven wheels. Update uses the front-left wheel's flying state to add up
 * rotation in the air and award points on landing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Car : MonoBehaviour {
	// These two kinds of cameras are predefined.  You can use different values or add new CameraModes
	public CameraMode[] cameraModes;

	// Wheel drive and steering variables
	public bool frontWheelSteering = false;	// Defines if the front wheel are steering wheels
	public bool rearWheelSteering  = false; // Defines if the rear wheel are steering wheels
	public bool playerCar = false; // Defines if user controlled
	public bool frontWheelDrive = false;	// Set this to 'false' for rear wheel drive
	public bool rearWheelDrive  = false;	// Set this to 'true' for full wheel drive
	public float minSteeringAngle;			// The steering angle at the maximum speed
	public float maxSteeringAngle;			// The steering angle at the stop
	public float highSpeed;				// Speed where minSteeringAngle is reached.
	public float motorDrag;					// Slows you down if you touch the stick
	public float maxAcceleration;			// The motor acceleration at 0 speed
	public float maxMotorSpeed; 				// The max motor speed (but does not apply if boosting).
	public float minTorque;				// The torque for the motor at max speed
	public float maxTorque;				// The torque for the motor at 0 speed.

	/// <summary>
	/// Angular drag switches to angularDragAir while airborne so the car spins freely, and back to
	/// angularDrag on landing.
	/// </summary>
	private float angularDragAir = 0.3f;
	private float angularDrag = 1.5f;

	/// <summary>
	/// speedBoost is counted in seconds. It drains one per second of use and refills at
	/// speedBoostRegenerateRate, so with the defaults an empty tank takes 5 / 0.25 = 20 seconds to
	/// fill.
	/// </summary>
	public float maxSpeedBoostTime = 5;
	public float speedBoostRegenerateRate = 0.25f;
	public float speedBoostEffect = 50;	// How much the speedboost will be affected by
	public float maxSpeedBoostEffect = 1.15f;//This is a multiplier for max speedboost effect

	public float motorMass = 1;
	public float maxEnginePitch = 1; // Audio engine pitch
	public float minEnginePitch = 0.1f; // Audio engine pitch

	private Rigidbody myRigidbody;
	private List<AudioClip> crashSounds = new List<AudioClip>();

	public Vector3 centerOfMass = Vector3.zero;
	private Transform wheelFL, wheelFR;
	private Transform wheelBL, wheelBR;
	private Wheel scriptWheelFL, scriptWheelFR;
	private Wheel scriptWheelBL, scriptWheelBR;

	// For debug the wheel physics...
	public float steeringInput;
	public float motorInput;
	public float motorTorque;
	public float motorAccel;
	public float motorSpeed;
	public float steeringAngle;
	private bool  usingSpeedBoost = false;
	private float lastResetTime = 0;
	private bool  hasUsedSpeedboost = false;
	public bool destroyingMe = false;

	public bool okToDelete = false;

	public GUITexture boostGUI;
	public float speedBoost = 0;

	public ParticleEmitter boostParticleEmitter;

	public static Car SP = null;
	SmoothFollow smoothCameraScript;
	Transform myTrans;

	Scoreboard scoreboard;

	AudioSource crashAudio;
	public static bool useSlideControl = false;

	void Awake(){
		// This is the tilt baseline. The spin torque in Update is proportional to how far the
		// device's y acceleration has moved from it.
		lastDeviceYRot = Input.acceleration.y;
		SetLayerRecursively(gameObject, 12);
		SP = this;
		scoreboard = Scoreboard.SP;
		motorInput = 0;

		// On levels 0 and 1 the car is only shown. Networking, audio, horn and boost effects are
		// removed, rotation is frozen, and this script destroys itself, so nothing below runs
		// there.
		if(Application.loadedLevel <= 1)
		{ // Main menu, we don't need all this!
			enabled = false;
			Destroy(GetComponent<CarNetworkInit>());
			Destroy(GetComponent<NetworkRigidbody>());
			Destroy(GetComponent<NetworkRigidbody>());
			Destroy(audio);
			rigidbody.freezeRotation = true;
			Destroy(transform.Find("horn").gameObject);
			Destroy(transform.Find("BoostFlames").gameObject);
			Destroy(this);
			return;
		}

		// OnCollisionEnter picks a random clip from this list.
		crashSounds.Add((AudioClip)Resources.Load("Sounds/crash3", typeof(AudioClip)));

		crashAudio  = gameObject.AddComponent<AudioSource>();


		// Every one of the four wheel types must exist among the children, because the transform
		// lookups below dereference the results of FindWheel.
		scriptWheelFL = FindWheel(WheelType.FrontLeft);
		scriptWheelFR = FindWheel(WheelType.FrontRight);
		scriptWheelBL = FindWheel(WheelType.BackLeft);
		scriptWheelBR = FindWheel(WheelType.BackRight);

		wheelFL  = scriptWheelFL.transform;
		wheelFR  = scriptWheelFR.transform;
		wheelBL  = scriptWheelBL.transform;
		wheelBR  = scriptWheelBR.transform;

		// Only driven wheels receive motorSpeed in FixedUpdate. With neither drive flag set, the
		// motor block does not run at all.
		if(frontWheelDrive){
			scriptWheelFL.driven = scriptWheelFR.driven = true;
		}
		if(rearWheelDrive){
			scriptWheelBL.driven = scriptWheelBR.driven = true;
		}

		myTrans = transform;
		lastPosition = myTrans.position;
		myRigidbody=rigidbody;
	}

	//Sets the layer for everything the game object has
	void SetLayerRecursively(GameObject obj, int newLayer){
		obj.layer = newLayer;
		foreach(Transform child in obj.transform){
			SetLayerRecursively(child.gameObject, newLayer);
		}
	}

	float lastSpeed = 0;
	float lastTime = 0;
	public void OnCollisionEnter(Collision collisionInfo){
		// Volume grows with impact speed: a relative hit of 15 units per second gives 0.5, and 30
		// or more is clamped to 1.
		float volume = collisionInfo.relativeVelocity.magnitude/30;
		volume = Mathf.Clamp(volume, 0, 1);

		float dSpeed = rigidbody.velocity.magnitude;
		// lastSpeed is recorded every physics step of the local car. If the car kept more than 90%
		// of that speed, the contact is not treated as a crash.
		if(dSpeed > lastSpeed*.9f) return; //Acceleration
		// Crash sounds play at least 0.05 seconds apart. A hit more than a second after the
		// previous one is 10% louder.
		if(volume > .05f && lastTime < Time.time-.05f){
			if(lastTime < Time.time-1){ //this is a new hit
				volume += volume*.1f;
			}

			crashAudio.pitch = Random.Range(.5f, 1.3f);
			crashAudio.PlayOneShot(crashSounds[Random.Range(0, crashSounds.Count)], volume);
			lastTime = Time.time;
		}
	}
	
	public void SetSlideControl(bool val){
		useSlideControl = val;
		GameMenuEz.SP.SetSlide(val);
	}

	/// <summary>
	/// Returns the first child Wheel of the requested type, or null if none matches.
	/// </summary>
	Wheel FindWheel(WheelType searchWheelType){
		Wheel[] wheels = GetComponentsInChildren<Wheel>();
		foreach(Wheel wheel in wheels)
		{

			if(wheel.wheelType == searchWheelType)
			{
				return wheel;
			}
		}
		return null; //This usually shouldn't happen
	}
	
	public void SetIsLocalPlayer(bool value){

		// Only the local car binds the main camera's SmoothFollow. FixedUpdate's FOV update relies
		// on it being set.
		if (value) {
			// Setting up camera
			smoothCameraScript = Camera.main.transform.GetComponent<SmoothFollow>();
			smoothCameraScript.SetCameraModes(cameraModes);
			((Speedmeter)FindObjectOfType(typeof(Speedmeter))).SetCar(this);
		}
		playerCar = value;
	}

	IEnumerator Start () {
		SetSlideControl(PlayerPrefs.GetInt("useSlide", 1) == 1);

		// Apply center of mass
		rigidbody.centerOfMass = centerOfMass;

		// Start with zero boost
		speedBoost = 0;

		//Init boostparticles
		boostParticleEmitter.emit = false;

		if(playerCar){
			boostGUI = null;

			// After 20 seconds the boost hint is shown, but only if boost has never been used.
			yield return new WaitForSeconds(20);

			if(!hasUsedSpeedboost){
				StartCoroutine(scoreboard.NewScoreMessage("Press the spacebar for a speedboost!", 5));
			}
		}
	}

	// This gets the car back to the active part
	public void SpawnCar(){


		// At least one object tagged Spawnpoint must exist. The car is placed 2 units above a
		// random one, facing its direction, with all motion cleared.
		GameObject[] spawnpoints = GameObject.FindGameObjectsWithTag("Spawnpoint");

		GameObject sp = spawnpoints[Random.Range(0, spawnpoints.Length)];

		myTrans.position = sp.transform.position + new Vector3(0, 2, 0);

		myTrans.rotation = sp.transform.rotation;
		myRigidbody.velocity = Vector3.zero;
		myRigidbody.angularVelocity = Vector3.zero;


	}

	public void resetCar(){
		// Resets are limited to one every two seconds.
		if(lastResetTime>Time.time-2) return;
		lastResetTime = Time.time;

		// Update reads the flying state from this wheel, so clearing it ends any flip count in
		// progress.
		scriptWheelFL.SetFlying(false);

		// The integer Range overload excludes its maximum, so the x and z shifts are each -2, -1,
		// 0 or 1, and the lift is always 2.5.
		myTrans.position += new Vector3(Random.Range(-2,2),2.5f,Random.Range(-2,2));

		// LookAt leaves no roll. The next line keeps the resulting pitch and roll but gives the
		// car a random heading.
		myTrans.LookAt(new Vector3(240, 0, 400));

		//Fix x,z, only rotate y
		myTrans.localEulerAngles = new Vector3(myTrans.localEulerAngles.x, Random.Range(0, 360), myTrans.localEulerAngles.z);

		myRigidbody.velocity = Vector3.zero;
		myRigidbody.angularVelocity = Vector3.zero;

		Scoreboard.newRecordMessage = string.Empty;
	}

	Vector3 lastPosition;
	// Update is called every frame - good time to calculate score
	void Update() {
		// Player
		if(playerCar){
			float movedDistance = Vector3.Distance(myTrans.position, lastPosition);

			//Stuck?
			if(lastStuckMessage < Time.time-5 && myTrans.up.y <= -0.7f && movedDistance <= .1f){
				if(lastStuckTime==0) lastStuckTime = Time.time;
				
				if(lastStuckTime < Time.time-2){ //You have been stuck over two seconds
					StartCoroutine(Scoreboard.SP.NewScoreMessage(Language.Get("RESET_HINT"), 4));
					lastStuckMessage = Time.time;
				}
			}else{
				lastStuckTime = 0;
			}

			// Input for restart when flipped over
			if (Input.GetKeyDown("r") && !Chat.usingChat){
				resetCar();
			}



			// Set the velocity to the gui
			float speedLevel = speedBoost / maxSpeedBoostTime;
			GameMenuEz.SetBoostW(speedLevel);
		
			// Save position
			lastPosition = myTrans.position;
		}	

		// Boost particle effect
		if( usingSpeedBoost){
			boostParticleEmitter.emit = true;
		}else{
			boostParticleEmitter.emit = false;
		}
		// Rotate by device tilt while flying
		if(scriptWheelFL.IsFlying()){
			// A value of -1 is treated as an unset baseline.
			if(lastDeviceYRot==-1) lastDeviceYRot=Input.acceleration.y;
			if(!wasFlying){
				lastFlyRotation = myTrans.rotation;
				flyAngle = 0;
				wasFlying = true;
				myRigidbody.angularDrag = angularDragAir;
			}else{ //Counts the angle
				// The angle turned between frames is summed whatever the axis, so one full flip
				// adds about 360 degrees and heading changes add to it too.
				flyAngle += Quaternion.Angle(myTrans.rotation, lastFlyRotation);
				lastFlyRotation = myTrans.rotation;
			}

			// The torque follows the change in tilt since take-off. A change of 0.2 gives an
			// impulse of magnitude 1 around the car's local x axis.
			Vector3 spinAmount = Vector3.left*5*(lastDeviceYRot - Input.acceleration.y);
			rigidbody.AddRelativeTorque(spinAmount, ForceMode.Impulse);
		}else{ //flyAngle = How many degrees you flipped
			// The angle is rounded to one decimal for the score messages.
			flyAngle = Mathf.Round(flyAngle*10)/10;
			if(wasFlying){ //You just landed
				myRigidbody.angularDrag = angularDrag;
				
				// Landing after at least 360 degrees scores flyAngle × 0.02, truncated. For
				// example, 540 degrees gives 10 points. A new best shows the best-angle message
				// instead of the degrees message.
				if(flyAngle >= 360){
					scoreboard.AddScore((int)(flyAngle * .02f));
					if(Scoreboard.bestAngles < flyAngle){
						Scoreboard.bestAngles = flyAngle;
						StartCoroutine(scoreboard.NewScoreMessage(Language.Get("SCORE_NEWBESTANGLE").Replace("${X}", ""+flyAngle), 3));
					}else if(flyAngle>=360){
						StartCoroutine(scoreboard.NewScoreMessage(Language.Get("SCORE_DEGREES").Replace("${X}", ""+flyAngle), 3));
					}
					Scoreboard.lastAngles = flyAngle;
				}
			}

			// Flipping through the air
			wasFlying = false;
			lastDeviceXRot = Input.acceleration.x;
			lastDeviceYRot = Input.acceleration.y;
		}
	}// End Update

	/// <summary>
	/// str[0] is the message shown and str[1] is a flag. "0" counts a looping toward totalLoopings,
	/// and reaching the total exactly adds a 1000-point bonus.
	/// </summary>
	public void HitScoreLoopingCollider(string[] str){
		if(playerCar){
			string message = str[0];
			StartCoroutine(scoreboard.NewScoreMessage(message, 3));
			scoreboard.AddScore(25);
			if(str[1]=="0"){ // Found it!
				Scoreboard.loopingCount++;
				if(Scoreboard.loopingCount == Scoreboard.totalLoopings){
					 scoreboard.AddScore(1000);
					StartCoroutine(scoreboard.NewScoreMessage(Language.Get("FOUND_ALL_LOOPINGS"), 6));
				}
			}
		}
	}
	/// <summary>
	/// This works like HitScoreLoopingCollider, but for gaps, and its message stays for four
	/// seconds.
	/// </summary>
	public void HitScoreCollider(string[] str){
		if(playerCar){
			StartCoroutine(scoreboard.NewScoreMessage(str[0], 4));
			scoreboard.AddScore(25);
			if(str[1]=="0"){ // Found it!
				Scoreboard.gapCount++;
				if(Scoreboard.gapCount == Scoreboard.totalGaps){
					 scoreboard.AddScore(1000);
					StartCoroutine(scoreboard.NewScoreMessage(Language.Get("FOUND_ALL_GAPS"), 6));
				}
			}
		}
	}

	private bool wasFlying = false;
	private float flyAngle = 0;
	private Quaternion lastFlyRotation;
	private float lastStuckTime = 0;
	private float lastStuckMessage = 0;
	// Physics steps should be done here
	void FixedUpdate(){
		// Calculate the steering and motor input based on the steering wheel input
		// as well as the horzontal and vertical input.
		// (motorInput is clamped but steeringInput is not.)
	

		if (playerCar) {
			// Saved every physics step for the crash test in OnCollisionEnter.
			lastSpeed = rigidbody.velocity.magnitude;


			bool steeringWithBreak = false;
			// In slide mode each touch is matched to screen zones, and a later touch overwrites
			// the values set by an earlier one.
			if(useSlideControl){
				//Do controls via slide
				bool mSteer = false;
				bool mMotor = false;
				foreach(Touch touch in Input.touches){
					// Zones are fractions of the screen, measured from the bottom-left. On an
					// 800×480 screen the left-steer zone is x < 184 and y < 144.
					if(Screen.width <= 999){ //Can play with one and two fingers
						if(touch.position.y < Screen.height*.3f &&  touch.position.x < Screen.width*.23f){
							mSteer = true;
							steeringInput = -.5f;
						}else if(touch.position.y < Screen.height*.3f &&  touch.position.x < Screen.width*.46f){
							mSteer = true;
							steeringInput = .5f;
						}
						
						// The motor zones are stacked in the right column: the lowest brakes, the
						// middle accelerates, and the top accelerates and requests boost. They are
						// tested from the bottom up, and continue stops at the first match.
						if(touch.position.y < Screen.height*.18f && touch.position.x > Screen.width*0.74f){
							mMotor = true;
							motorInput = -1;
							continue;
						}
						if(touch.position.y < Screen.height*.58f && touch.position.x > Screen.width*0.74f){
							mMotor = true;
							motorInput = 1;
							continue;
						}
						if(touch.position.y < Screen.height*.8f && touch.position.x > Screen.width*0.74f){
							mMotor = true;
							motorInput = 1;
							steeringWithBreak = true;
						}
					}else{ //Optimized for phones with 5"+ displays, movement controlls
						if(touch.position.y < Screen.height*.20f &&  touch.position.x < Screen.width*.16f){
							mSteer = true;
							steeringInput = -.5f;
						}else if(touch.position.y < Screen.height*.20f &&  touch.position.x < Screen.width*.32f){
							mSteer = true;
							steeringInput = .5f;
						}

						if(touch.position.y < Screen.height*.13f && touch.position.x > Screen.width*0.76f){
							mMotor = true;
							motorInput = -1;
							continue;
						}
						if(touch.position.y < Screen.height*.40f && touch.position.x > Screen.width*0.76f){
							mMotor = true;
							motorInput = 1;
							continue;
						}
						if(touch.position.y < Screen.height*.50f && touch.position.x > Screen.width*0.76f){
							mMotor = true;
							motorInput = 1;
							steeringWithBreak = true;
						}
					}
				}
				if(!mSteer){
					steeringInput = 0;
				}
				if(!mMotor){
					// With no motor touch, the Vertical axis drives the car.
					motorInput = 0 + Input.GetAxis("Vertical");;
				}
			}else{ //Method with buttons 
				// The device's left-right tilt in landscape (-acceleration.y) steers, plus the Horizontal axis.
				steeringInput = Mathf.Clamp(-Input.acceleration.y, -1, 1) + Input.GetAxis("Horizontal");
				// The priority is boost, then gas, then brake, then the Vertical axis. The boost
				// button also accelerates.
				if(GameMenuEz.SP.GetBoostButton()){
					motorInput = 1;
					steeringWithBreak = true;
				}else if(GameMenuEz.SP.GetGasButton()){
					motorInput = 1;
				}else if(GameMenuEz.SP.GetBrakeButton()){
					motorInput = -1;
				}else{
					motorInput = 0 + Input.GetAxis("Vertical");
				}
			}


			//SpeedUp
			if (steeringWithBreak && !Chat.usingChat){
				if (speedBoost > 0) {

					GameMenuEz.SP.UseSpeed();
					hasUsedSpeedboost = true;
					usingSpeedBoost = true;
					speedBoost -= Time.fixedDeltaTime;

					// Boosting in reverse pushes motorInput further negative each step. Forward
					// boost lerps motorInput toward speedBoostEffect: from 1 with a 0.02-second
					// step and the default 50, it becomes 1.98.
					if(motorInput < 0){
						motorInput -= Time.fixedDeltaTime * speedBoostEffect * .5f * 2;
					}else{
						motorInput = Mathf.Lerp(lastMotorInput, 1 * (speedBoostEffect * .5f) * 2, Time.fixedDeltaTime);
					}
				} else {
					usingSpeedBoost = false;
				}
			} else {
				usingSpeedBoost = false;
				if (speedBoost < maxSpeedBoostTime){
					speedBoost += Time.fixedDeltaTime*speedBoostRegenerateRate;
				}		
			}


			// Update camera
			smoothCameraScript.ChangeFOV(rigidbody.velocity.magnitude / highSpeed);


		}// End playerCar



		
		// Steering 
		Quaternion quat;
		
		if(frontWheelSteering){
			// More steering angle if this is high suppplies for better rotation on 0 speed
			quat = Quaternion.LookRotation(new Vector3(steeringInput*(steeringAngle/90), 0, 1+-1*Mathf.Abs(steeringInput*(steeringAngle/90))));
			wheelFL.localRotation = quat;
			wheelFR.localRotation = quat;
		}
		if(rearWheelSteering){
			// Rear wheels steer opposite to the front wheels.
			quat = Quaternion.LookRotation(new Vector3(-steeringInput*(steeringAngle/90), 0, 1+-1*Mathf.Abs(steeringInput*(steeringAngle/90))));
			wheelBR.localRotation = quat;
			wheelBL.localRotation = quat;
		}
		// Driving
		if(frontWheelDrive || rearWheelDrive){
			if(float.IsNaN(motorSpeed)) motorSpeed = 0;

			// First calculate the motor torque
			// the max torque will applies when the car has a 0 speed
			// and is reduced in steps of 1% until 100% speed is reached
			
			float maxMotorSpeed = this.maxMotorSpeed;
			// We want speedboost to affect max motorspeed aswell
			if(usingSpeedBoost){
				// Boosting raises the speed cap, so torque and acceleration fall off more slowly.
				maxMotorSpeed *= maxSpeedBoostEffect*1f;
			}
			
			// Calculate motor torque (it might be off sice I simply lerp the values)
			motorTorque = Mathf.Lerp(maxTorque/30, minTorque/30, motorSpeed/maxMotorSpeed)*Mathf.Abs(motorInput);



			// The floor of 1 keeps the drag division below, and the one in AddForceOnMotor, away
			// from zero. With no input, torque is 1 and drag is at its strongest.
			if(motorTorque < 1) motorTorque = 1;

			// Also we calculate the motor accerlerations at this point
			// we decellerate by 1% of the acceleration until it becames 0
			// also we are lerping the values.
			motorAccel = Mathf.Lerp(maxAcceleration, 0, Mathf.Abs(motorSpeed/maxMotorSpeed));


			// Audio (Exists a lerp here aswell)
			float enginePitch = minEnginePitch + Mathf.Abs(motorSpeed/maxMotorSpeed) * (maxEnginePitch-minEnginePitch);
			// Pitch rises with the motor's share of top speed and is kept between 0.4 and 1.2.
			audio.pitch = Mathf.Clamp(enginePitch, .4f, 1.2f);

			// The steering range narrows from maxSteeringAngle to minSteeringAngle as real speed
			// rises to highSpeed. For example, half of highSpeed gives the midpoint.
			steeringAngle = Mathf.Lerp(maxSteeringAngle, minSteeringAngle, rigidbody.velocity.magnitude / highSpeed);


			// When we have calculated stuff we calculate the speed of the motor
			// which is a kind of a fake motor speed

			float motorSpeedDiff = motorInput*(motorAccel/motorMass)*Time.fixedDeltaTime;
			motorSpeed += motorSpeedDiff;


			// We simply say that the wheels have the same speed as the motor
			if(frontWheelDrive)
				scriptWheelFL.speed = scriptWheelFR.speed = motorSpeed;
			if(rearWheelDrive)
				scriptWheelBL.speed = scriptWheelBR.speed = motorSpeed;


			// Apply motorDrag
			float dragSpeedDiff = motorSpeed*(motorDrag/motorTorque)*Time.fixedDeltaTime;

			motorSpeed -= dragSpeedDiff;
		}
		// Kept as the starting point of the forward boost lerp in the next step.
		lastMotorInput = motorInput;
	}

	/// <summary>
	/// The force is divided by the current torque, so the same force changes motorSpeed more when
	/// torque is low.
	/// </summary>
	public void AddForceOnMotor(float force){
		motorSpeed += force/motorTorque;
	}

	float lastDeviceXRot;
	float lastDeviceYRot = -1;
	float lastMotorInput = 0;
}
