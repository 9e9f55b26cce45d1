using UnityEngine;

/// <summary>
/// Main menu scene: holds the keys under which the sound, music and movement settings are saved.
/// </summary>
public class MenuManager : MonoBehaviour {
	public static string soundKEY = "sound", musicKEY = "music", movementKEY = "movement";
}
