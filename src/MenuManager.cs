using UnityEngine;

/// <summary>
/// Main menu scene: holds the keys under which the sound, music and movement settings are saved,
/// and leads on to the garage.
/// </summary>
public class MenuManager : MonoBehaviour {
	public static string soundKEY = "sound", musicKEY = "music", movementKEY = "movement";

	void Awake(){
		Time.timeScale = 1;
	}

	public void GarageBtn(){
		Application.LoadLevel(1);
	}
}
