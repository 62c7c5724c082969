using UnityEngine;

/// <summary>
/// A singleton that spawns, per level, a prefab loaded from Resources named after the level plus
/// "Checkpoints" or "Coins", and parents it here.
/// </summary>
public class EventSpawner : MonoBehaviour {

	public static EventSpawner SP;
	private Transform spawnedCP;
	private Transform spawnedCoins;

	private void Awake () {

		// Singletons
		SP = this;

	}


	// Function to start checkpoints
	public void StartCheckpoints () {		
		
		// Do we have events?
		if(spawnedCP == null) {
			
			// Find a corresponding event, if there is one
			var defaultEvent = Application.loadedLevelName + "Checkpoints";
			
			// Spawn it!
			var load = (Transform)Resources.Load(defaultEvent, typeof(Transform));
			// A null result from Resources.Load would reach Instantiate, so each level needs its
			// matching prefab.
			spawnedCP = (Transform)Instantiate(load, Vector3.zero, Quaternion.identity);
			
			// Parent it
			spawnedCP.parent = transform;
			spawnedCP.localPosition = Vector3.zero;

		}
		
	}
	
	// Function to remove checkpoints
	public void RemoveCheckpoints () {	
		
		// If there is a spawned event, remove it
		if(spawnedCP != null) {
			Destroy(spawnedCP.gameObject); 
		}
		
	}
	
	// Start coins
	public void StartCoins () {
		
		// Do we have events?
		if(spawnedCoins == null) {
			
			// If found, find a corresponding event, if there is one
			var defaultEvent = Application.loadedLevelName + "Coins";
			
			// Spawn it!
			var load = (Transform)Resources.Load(defaultEvent, typeof(Transform));
			spawnedCoins = (Transform)Instantiate(load, Vector3.zero, Quaternion.identity);
			
			// Parent it
			spawnedCoins.parent = transform;
			spawnedCoins.localPosition = Vector3.zero;

		}
		
	}
	
	// Function to remove coins
	public void RemoveCoins () {
		
		// If there is a spawned event, remove it
		if(spawnedCoins != null) {
			Destroy(spawnedCoins.gameObject); 
		}
		
	}
	
	// Function to clear a coin
	[RPC]
	public void PickedUpCoin (PhotonPlayer nPlayer, int childNr) {
				
		// Get the child tranform
		var child = GetChildTrans(childNr);
		
		// Null check
		if(child == null) {
			Debug.LogError("PickedUpCoin trans is null");
			return;
		}
		
		// Problem was they don't have the script attached
		child.GetComponent<PickupEvent>().PickedUp(nPlayer);
		
	}
	
	// ..Sheesh!
	public void CoinPickup (PickupEvent trans, PhotonPlayer nplayer) {
		
		// get child number
		var num = GetChildNumber(trans);
		
		// Fire it out
		PickedUpCoin(nplayer, num);
		
	}
	

	// Get a child and return its number
	public int GetChildNumber (PickupEvent pEve) {
		
		// Index
		int i = 0;
		
		// Get childs
		var childs = spawnedCoins.GetComponentsInChildren<PickupEvent>();	
		
		// Iterate thru childs
		foreach(var c in childs) {
			// When pEve is absent, this returns the count of children, which is one past the last
			// valid index.
			if(c == pEve) {
				
				// This is the one. Return current index	
				return i;
				
			}	
			
			// Add index
			i++;
			
		}
		
		// Currently, this won't go through	
		return i;
		
	}

	public PickupEvent GetChildTrans (int nr) {
	
		if (spawnedCoins == null) {
			Debug.LogError("GetChildTrans is null 11");
			return null;
		}
		
		// Get childs
		var childs = spawnedCoins.GetComponentsInChildren<PickupEvent>();
		// Uses no bounds check, so an out-of-range nr throws.
		return childs[nr];
		
	}

}
