/*
 * Each frame, holds this object 120 units ahead of the player car in z, leaving x and y unchanged.
 */
using UnityEngine;

public class spawnPts : MonoBehaviour {

	public GameObject playerCar;

	void Start () {
		playerCar = GameObject.FindGameObjectWithTag ("Player");
	}

	// Update is called once per frame
	void Update () {
		transform.position = new Vector3 (transform.position.x, transform.position.y, playerCar.transform.position.z + 120);
	}
}
