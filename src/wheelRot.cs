/*
 * Each frame, spins this wheel about x by the player car's forward speed, in degrees.
 */
using UnityEngine;

public class wheelRot : MonoBehaviour {

	GameObject playerCar;
	Rigidbody rigidCar;

	void Start () {
		playerCar = GameObject.FindGameObjectWithTag ("Player");
		rigidCar = playerCar.GetComponent<Rigidbody> ();
	}
	
	void Update () {
		gameObject.transform.Rotate (rigidCar.velocity.z, 0, 0);
	}
}
