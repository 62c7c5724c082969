using UnityEngine;

public class NameScript : MonoBehaviour {
	private Transform myTrans;
	private Transform camTrans;
	// Use this for initialization
	void Start () {
		myTrans = transform;
		camTrans = Camera.main.transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Removes only this component once its transform or the camera is gone.
		if (!myTrans || !camTrans) {
			Destroy(this);
			return;
		}
		myTrans.LookAt(camTrans);
	}
}
