/*
 * Plays the horn clip when Fire2 is pressed, only on the local player's car as decided by the
 * parent Car's playerCar. Horn is also an RPC target and never restarts a clip that is already
 * playing.
 */
using UnityEngine;

public class HornScript : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		Car car = transform.parent.GetComponent<Car>();
		
		bool isPlayer = car.playerCar;
		if (!isPlayer) {
			enabled = false;
			return;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetButtonDown("Fire2") && !audio.isPlaying) {
			Horn();
		}
	}
	
	[RPC]
	void Horn() {
		if (!audio.isPlaying) {
			audio.Play();
		}
	}
}
