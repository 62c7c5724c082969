/*
 * Sets up a spawned car for its owner or a remote peer. The owner gets the stored player name,
 * local control, the camera target, disabled NetworkRigidbody syncing and no floating name tag. A
 * remote copy keeps NetworkRigidbody enabled and gets a suffixed object name. setName is an RPC
 * that sets thisName and the TextMesh text.
 */
using UnityEngine;

public class CarNetworkInit : MonoBehaviour {
	public string thisName = "Bugged name";

	public void SetOwner (bool amOwner) {
		if (amOwner) {
			thisName = PlayerPrefs.GetString("playerName");
			
			Car car = GetComponent<Car>();
			car.SetIsLocalPlayer(true);
			
			Camera.main.SendMessage("SetTarget", transform);	

			MonoBehaviour nrb = (MonoBehaviour)GetComponent("NetworkRigidbody");
			nrb.enabled = false;

			Transform playerNameTransform = transform.Find("playerName");
			if(playerNameTransform != null) Destroy(playerNameTransform.gameObject);
		} else {
			// The integer Range overload gives a suffix from 1 to 9, so two remote cars can end up
			// with the same object name.
			name += "Remote" + Random.Range(1,10);
			
			Car car = GetComponent<Car>();
			car.SetIsLocalPlayer(false);
			
			MonoBehaviour nrb = (MonoBehaviour)GetComponent("NetworkRigidbody");
			nrb.enabled = true;
		}
	}

	[RPC]
	public void setName(string name){
		thisName = name;
		Transform tr = transform.Find("playerName/rotatedName");
		TextMesh mesh = (TextMesh)tr.GetComponent(typeof(TextMesh));
		mesh.text = name;
	}
}
