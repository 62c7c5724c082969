using UnityEngine;

/// <summary>
/// Only the local player's car drives this race. One checkpoint at a time is active, and passing
/// them all finishes the event.
/// </summary>
public class Checkpoint : MonoBehaviour {

	private bool isRunningEvent ;		// Free to be picked up
	public static int passedCheckpoints;
	public static int totalCheckpoints = 0;
	private bool activeCP;				// Is this checkpoint active (each player has one active at a time)
	private bool hasPassed;				// Has the player passed this checkpoint

	public static bool hasBeganCPEvent;				// Event started

	private void Awake()
	{
		// Count totals
		totalCheckpoints = FindObjectsOfType(typeof(Checkpoint)).Length;
		StartCPEvent();
	}

	// Selects next checkpoint (RPC Function called from anyone)
	[RPC]
	private static void SelectNextActiveCheckpoint() {

		// Set the closest as the closest distance for reference
		float closestDist = 9999.0f;
		Checkpoint closestCP = null;
		Transform player = Camera.main.transform;

		// Find all checkpoints
		var allCps = GameObject.FindGameObjectsWithTag("Checkpoint");

		// Go thru all cps
		foreach(var cp in allCps) {

			// Distance to cp from player
			var dist = Vector3.Distance(player.position, cp.transform.position);

			// The cp script
			var cpScript = cp.GetComponent<Checkpoint>();

			// Compare to the other ones
			if(dist < closestDist && !cpScript.HasPassed() && !cpScript.IsActive()) {
				closestDist = dist;
				closestCP = cpScript;
			}

		}

		// Set closest to active
		if(closestCP) {
			closestCP.SetActive();
		}


	}
	
	// Sets all to white
	private static void SetAllWhite() {

		// Find all checkpoints
		var allCps = GameObject.FindGameObjectsWithTag("Checkpoint");
		
		// Go thru all cps
		foreach(var cp in allCps) {
			cp.GetComponent<Checkpoint>().ColorChilds(Color.white);
		}

	}

	private bool HasPassed() {
		return hasPassed;
	}

	private bool IsActive() {
		return activeCP;
	}

	private void SetActive() {
		activeCP = true;
		ColorChilds(Color.yellow);
	}

	// Starts/Resets checkpoint
	private void StartCPEvent() {

		// Reset up
		hasBeganCPEvent = false;
		passedCheckpoints = 0;
		isRunningEvent = true;
		renderer.enabled = true;
		ColorChilds(Color.green);
		activeCP = hasPassed = false;

	}


	// Upon collision (only for the local player)
	private void OnTriggerEnter(Collider collision) {		

		// Check if anyone is playing?
		if(!isRunningEvent || (!activeCP && hasBeganCPEvent)) { return; }
		
		// Find it's root
		var collTrans = collision.transform;
		// Assumes the collider's root carries a Car.
		var col = collTrans.root.GetComponent<Car>();
		
		// Only if the local player
		if(!col.playerCar) { return; }
		
		// Has passed!
		hasPassed = true;

		// Play sound
		audio.Play();
		
		// Start CP Event, if not begun
		if(!hasBeganCPEvent) {
			
			hasBeganCPEvent = true;
			
			// Set all to white
			SetAllWhite();
			
		}
		
		// Increment passed checkpoints
		passedCheckpoints++;
		
		// Clear this event, so no more can collide
		ClearEvent();
		
		// Update network
		Events.SP.SetStatusInt(passedCheckpoints);

		// Finished?
		if(passedCheckpoints >= totalCheckpoints) {
			
			Events.SP.FinishedCPEvent(PhotonNetwork.player);
			
		} else  {

			// Set next
			SelectNextActiveCheckpoint();

			// Re-select if first one
			if(passedCheckpoints <= 1) {
				// At the first pass no checkpoint is active yet, so a second pick leaves two
				// highlighted for the player to choose from.
				SelectNextActiveCheckpoint();
			}

		}

	}
	
	// Clear checkpoint
	private void ClearEvent() {
		
		// Set to non-colorable
		isRunningEvent = false;
		
		// Disable
		renderer.enabled = false;
		
	}
	
	
	
	// Color the material with the different color properties in need
	private void ColorChilds(Color newColor) {		
		// Sets all three colour property names, so whichever one the shader uses takes the colour.
		renderer.material.SetColor("_Color", newColor);
		renderer.material.SetColor("_Emission", newColor);
		renderer.material.SetColor("_Emissive", newColor);
	}
	

	
	
}
