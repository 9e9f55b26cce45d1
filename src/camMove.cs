/*
 * Keeps the camera on the player car's x and z at its own height; four seconds after Start,
 * ChaseCarNow sets offsetNow and the camera then trails zOffset units behind.
 */
using UnityEngine;

public class camMove : MonoBehaviour {

	public Transform car;
	public int zOffset;

	public bool offsetNow;

	// Use this for initialization
	void Start () {
		car = GameObject.FindGameObjectWithTag ("Player").transform;
		transform.parent = car;
		Invoke ("ChaseCarNow", 4);
	}
	// Update is called once per frame
	void Update () {
		if (!offsetNow) {
			transform.position = new Vector3 (car.transform.position.x, transform.position.y, car.transform.position.z);
		} else {
			transform.position = new Vector3 (car.transform.position.x,transform.position.y, car.transform.position.z - zOffset);
		}
	}

	void ChaseCarNow() {
		offsetNow = true;
	}
}
