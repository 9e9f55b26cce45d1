using UnityEngine;

public class translateCam : MonoBehaviour {

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Moves 0.1 units per frame, so the speed depends on frame rate.
		transform.Translate (0, 0, 0.1f);
	}
}
