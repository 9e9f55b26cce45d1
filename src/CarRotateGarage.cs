using UnityEngine;

public class CarRotateGarage : MonoBehaviour {



	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
		// Spins one degree per frame about the vertical axis, so the turn speed follows the frame
		// rate.
		gameObject.transform.Rotate (0, -1, 0);
	}
}
