using UnityEngine;

/// <summary>
/// Orbits a target with damped yaw and height, pulls in when geometry blocks the view, and steps
/// through CameraMode presets. While parented to the target, LateUpdate leaves the transform alone.
/// </summary>
[AddComponentMenu("Camera-Control/Smooth Follow")]
public class SmoothFollow : MonoBehaviour {

	// The target we are following
	private Transform target;

	// The distance correct lerp
	float distanceCorrect = 1.0f;

	// Used for camera offset to car
	Vector3 targetPos;

	// Controls
	CameraMode[] CameraModes;
	/// <summary>
	/// SwitchCamera, ChangeFOV and LateUpdate all read this, so SetCameraModes must run before the
	/// first frame that uses them.
	/// </summary>
	CameraMode[] cameraModes;
	int currentMode = 0;
	CameraMode currentCameraMode;

	// Cameras
	Camera cam;
	Camera camSkybox;


	// My transform
	private Transform myTrans;




	// Clipping Control
	public LayerMask collMask;
	float correctSpeed;
	float lastCollHit = -99f;
	bool lastWasColl;
	Vector3 lastCollPos;
	
	void Awake () {

		// Get my camera
		cam = Camera.main;

		// Get skybox
		camSkybox = transform.FindChild("SkyCamera").GetComponent<Camera>();
				
		// Set my transform
		myTrans = transform;
	
	}
	

	
	/// <summary>
	/// A blocking hit keeps distanceCorrect easing towards 0 for 0.1 s after it clears. If the
	/// camera has moved no more than 1 unit since, it holds the shortened distance instead of
	/// springing back.
	/// </summary>
	void Update () {

		// If user wishes to change camera
		if(Input.GetKeyDown("c") && !Chat.usingChat) {
			SwitchCamera(currentMode+1);
		}
		
		// At load, there must not be an object colliding
		if(Time.timeSinceLevelLoad > 3.0f && target) {
			
			// Check Collision
			Vector3 camVector = myTrans.position - target.position; // Offset am.trans.position with this.m_Target.transform.position;
			// The ray starts one unit out from the target towards the camera, so the car's own
			// colliders near its centre are skipped.
			Ray camRay	= new Ray(target.position + camVector.normalized, camVector);	// a ray going from target to camera
			RaycastHit hit;																// a hit
			
			// Check if camera hit
			if(Physics.Raycast(camRay, out hit, Mathf.Clamp(camVector.magnitude, 0.0f, camVector.magnitude), collMask.value) == true) {
				lastCollHit = Time.time;
			}
			
			// Add some time after colliding
			if(lastCollHit > Time.time-0.1f) {
				
				lastCollPos = myTrans.position;
				lastWasColl = true;
				
				correctSpeed+= (Time.deltaTime*0.01f);
				// Each frame closes the fraction deltaTime of the gap. At 60 fps, 1.0 drops to
				// about 0.98.
				distanceCorrect = Mathf.Lerp (distanceCorrect, 0.0f, Time.deltaTime);
				
			} else if(lastWasColl && Vector3.Distance(lastCollPos, myTrans.position) <= 1.0f) {	// If camera is pushed to object some distance        
				
			} else {
				correctSpeed+= (Time.deltaTime*0.01f);
				distanceCorrect = Mathf.Lerp (distanceCorrect, 1.0f, Time.deltaTime);			
			}

		}

	}
	
	
	public void SwitchCamera (int newMode) {
		
		// The modulo wraps the mode that "c" increments, so with 3 modes, 3 becomes 0. It needs a
		// non-empty array, because an empty one divides by zero.
		currentMode = newMode % cameraModes.Length;
		currentCameraMode = cameraModes[currentMode];
		
		// If camera is free-standing
		if(currentCameraMode.parentTheTarget) {
			
			// Let them be a child
			transform.parent = target;
			
			// Set their transform
			transform.localPosition = currentCameraMode.parentLocalPosition;
			transform.localEulerAngles = currentCameraMode.parentLocalEulerAngles;
			
			// Zoom back
			currentCameraMode.zoomedFOV = currentCameraMode.normalFOV;
			
		} else {
			transform.parent = null;			
		}
		
	}
	
	
	
	/// <summary>
	/// speedPercent mixes normalFOV (0) with zoomedFOV (1). A gap of 0.5 or more closes by a
	/// quarter per call; a smaller one snaps so the FOV settles exactly.
	/// </summary>
	public void ChangeFOV (float speedPercent) {		
		
		// Get wished fov
		float wishFov = currentCameraMode.normalFOV+(currentCameraMode.zoomedFOV-currentCameraMode.normalFOV)*speedPercent;
		
		// Get diff
		float diff = wishFov-cam.fieldOfView;
		
		// If diff is big, lerp
		if(Mathf.Abs(diff) >= 0.5f) {
			// Easing by a quarter per call means a 10 degree gap becomes 7.5 degrees after one
			// frame.
			cam.fieldOfView+= diff*0.25f;
		} else {
			cam.fieldOfView = wishFov;			
		}
		
		// FOV of skybox
		camSkybox.fieldOfView = cam.fieldOfView;
			
	}

	
	
	
	public void SetTarget (Transform newTarget) {		
		target = newTarget;		
	}
	
	public void SetCameraModes (CameraMode[] newCameraModes) {
		
		// Set camera Modes
		cameraModes = newCameraModes;
		
		// Set default
		SwitchCamera(0);	
			
	}
	
	
	
	// LateUpdate is called each frame, after update
	void LateUpdate() {
		
		// Is target set?
		if(!target || myTrans.parent) { return; }
			
		// Define wanted variables
		targetPos = target.position;		 	   // the position we want the camera to look at
		float wantedRotationAngle = target.eulerAngles.y;   // the angle we want the camera to be based on the car angle
		float wantedHeight = targetPos.y + currentCameraMode.height;	// target height
		float currentRotationAngle = myTrans.eulerAngles.y; // current angle
		float currentHeight = myTrans.position.y;		    // current height
		

		// Push up if colliding with ground
		if(currentHeight < targetPos.y) {
			// Raises a camera that has dropped below the car before the normal height damping
			// runs.
			currentHeight = Mathf.Lerp (currentHeight, targetPos.y, Time.deltaTime*4.0f);
		}
		
		// Damp the rotation around the y-axis
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, currentCameraMode.rotationDamping * Time.deltaTime);

		// Damp the height
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, currentCameraMode.heightDamping * Time.deltaTime);

		// Convert the angle into a rotation
		var currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		
		// Only if not parented
		if(!myTrans.parent) {
			
			// Position
			myTrans.position = targetPos;
			
			// Correct that we don't go in walls
			myTrans.position -= currentRotation * Vector3.forward * currentCameraMode.distance * distanceCorrect;		
		
			// Height
			myTrans.position = new Vector3 (myTrans.position.x, currentHeight, myTrans.position.z);
			
		}
		
		// Go what up?
		Vector3 lookAt = targetPos;
		// Aims above the car's pivot by addHeightToTarget.
		lookAt.y+= currentCameraMode.addHeightToTarget;
		
		// Always look at the target
		myTrans.LookAt( lookAt );
		
		
	}
	
	
	
	
	
	
}
