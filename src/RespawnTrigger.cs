/*
 * When a collider enters this trigger, the Car on the collider's root object is found, and only
 * the local player's car is moved to a random spawn point through SpawnCar. CameraMode holds the
 * per-mode camera settings that Car passes to SmoothFollow.SetCameraModes.
 */
using UnityEngine;

public class RespawnTrigger : MonoBehaviour {
	void OnTriggerEnter(Collider collision){
		Transform collidedTransform = collision.transform;
		Car car = collidedTransform.root.GetComponent<Car>();
		if(!car.playerCar) return;


		car.SpawnCar();
	}

}

//Internally used to set the different camera modes up
[System.Serializable]
public class CameraMode {
	public bool parentTheTarget = false;
	public float distance = 10.0f;
	public float height = 6.0f;
	public float rotationDamping = 0.8f;
	public float heightDamping = 1.0f;
	public float addHeightToTarget = 2.0f;
	public float normalFOV = 60;
	public float zoomedFOV = 100;
	public Vector3 parentLocalPosition = new Vector3(-0.006699428f, 0.6595289f, -1.336453f);
	public Vector3 parentLocalEulerAngles = new Vector3(-5, 0, 0);
}
