/*
 * Keeps this object one unit above the tagged player and knocks away any traffic it touches. Each
 * hit on a "Traffic" object increases a counter, plays a random cheer on every second hit, shows
 * child 0 for 0.4 s, and turns the struck car into a loose physics body pushed up and forward.
 * Child 1 is switched on 0.6 s after each enable and off on disable.
 */
using UnityEngine;

public class CarSmasherScript : MonoBehaviour {
	GameObject player;
	/// <summary>
	/// hits is static, so every instance shares one count; Start sets it back to zero.
	/// </summary>
	public static int hits=0;
	GameObject cheers;
	public AudioClip[] cheerClips;
	// Use this for initialization
	void Start () {
		hits = 0;
		player = GameObject.FindGameObjectWithTag ("Player");
		cheers = GameObject.Find ("Cheers");
	}
	void OnEnable () {
		Invoke ("StartTurboSound", 0.6f);
	}
	
	// Update is called once per frame
	void Update () {
		transform.position = new Vector3 (player.transform.position.x, player.transform.position.y+1, player.transform.position.z); 
	}
	void StartTurboSound(){
		transform.GetChild (1).gameObject.SetActive (true);
	}
	void OnCollisionEnter(Collision other){
		if (other.gameObject.tag == "Traffic") {
			hits++;
			// Only even counts cheer: hit 1 is silent, hit 2 plays a clip, hit 3 is silent, and so
			// on.
			if(hits%2==0){
				cheers.GetComponent<AudioSource>().clip = cheerClips[Random.Range(0,cheerClips.Length)];
				cheers.GetComponent<AudioSource>().Play();
			}
			// Renaming and retagging the car "Tagged" stops it from matching the "Traffic" check
			// again. Removing its TrafficCarScript and all rigidbody constraints hands it over to
			// physics.
			other.gameObject.GetComponent<BoxCollider>().enabled = false;
			other.gameObject.name="Tagged";
			other.gameObject.tag = "Tagged";
			Destroy(other.gameObject.GetComponent<TrafficCarScript>());
			transform.GetChild(0).gameObject.SetActive(true);
			other.gameObject.GetComponent<Rigidbody>().constraints=RigidbodyConstraints.None;
			other.gameObject.GetComponent<Rigidbody>().mass = 1;
			other.gameObject.GetComponent<Rigidbody>().AddForce(0, 50.0f,220.0f, ForceMode.Impulse);
			Invoke("SetExplosionFalse",0.4f);
		}
	}
	void SetExplosionFalse(){
		transform.GetChild (0).gameObject.SetActive (false);
	}
	// DisableSmasher
	void OnDisable(){
		// Turns the turbo child off; the OnEnable invoke turns it on again after 0.6 s when the
		// smasher is next enabled.
		transform.GetChild (1).gameObject.SetActive (false);
	}
}
