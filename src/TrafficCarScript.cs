/*
 * Drives one traffic car at a constant forward velocity, chosen at spawn from three speed tiers
 * and negated for lanes 0 and 1 on two-way roads. Each physics step casts a forward ray: a hit
 * within 2 units brakes to a stop, a hit within 15 units brakes to a lower tier, and on a clear
 * road a car with shouldTurn set checks side rays before sliding toward a target x. SlowDown
 * lowers speed in small steps and writes it into velocityTraffic, which Update copies into the
 * rigidbody every frame. While the game is not over, cars too far behind or ahead of the player
 * are destroyed, and hitting other traffic or the player makes a car brake to a stop.
 */
using UnityEngine;

public class TrafficCarScript : MonoBehaviour {


	private int rand;
	/// <summary>
	/// Ascending tiers; the braking branches in FixedUpdate rely on index 0 being slowest and 2
	/// fastest.
	/// </summary>
	float[] trafficSpeed = {20f,25f,35f};

	public float speed;
	/// <summary>
	/// MoveRight stops when x reaches this value and MoveLeft when x reaches its negative.
	/// </summary>
	public float pointToMoveTo;
	/// <summary>
	/// TrafficManager sets this to the spawn point index right after instantiating, so Start and
	/// ResetLanes already see it.
	/// </summary>
	public int CarLane;

	RaycastHit hit;

	Ray forwardRay;
	Ray leftForwardRay;
	Ray leftRay;
	Ray leftImmediateRay;
	Ray rightBehindRay;
	Ray rightForwardRay;
	Ray rightRay;
	Ray rightImmediateRay;
	Ray leftBehindRay;
	Transform rayPt;
	Transform rayCentre;
	Rigidbody rb;

	/// <summary>
	/// SlowDown and collisions change this; Update applies it.
	/// </summary>
	Vector3 velocityTraffic;
	public GameObject BrakeLights;
	public GameObject IndicatorLights;
	public GameObject playerCar;

	public float slowSpeed = 1;

	/// <summary>
	/// Ensures the stop animation plays at most once per car.
	/// </summary>
	bool SlowDownEntered;
	bool isCrashed;
	bool indicatorEntered;
	bool alreadyCrashedWithPlayer;

	public bool isHornCalled;

	/// <summary>
	/// 1 requests a lane change; 0 cancels it and also ends the IndicatorBlink loop.
	/// </summary>
	public int shouldTurn;
	/// <summary>
	/// 0 moves toward positive x (MoveRight), any other value toward negative x.
	/// </summary>
	public int rightOrLeft;
	public bool isReverseLane;


	void Start () {
		rightOrLeft = Random.Range (0, 2);
		ResetLanes ();
		rb = gameObject.GetComponent<Rigidbody> ();
		rayPt = gameObject.transform.GetChild (0).transform;
		// Side ray origins are fixed here at spawn and reassigned in FixedUpdate before each side
		// check.
		forwardRay = new Ray (rayPt.position,Vector3.forward);
		leftForwardRay = new Ray (rayPt.position,new Vector3 (1, 0, 1));
		leftForwardRay = new Ray (rayPt.position,new Vector3 (-1, 0, 1));
		rightForwardRay = new Ray (rayPt.position,new Vector3 (1, 0, 1));
		rightImmediateRay = new Ray (rayPt.position,new Vector3 (1, 0, 0));
		leftImmediateRay = new Ray (rayPt.position,new Vector3 (-1, 0, 0));
		rightRay = new Ray (new Vector3 (gameObject.transform.position.x, 1, gameObject.transform.position.z),new Vector3 (1, 0, 0));
		leftRay = new Ray (new Vector3 (gameObject.transform.position.x, 1, gameObject.transform.position.z), new Vector3 (-1, 0, 0));
		rightBehindRay = new Ray (new Vector3 (gameObject.transform.position.x, 1, gameObject.transform.position.z), new Vector3 (1, 0, -1));
		leftBehindRay = new Ray (new Vector3 (gameObject.transform.position.x, 1, gameObject.transform.position.z), new Vector3 (-1, 0, -1));
		BrakeLights.SetActive (false);
		rand = Random.Range (0, trafficSpeed.Length);
		// Example: two-way road, lane 1, rand 2 gives speed -35, so the car moves toward negative
		// z.
		if ((CarLane == 0 || CarLane == 1) && GarageManager.isTwoWay) {
			speed = -trafficSpeed [rand];
		} else {
			speed = trafficSpeed [rand];
		}
		velocityTraffic = new Vector3 (0, 0, speed);
		playerCar = GameObject.FindGameObjectWithTag ("Player");
	}
	
	/// <summary>
	/// Has effect only on one-way roads: lane 0 is forced to turn right and lane 3 left, and when
	/// shouldTurn is 1 the target becomes 5.5 for lane 2 and 2 for every other lane, whichever side
	/// is chosen.
	/// </summary>
	public void ResetLanes(){
		if (!GarageManager.isTwoWay) {
			if (CarLane == 0) {
				rightOrLeft = 0;
			}
			if (CarLane == 3) {
				rightOrLeft = 1;
			}
			if(shouldTurn == 1){
				if(rightOrLeft == 0){
					if(CarLane == 0){
						pointToMoveTo = 2;
					}
					if(CarLane == 1){
						pointToMoveTo = 2;
					}
					if(CarLane == 2){
						pointToMoveTo = 5.5f;
					}
					if(CarLane == 3){
						pointToMoveTo = 2;
					}
				}else{
					if(CarLane == 0){
						pointToMoveTo = 2;
					}
					if(CarLane == 1){
						pointToMoveTo = 2;
					}
					if(CarLane == 2){
						pointToMoveTo = 5.5f;
					}
					if(CarLane == 3){
						pointToMoveTo = 2;
					}
				}
			}
		}
	}

	// Update is called once per frame
	void Update () {
		// Replaces the whole velocity, including any sideways component set by MoveRight or
		// MoveLeft during FixedUpdate.
		rb.velocity = velocityTraffic;
		Debug.DrawRay(rayPt.position, forwardRay.direction, Color.red); 
		Debug.DrawRay(rayPt.position, rightForwardRay.direction, Color.green); 
		Debug.DrawRay(rayPt.position, leftForwardRay.direction, Color.green); 
		Debug.DrawRay(rayPt.position, rightImmediateRay.direction, Color.blue); 
		Debug.DrawRay(rayPt.position, leftImmediateRay.direction, Color.blue); 
		Debug.DrawRay(new Vector3(gameObject.transform.position.x, 1, gameObject.transform.position.z), leftRay.direction, Color.black); 
		Debug.DrawRay(new Vector3(gameObject.transform.position.x, 1, gameObject.transform.position.z), rightRay.direction, Color.black); 
		Debug.DrawRay(new Vector3(gameObject.transform.position.x, 1, gameObject.transform.position.z),leftBehindRay.direction, Color.yellow); 
		Debug.DrawRay(new Vector3(gameObject.transform.position.x, 1, gameObject.transform.position.z), rightBehindRay.direction, Color.yellow); 

		// A car 20 units behind the player, or 130 ahead, is removed.
		if (transform.position.z < playerCar.transform.position.z - 20 && !GameManager.gameover) {
			Destroy (gameObject);
		}

		if (transform.position.z > playerCar.transform.position.z + 130 && !GameManager.gameover) {
			Destroy (gameObject);
		}
	}

	void FixedUpdate(){

		// slowSpeed 0 tells SlowDown to brake all the way to a stop and play the stop animation.
		if (Physics.Raycast(rayPt.position,Vector3.forward, out hit, 2)) {
			slowSpeed = 0f;
			SlowDown();
		}
		// Otherwise, within 15 units, drop to the next lower tier: 35 becomes 25, 25 becomes 20, and
		// 20 or less becomes 5. Negative (oncoming) speeds land in the last branch and never exceed
		// the target, so they never brake.
		else if (Physics.Raycast (rayPt.position, Vector3.forward, out hit, 15)) {
			if (speed <= trafficSpeed[2] && speed > trafficSpeed[1]) {
				slowSpeed = trafficSpeed[1];
				SlowDown ();
			} else if (speed <= trafficSpeed[1] && speed > trafficSpeed[0]) {
				slowSpeed = trafficSpeed[0];
				SlowDown ();
			} else if (speed <= trafficSpeed[0]) {
				slowSpeed = 5;
				SlowDown ();
			}
		}else if (shouldTurn == 1){
			// The lane rays start where the car is now, not where it spawned.
			rightRay.origin = leftRay.origin = rightBehindRay.origin = leftBehindRay.origin = new Vector3 (gameObject.transform.position.x, 1, gameObject.transform.position.z);
			rightForwardRay.origin = rightImmediateRay.origin = leftForwardRay.origin = leftImmediateRay.origin = rayPt.position;
			if (rightOrLeft == 0) {
				// Any of the four right-side rays hitting within 2 units cancels the turn for good
				// and drops sideways velocity.
				if (Physics.Raycast (rightRay, out hit, 2) || Physics.Raycast (rightBehindRay, out hit, 2) || Physics.Raycast (rightForwardRay, out hit, 2) || Physics.Raycast (rightImmediateRay, out hit, 2)) {
					shouldTurn = 0;
					rb.velocity = new Vector3 (0, 0, rb.velocity.z);
				} else {
					MoveRight ();
				}
			} else {
				if (Physics.Raycast (leftRay, 2) || Physics.Raycast (leftBehindRay, 2) || Physics.Raycast (leftForwardRay, 2) || Physics.Raycast (leftImmediateRay, 2)) {
					shouldTurn = 0;
					rb.velocity = new Vector3 (0, 0, rb.velocity.z);
				} else {
					MoveLeft ();
				}
			}
		}
	}

	void MoveRight() {
		// Slides at 2 units/s until x reaches pointToMoveTo, where the blinking stops.
		// indicatorEntered makes sure the blinking starts only once per car.
		if (transform.position.x < pointToMoveTo && !isCrashed && (shouldTurn != 0)) {
			rb.velocity = new Vector3 (2, 0, rb.velocity.z);
			if (!indicatorEntered) {
				indicatorEntered = true;
				IndicatorLights.transform.GetChild (0).gameObject.SetActive (true);
				Invoke ("IndicatorBlink", 0.5f);
			}
		} else {
			// Also reached on every step after the target is passed, so the indicator stays off
			// once the turn ends.
			rb.velocity = new Vector3 (0, 0, rb.velocity.z);
			IndicatorLights.transform.GetChild (0).gameObject.SetActive (false);
			CancelInvoke ("IndicatorBlink");
		}
	}

	void MoveLeft() {
		// Example: with pointToMoveTo 2 the car slides left at 2 units/s until x drops to -2.
		if (transform.position.x > -pointToMoveTo && !isCrashed && (shouldTurn != 0)) {
			rb.velocity = new Vector3 (-2, 0, rb.velocity.z);
			if (!indicatorEntered) {
				indicatorEntered = true;
				IndicatorLights.transform.GetChild (1).gameObject.SetActive (true);
				Invoke ("IndicatorBlink", 0.5f);
			}
		} else {
			rb.velocity = new Vector3 (0, 0, rb.velocity.z);
			IndicatorLights.transform.GetChild (1).gameObject.SetActive (false);
			CancelInvoke ("IndicatorBlink");
		}
	}

	/// <summary>
	/// Toggles every 0.2 s and keeps rescheduling itself until shouldTurn becomes 0 or the turn is
	/// done.
	/// </summary>
	void IndicatorBlink(){
		if (shouldTurn != 0) {
			// Child 0 is the right indicator and child 1 the left, matching MoveRight and
			// MoveLeft.
			if (rightOrLeft == 0) {
				IndicatorLights.transform.GetChild (0).gameObject.SetActive (!IndicatorLights.transform.GetChild (0).gameObject.activeSelf);
				Invoke ("IndicatorBlink", 0.2f);
			} else {
				IndicatorLights.transform.GetChild (1).gameObject.SetActive (!IndicatorLights.transform.GetChild (1).gameObject.activeSelf);
				Invoke ("IndicatorBlink", 0.2f);
			}
		}
	}

	/// <summary>
	/// Each call lowers speed by 0.1 toward a stop or 0.05 toward a tier, then reschedules itself
	/// in 0.08 s while speed is still above slowSpeed; FixedUpdate calls it again each step while
	/// the ray keeps hitting, so several chains can run at once and speed falls faster. Example:
	/// one chain alone takes 200 steps, about 16 s, to go from 35 to 25.
	/// </summary>
	public void SlowDown(){
		if (!SlowDownEntered && slowSpeed == 0f) {
			SlowDownEntered = true;
			gameObject.transform.GetChild (1).transform.GetChild (0).GetComponent<Animation> ().Play ();
		}else if (!SlowDownEntered && isCrashed) {
			SlowDownEntered = true;
			gameObject.transform.GetChild (1).transform.GetChild (0).GetComponent<Animation> ().Play ();
		}
		// Negative oncoming speeds never exceed slowSpeed, so those cars never lose speed here.
		if (speed > slowSpeed) {
			BrakeLights.SetActive(true);
			if (slowSpeed == 0f) {
				speed -= 0.1f;		
			} else {
				speed -= 0.05f;
			}
			// Keeps current x and y velocity so braking does not cancel a lane change in progress.
			velocityTraffic = new Vector3 (rb.velocity.x, rb.velocity.y, speed);
			Invoke ("SlowDown", 0.08f);
		}
	}

	void OnCollisionEnter(Collision other){
		// Colliding cars more than 80 units from the player are both removed; nearer ones crash
		// and brake to a stop.
		if (other.gameObject.tag == "Traffic" && Vector3.Distance (transform.position, playerCar.transform.position) > 80f) {
			Destroy (other.gameObject);
			Destroy (gameObject);
		} else if (other.gameObject.tag == "Traffic") {
			isCrashed = true;
			slowSpeed = 0f;
			SlowDown ();
		}
		// An oncoming car hitting the player the first time halts at once instead of braking.
		if (!alreadyCrashedWithPlayer && other.gameObject.tag == "Player") { 
			if (CarLane == 0 || CarLane == 1) {
				if (GarageManager.isTwoWay) {
					alreadyCrashedWithPlayer = true;
					velocityTraffic = new Vector3 (0, 0, 0);
					return;
				}
			}
		}	
		if (other.gameObject.tag == "Player") {
			slowSpeed = 0f;
			SlowDown ();
		}
	}
}
