/*
 * Restarts the current scene or flips GameManager's accelerometer flag for UI handlers.
 */
using UnityEngine;

public class UIFuncs : MonoBehaviour {
	
	public void Restart(){
		Application.LoadLevel (Application.loadedLevel);
	}

	public void AccelerometerToggle(){
		GameManager.accelerometer = !GameManager.accelerometer;
	}
}
