/*
 * A scoring trigger for gaps or loopings. When the player's car passes, it sends the car its
 * translated message plus "0" on the first pass and "1" afterwards. It recolors its children: blue
 * while a gap event runs, green after a non-looping pass, red when cleared. During a gap event, a
 * pass also finishes the event.
 */
using UnityEngine;

public class ScoreColliderScript : MonoBehaviour {
	
	public bool isLooping;
	
	public Material greenMat; 
	public Material redMat;
	public Material blauwMat;

	float lastTime;
	bool isRunningEvent; 

	public AudioClip gapSound;
	
	public string doneAlready ="0"; 
	public string message =string.Empty;
	private Color orgColor = Color.red;

	void Start(){
		doneAlready ="0"; 
		if (isLooping==false){
				
		}
		message = Language.Get(message.Trim());
		doneAlready ="0"; 
	}

	[RPC]
	public void StartGAPEvent(){
		
		Debug.Log("started event on "+name);
		isRunningEvent = true;
		ColorChilds(blauwMat);

	}
	
	public void OnTriggerEnter(Collider collision){
		
		audio.PlayOneShot(gapSound);
		// Passes within 3 seconds of the last counted one are ignored, though the sound still
		// plays.
		if (lastTime > Time.time-3) return;
		Transform t = collision.transform;

		Car c = t.root.GetComponent<Car>();
		if(!c.playerCar) return;

		if (isRunningEvent == true){
			ClearEvent();
			Events.SP.FinishedPurpleGapEvent(PhotonNetwork.player);
		}
		
		lastTime = Time.time;

		string[] arr = new string[2];

		arr[0]=message;
		arr[1]=doneAlready;
		doneAlready="1";
		if (isLooping==true) {
			c.HitScoreLoopingCollider(arr);
		} else {
			c.HitScoreCollider(arr);
			if (c.playerCar) ColorChilds(greenMat);
		}

		
	}
	
	[RPC]
	public void ClearEvent() {
		isRunningEvent = false;

		ColorChilds(redMat);
		}
		public void ColorChilds(Material mat){
		foreach(Transform child in transform ){
	  	child.renderer.material = mat;
		}
	}
}
