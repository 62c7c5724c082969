/*
 * A pickup that shows itself on start and is collected when the player's car enters its trigger,
 * either directly or through EventSpawner depending on network role. PickedUp raises a count
 * shared by all pickups through a static field and reports it to Events. On the master client, it
 * finishes the event once the count reaches the event parameter.
 */
using UnityEngine;


public class PickupEvent : MonoBehaviour {
	private bool isRunningEvent = false;
	private PhotonPlayer pickedUpBy;
	private bool hasBeenPickedUp = false;
	static int pickedUp = 0;
	
	public void Awake(){
	}
	public void Start(){
		StartPickupEvent();
	}

	public bool WasPickedUp(){ return hasBeenPickedUp; }
	public PhotonPlayer GetPicker() { return pickedUpBy; }
	
	
	public void StartPickupEvent(){
		 // Resets the count shared by all pickups, so starting any one pickup restarts the tally.
		 pickedUp = 0;
		isRunningEvent = true;
		SetRenderers(true);
		hasBeenPickedUp = false;
	}
	
	public void OnTriggerEnter(Collider collision){
			
		if (isRunningEvent == false) return;
		Transform t = collision.transform;
		Car c = t.root.GetComponent<Car>();

		if(!c.playerCar) return;
		hasBeenPickedUp = true;
		audio.Play();
		
		if ((!PhotonNetwork.isMasterClient)&&(!PhotonNetwork.isNonMasterClientInGame)){
			PickedUp(PhotonNetwork.player);
		} else {
			EventSpawner.SP.CoinPickup(this, PhotonNetwork.player);
		}
	}
	
	[RPC]
	public void PickedUp (PhotonPlayer pakker) {
		// Only the first call while the event runs is counted; later calls return here.
		if (isRunningEvent == false) return;
		hasBeenPickedUp = true;
		isRunningEvent = false;
		pickedUpBy = pakker;
		pickedUp++;
		ClearEvent();
		Events.SP.SetStatusInt(pickedUp);
		if ((pickedUp >= Events.SP.GetEventParameter())&&PhotonNetwork.isMasterClient) {
			Events.SP.FinishedPickupEvent();
		}
	}
	
	public void ClearEvent() {
		
		isRunningEvent = false;
		//could not remove so disable renderers
		SetRenderers(false);
	}
	
	public void SetRenderers(bool mode){
		if(mode)
			gameObject.SetActiveRecursively(mode);
		else {
			// Hiding deactivates only the children, leaving this object itself active.
			foreach(Transform child in transform ){
				child.gameObject.SetActiveRecursively(mode);
			}
		}
	}
}
