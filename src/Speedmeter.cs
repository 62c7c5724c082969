/*
 * Rotates a needle by the speed of the car given through SetCar.
 */
using UnityEngine;

public class Speedmeter : MonoBehaviour {

	public Car car;
	private Transform trans;
	private Rigidbody carsRigidbody;

	private void Awake () {
		trans = transform;
	}

	public void SetCar (Car car) {
		this.car = car;
		carsRigidbody = car.GetComponent<Rigidbody>();
	}

	private void Update () {
		if (!car) return;
		// 50 units per second maps to 210 degrees; 25 gives 105.
		var vel = carsRigidbody.velocity.magnitude / 50.0f * 210.0f;
		if (vel < 0.0f) vel *= -1.0f;
		trans.eulerAngles = new Vector3(trans.eulerAngles.x, trans.eulerAngles.y, vel);
	}
	
}
