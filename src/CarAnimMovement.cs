/*
 * Drives the player car in a traffic run. Each frame, Update reads the keyboard, tilt and
 * on-screen button flags, pushes the Rigidbody forward toward the speed cap of the current gear,
 * and slides the car sideways between x -6 and 6. Gear changes go through delayed Invoke calls,
 * guarded by isInvoked so at most one is pending. Trigger contacts with traffic count near misses,
 * refill NOS and build a combo. Collisions end the run or respawn the car, depending on
 * GarageManager.gameType. Scores live in public static counters that RESET zeroes at Start, and
 * the public button handlers only set flags that Update reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarAnimMovement : MonoBehaviour {
	public Animator CarAnimator;
	private Rigidbody rigidCar;
	private float tVel=0;
	/// <summary>
	/// Boost charge. Each near miss adds 10 while the charge is below 100, so it stays below 110.
	/// Each frame the boost is held drains 0.1, so a charge of 100 lasts 1000 frames.
	/// </summary>
	private float NOS;
	/// <summary>
	/// True while a gear change is scheduled by Invoke. IncreaseTopSpeed and DecreaseTopSpeed clear
	/// it, which lets Update schedule the next change.
	/// </summary>
	private bool isInvoked;
	private bool racePressed;
	private bool rightPressed;
	private bool leftPressed;
	private bool brakePressed;
	private bool hornPressed;
	/// <summary>
	/// Makes the horn sound start once per press rather than every frame.
	/// </summary>
	private bool hornCalled;
	private bool NOSPressed;
	/// <summary>
	/// Set on the first boosted frame. While it is true, the accelerate branch uses the NOS caps
	/// and forces.
	/// </summary>
	private bool NOSCalled;
	private bool started;
	/// <summary>
	/// Set by a traffic collision in game types other than 0. It skips all driving in Update until
	/// bringNewCar clears it.
	/// </summary>
	private bool carLocked;
	/// <summary>
	/// While true, Update pins forward speed at 120. It lasts from the fifth combo near miss until
	/// DisableSmasherMode.
	/// </summary>
	private bool smashMode;
	public bool oppositeLaneEntered;
	public bool topSpeedEntered;
	/// <summary>
	/// Interpolation weights for Mathf.Lerp. Each grows or shrinks by deltaTime times a rate and is
	/// compared against 0 or 1.
	/// </summary>
	private float tPitchParam;
	private float tHornOnParam;
	private float tHornOffParam;
	public static int closeCalls;
	public static int closeCallsOpposite;
	public static int topSpeedTime;
	public static int topSpeedCurrentTime;
	public static int closeXP;
	public static int oppositeCloseXP;
	public static int totalOppositeLaneTime;
	public static int currOppositeLaneTime;
	public static int oppositeLaneTopSpeed;
	public static bool shouldSpawn;
	/// <summary>
	/// Gear index. It selects a column of both speed tables and an entry of the force arrays, and
	/// IncreaseTopSpeed and DecreaseTopSpeed keep it from 0 to 5.
	/// </summary>
	public static int currentTop = 0;
	public static bool isBrakeSound;
	public static bool showBrakeSprite;
	public GameObject playerCar;
	public GameObject cam;
	public GameObject BrakeLights;
	public GameObject brakeSprite;
	public GameObject RoadObj;
	public GameObject carBody;
	public GameObject NOSLights;
	public GameObject nosBtn;
	public Light headLightL;
	public Light headLightR;
	private Vector3 carVel;
	private Text nearMissTxt;
	private Text topSpeedTimeTxt;
	private Text closeCombosTxt;
	private Text oppositeLaneTimeTxt;
	public AudioSource engineSound;
	public AudioSource brakeSound;
	public AudioSource hornSound;
	public AudioSource NOSSound;
	public AudioClip[] crashClips;
	public AudioClip engineClip;
	public Transform[] wheelPos;
	public TrailRenderer[] tireRenderer;
	public Slider NOSSlider;
	public GameObject topSpeedBar;
	public GameObject closeComboBar;
	public GameObject oppositeLaneBar;
	private GameObject FxFirework;
	private GameObject FxExplosion;
	private GameObject FXCOMBO;
	private GameObject siren;
	private GameObject carSmasher;
	private float speed = 0.001f;
	private float topSpeed = 15;
	private float SmoothFactor = 1; 
	private float rightLeftSpeed = 0.1f;
	/// <summary>
	/// Row is GarageManager.selectedCar and column is the gear. The value is the forward speed cap
	/// for that gear; for example, car 0 in gear 2 is capped at 30.
	/// </summary>
	private int[,] topSpeedArrs = new int[,] {
		{15, 20, 30, 35, 50, 65},
		{15, 25, 35, 45, 55, 70},
		{15, 20, 30, 35, 40, 55},
		{15, 20, 30, 35, 40, 50},
		{15, 25, 35, 45, 55, 70},
		{25, 35, 45, 65, 75, 90} };
	/// <summary>
	/// Caps used instead of topSpeedArrs while the boost is active; every row holds the same
	/// values.
	/// </summary>
	private int[,] topSpeedNOSArrs = new int[,] {
		{15, 25, 35, 40, 45, 50},
		{15, 25, 35, 40, 45, 50},
		{15, 25, 35, 40, 45, 50},
		{15, 25, 35, 40, 45, 50},
		{15, 25, 35, 40, 45, 50},
		{15, 25, 35, 40, 45, 50} };
	/// <summary>
	/// Forward force added each frame below the cap, indexed by gear. The NOS array below is used
	/// while boosting.
	/// </summary>
	private int[] forceEngine = new int[]{6, 10, 6, 4, 2, 2};
	private int[] forceNOSEngine = new int[]{10, 20, 12, 10, 8, 8};
	/// <summary>
	/// Seven pitches, so gearPitches[currentTop + 1] stays in range at the top gear of 5.
	/// </summary>
	private float[] gearPitches=new float[]{1f,1.4f,1.8f,2f,2.2f,2.5f,3f};
	private float pitchSpeed=0.1f;
	private float pitchNOSSpeed=0.2f;
	private int forceEngineReverse = 10;
	private Ray forwardRay1;
	private Ray forwardRay2;
	private RaycastHit hit;
	/// <summary>
	/// Seconds left in the near-miss combo window. Each near miss sets it to 1.5, and each
	/// DecrementCloseComboTime tick lowers it by 1.5.
	/// </summary>
	private float closeComboTime;
	public static int totalComboModes;
	/// <summary>
	/// 1 means audio on and 0 means off. It is stored in PlayerPrefs under MenuManager.soundKEY.
	/// </summary>
	private int sound=1;
	/// <summary>
	/// One crash clip is chosen at Start and used for every crash in the run.
	/// </summary>
	private int clipToPlay;
	/// <summary>
	/// Launches the car at z 15 with no drag, then caches scene objects by name and hides the
	/// effects and bars. Each object is found before it is deactivated because GameObject.Find
	/// returns only active objects; after that, other methods reach them through these fields.
	/// </summary>
	void Awake() {
		Time.timeScale=1.0f;
		gameObject.GetComponent<Rigidbody>().velocity=new Vector3(0,0,15);
		gameObject.GetComponent<Rigidbody>().drag=0;
		carSmasher = GameObject.Find("SmasherCar");
		carSmasher.SetActive(false);
		siren = GameObject.Find("Siren");
		FxExplosion = GameObject.Find("FxExplosion");
		FXCOMBO = GameObject.Find("FXCOMBO");
		FxFirework = GameObject.Find("FxFirework");
		nearMissTxt = GameObject.Find("CloseComboText").GetComponent<Text>();
		topSpeedTimeTxt = GameObject.Find("TopSpeedTxt").GetComponent<Text>();
		closeCombosTxt = GameObject.Find("CloseComboXP").GetComponent<Text>();
		topSpeedBar = GameObject.Find("TopSpeedBar");
		closeComboBar = GameObject.Find("Close Combo");
		oppositeLaneBar = GameObject.Find("OppositeLaneBar");
		oppositeLaneTimeTxt = GameObject.Find("OppositeLaneTimeTxt").GetComponent<Text>();
		closeComboBar.SetActive(false);
		FXCOMBO.SetActive(false);
		topSpeedBar.SetActive(false);
		oppositeLaneBar.SetActive(false);
		nearMissTxt.gameObject.SetActive(false);
		FxFirework.SetActive(false);
		FxExplosion.SetActive(false);
	}
	/// <summary>
	/// The stored sound setting is read before SetSound applies it. RESET then clears the static
	/// counters, because statics keep their values across scene loads.
	/// </summary>
	void Start () {
		started=false;
		sound = PlayerPrefs.GetInt(MenuManager.soundKEY, 1);
		SetSound();
		RESET();
		cam = GameObject.Find("ParentMainCamera");
		forwardRay1 = new Ray(headLightL.transform.position, Vector3.forward);
		forwardRay2 = new Ray(headLightR.transform.position, Vector3.forward);
		playerCar = gameObject;
		rigidCar = gameObject.GetComponent<Rigidbody>();
		engineSound = gameObject.GetComponent<AudioSource>();
		// The int overload of Random.Range excludes the maximum, so the index is always a valid
		// clip.
		clipToPlay = UnityEngine.Random.Range(0, crashClips.Length);
	}
	/// <summary>
	/// Zeroes every static score and flag shared with other scripts, and clears the game-over and
	/// objective flags.
	/// </summary>
	void RESET() {
		GameManager.gameover=false;
		CarAnimMovement.totalComboModes=0;
		CarAnimMovement.closeXP=0;
		CarAnimMovement.oppositeCloseXP=0;
		CarAnimMovement.currentTop=0;
		CarAnimMovement.topSpeedTime=0;
		CarAnimMovement.topSpeedCurrentTime=0;
		CarAnimMovement.closeCalls=0;
		CarAnimMovement.closeCallsOpposite=0;
		CarAnimMovement.currOppositeLaneTime=0;
		CarAnimMovement.totalOppositeLaneTime=0;
		CarAnimMovement.oppositeLaneTopSpeed=0;
		CarAnimMovement.shouldSpawn=false;
		CarAnimMovement.isBrakeSound=false;
		CarAnimMovement.showBrakeSprite=false;
		MissionManager.isObjectiveMet=false;
	}
	/// <summary>
	/// Runs after the delay Update scheduled at the cap. shouldSpawn turns on even when already in
	/// top gear, but the gear only rises while currentTop + 1 &lt; 6. The GearUp animator flag is
	/// pulsed for 0.1 s.
	/// </summary>
	void IncreaseTopSpeed() {
		shouldSpawn=true;
		if(currentTop + 1 < topSpeedArrs.GetLength(1)) {
			tPitchParam=0;
			currentTop++;
			gameObject.GetComponent<Animator>().SetBool("GearUp", true);
			Invoke("GearUpFalse", 0.1f);
		}
		isInvoked = false;
	}
	void GearUpFalse() {
		gameObject.GetComponent<Animator>().SetBool("GearUp", false);
	}
	/// <summary>
	/// Lowers the gear by one, never below 0, then lets Update schedule again.
	/// </summary>
	void DecreaseTopSpeed() {
		if(currentTop - 1 >= 0) {
			currentTop--;
		}
		isInvoked = false;
	}

	void Update () {
		if(!GameManager.gameover && !carLocked) {
			// Drag is reset to 0 every frame so only the forces below change speed.
			gameObject.GetComponent<Rigidbody>().drag=0;
			Debug.DrawRay(headLightL.transform.position, forwardRay1.direction, Color.red);
			Debug.DrawRay(headLightR.transform.position, forwardRay2.direction, Color.red);
			BrakeLights.SetActive(false);
			carVel=rigidCar.velocity;
			if(smashMode) {
				carVel.z=120;
				rigidCar.velocity=carVel;
			}
			// Sideways step per frame grows with forward speed as (z + 30) / 450. For example, z
			// 15 gives 0.1 and z 60 gives 0.2.
			rightLeftSpeed=(carVel.z + 30) / 45;
			rightLeftSpeed = rightLeftSpeed / 10;
			// Tilt input is divided by this value. At z 15 it is 1.5 and at z 30 it is 1.0, so
			// faster driving gives larger tilt steps.
			SmoothFactor = 0.5f+15 / carVel.z;
			topSpeedTimeTxt.text=topSpeedCurrentTime+"s";
			closeCombosTxt.text="X"+closeXP;
			oppositeLaneTimeTxt.text=currOppositeLaneTime+"s";
			// A top-speed streak starts above 50. IncrementTopSpeedTime then reschedules itself
			// every second while the speed stays above 50.
			if(carVel.z > 50 && !topSpeedEntered) {
				topSpeedEntered=true;
				Invoke("IncrementTopSpeedTime", 1f);
			}
			if(hornPressed || Input.GetKey(KeyCode.H)) {
				if(!GameManager.gameover && !hornCalled) {
					hornCalled=true;
					hornSound.Play();
				}
				// In one-way mode, the horn casts 25 units ahead from the left headlight, and from
				// the right only if the left missed. A traffic car that hit reports as not yet
				// horned is told to turn and reset its lanes.
				if(!GarageManager.isTwoWay) {
					if(Physics.Raycast(headLightL.transform.position, Vector3.forward,
					   out hit, 25) || Physics.Raycast(headLightR.transform.position,
					   Vector3.forward, out hit, 25)) {
						if(hit.transform.gameObject.tag == "Traffic") {
							if(!hit.transform.gameObject.GetComponent<TrafficCarScript>().isHornCalled) {
								hit.transform.gameObject.GetComponent<TrafficCarScript>().shouldTurn=1;
								hit.transform.gameObject.GetComponent<TrafficCarScript>().ResetLanes();
							}
						}
					}
				}
				// Resetting the opposite weight makes the next fade start from 0. At a rate of 2.5
				// per second, the weight passes 1 after about 0.4 s and the lights reach the
				// target.
				tHornOffParam=0;
				if(tHornOnParam <= 1) {
					tHornOnParam+=Time.deltaTime*2.5f;
					headLightL.range=Mathf.Lerp(headLightL.range, 18.0f, tHornOnParam);
					headLightR.range=Mathf.Lerp(headLightR.range, 18.0f, tHornOnParam);
				}
			} else {
				hornPressed=false;
				hornCalled=false;
				hornSound.Stop();
				tHornOnParam=0;
				if(tHornOffParam <= 1) {
					tHornOffParam+=Time.deltaTime*2.5f;
					headLightL.range=Mathf.Lerp(headLightL.range, 0, tHornOffParam);
					headLightR.range=Mathf.Lerp(headLightR.range, 0, tHornOffParam);
				}
			}
			// Boost drains per frame. At zero, the slider, lights and button hide until a near
			// miss refills the charge.
			if((NOSPressed || Input.GetKey(KeyCode.Space)) && NOS > 0) {
				NOSLights.SetActive(true);
				NOS-=0.1f;
				NOSSlider.value=NOS;
				if(NOS <= 0) {
					NOSSound.Stop();
					NOSSlider.gameObject.SetActive(false);
					NOSLights.SetActive(false);
					nosBtn.SetActive(false);
				} else {
					// Starts the self-repeating NOSPitch ramp once per boost press.
					if(!GameManager.gameover && !NOSCalled) {
						NOSCalled=true;
						NOSPitch();
						NOSSound.Play();
					}
				}
			} else {
				NOSSound.Stop();
				NOSLights.SetActive(false);
				NOSPressed=false;
				NOSCalled=false;
			}
			if(Input.GetKey(KeyCode.UpArrow) || racePressed) {
				// Boosted acceleration uses the NOS cap and force, and schedules the gear-up after
				// 0.4 s instead of 1 s.
				if(NOSCalled) {
					if(isBrakeSound) {
						isBrakeSound=false;
						engineSound.Play();
						brakeSound.Stop();
					}
					// Engine pitch slides toward the next gear's pitch as the weight rises to 1.
					// IncreaseTopSpeed resets the weight to 0, so each gear sweeps again.
					if(tPitchParam <= 1) {
						tPitchParam+=Time.deltaTime*pitchNOSSpeed;
						engineSound.pitch=Mathf.Lerp(engineSound.pitch, gearPitches[currentTop + 1], tPitchParam);
					}
					gameObject.GetComponent<Animator>().SetBool("RacePressed", true);
					gameObject.GetComponent<Animator>().SetBool("BrakePressed", false);
					if(rigidCar.velocity.z < topSpeedNOSArrs[GarageManager.selectedCar, currentTop]) {
						rigidCar.AddForce(0, 0, forceNOSEngine[currentTop]);
					} else if(!isInvoked) {
						isInvoked=true;
						Invoke("IncreaseTopSpeed", 0.4f);
					}
				} else {
					NOSSound.pitch=1;
					if(isBrakeSound) {
						isBrakeSound=false;
						engineSound.Play();
						brakeSound.Stop();
					}
					if(tPitchParam <= 1) {
						tPitchParam+=Time.deltaTime*pitchSpeed;
						engineSound.pitch=Mathf.Lerp(engineSound.pitch, gearPitches[currentTop + 1], tPitchParam);
					}
					gameObject.GetComponent<Animator>().SetBool("RacePressed", true);
					gameObject.GetComponent<Animator>().SetBool("BrakePressed", false);
					// Above the cap, for example after boosting or smash mode, a -20 force pulls
					// the car back. Below the cap, the gear's force pushes it up. At or above the
					// cap, a gear-up is scheduled. For car 0 in gear 1, the cap is 20 and the
					// force is 10.
					if(rigidCar.velocity.z > topSpeedArrs[GarageManager.selectedCar, currentTop]) {
						rigidCar.AddForce(0, 0, -20);
					} 
					if(rigidCar.velocity.z < topSpeedArrs[GarageManager.selectedCar, currentTop]) {
						rigidCar.AddForce(0, 0, forceEngine[currentTop]);
					} else if(!isInvoked) {
						isInvoked=true;
						Invoke("IncreaseTopSpeed", 1f);
					}
				}
			} else if(Input.GetKey(KeyCode.DownArrow) || brakePressed) {
				NOSSound.pitch=1f;
				NOSSound.Stop();
				showBrakeSprite=true;
				// Skid trails, skid sprites and the brake sound start only above 20. isBrakeSound
				// makes them fire once per brake press.
				if(rigidCar.velocity.z > 20 && !isBrakeSound) {
					tireRenderer[0].enabled=true;
					tireRenderer[1].enabled=true;
					Brake();
					isBrakeSound=true;
					engineSound.Stop();
					brakeSound.Play();
				}
				BrakeLights.SetActive(true);
				if(tPitchParam >= 0) {
					tPitchParam -= Time.deltaTime*pitchSpeed;
					if (currentTop - 1 >= 0) {
						engineSound.pitch = Mathf.Lerp(engineSound.pitch, gearPitches[0], tPitchParam);
					}
				}
				gameObject.GetComponent<Animator>().SetBool("RacePressed", false);
				gameObject.GetComponent<Animator>().SetBool("BrakePressed", true);
				if(rigidCar.velocity.z > 15) {
					rigidCar.AddForce(0, 0, -35);
				}
			} else if(Input.GetKeyUp(KeyCode.DownArrow)) {
				tireRenderer[0].enabled=false;
				tireRenderer[1].enabled=false;
				showBrakeSprite=false;
				isBrakeSound=false;
				engineSound.Play();
			} else {
				NOSSound.pitch=1f;
				NOSSound.Stop();
				brakeSound.Stop();
				if(tPitchParam > 0) {
					tPitchParam -= Time.deltaTime*pitchSpeed;
					engineSound.pitch=Mathf.Lerp(engineSound.pitch, gearPitches[currentTop], tPitchParam);
				}
				gameObject.GetComponent<Animator>().SetBool("RacePressed", false);
				gameObject.GetComponent<Animator>().SetBool("BrakePressed", false);
				if(currentTop > 0) {
					Debug.Log("CurrentTop");
					if(rigidCar.velocity.z > topSpeedArrs[GarageManager.selectedCar, currentTop - 1]) {
						rigidCar.AddForce(0, 0, -forceEngineReverse);
					} else if(!isInvoked) {
						isInvoked=true;
						Invoke("DecreaseTopSpeed", 1f);
					}
				} else {
					shouldSpawn=false;
					rigidCar.velocity=new Vector3(0, 0, 15);
					if(tPitchParam > 0) {
						tPitchParam -= Time.deltaTime*pitchSpeed;
						if(currentTop > 0) {
							engineSound.pitch=Mathf.Lerp(engineSound.pitch, gearPitches[currentTop - 1], tPitchParam);
						}
					}
				}
			}
			if(!GameManager.accelerometer) {
				// The x limit is checked before the move, so one step can carry the car a little
				// past 6. The tilt limits compare quaternion components, not angles, and the body
				// eases back toward zero when no key is held.
				if((Input.GetKey(KeyCode.RightArrow) || rightPressed) && transform.position.x < 6) {
					transform.Translate((rightLeftSpeed), 0, 0);
					if (carBody.transform.rotation.z <= 0.05) {
						carBody.transform.Rotate(0, carBody.transform.rotation.y, 0.5f);
					} if (carBody.transform.rotation.y <= 0.025) {
						carBody.transform.Rotate(0, 0.5f, carBody.transform.rotation.z);
					}
				}else {
					if (carBody.transform.rotation.z > 0) {
						carBody.transform.Rotate(0, carBody.transform.rotation.y, -0.5f);
					} if (carBody.transform.rotation.y > 0) {
						carBody.transform.Rotate(0, -0.5f, carBody.transform.rotation.z);
					}
				}
				if((Input.GetKey(KeyCode.LeftArrow) || leftPressed) && transform.position.x > -6) {
					transform.Translate(-(rightLeftSpeed), 0, 0);
					if (carBody.transform.rotation.z >= -0.05) {
						carBody.transform.Rotate(0, carBody.transform.rotation.y, -0.5f);
					} if (carBody.transform.rotation.y >= -0.025) {
						carBody.transform.Rotate(0, -0.5f, carBody.transform.rotation.z);
					}
				}else {
					if (carBody.transform.rotation.z < 0) {
						carBody.transform.Rotate(0, carBody.transform.rotation.y, 0.5f);
					} if (carBody.transform.rotation.y < 0) {
						carBody.transform.Rotate(0, 0.5f, carBody.transform.rotation.z);
					}
				}
			} if(GameManager.accelerometer) {
				// Tilt moves the car by acceleration.x / SmoothFactor. The 0.05 dead zone ignores
				// small tilts, and the screen buttons also count here, moving by the touch step.
				if((Input.acceleration.x > 0.05f || rightPressed) && transform.position.x < 6) {
					transform.Translate((rightPressed ? rightLeftSpeed : Input.acceleration.x / SmoothFactor), 0, 0);
					if (carBody.transform.rotation.z <= 0.05f) {
						carBody.transform.Rotate(0, carBody.transform.rotation.y, 0.5f);
					} if (carBody.transform.rotation.y <= 0.025) {
						carBody.transform.Rotate(0, 0.5f, carBody.transform.rotation.z);
					}
				} else {
					if (carBody.transform.rotation.z > 0) {
						carBody.transform.Rotate(0, carBody.transform.rotation.y, -0.5f);
					} if (carBody.transform.rotation.y > 0) {
						carBody.transform.Rotate(0, -0.5f, carBody.transform.rotation.z);
					}
				}
				if((Input.acceleration.x <- 0.05f || leftPressed) && transform.position.x > -6) {
					transform.Translate((leftPressed ? -rightLeftSpeed : Input.acceleration.x / SmoothFactor), 0, 0);
					if (carBody.transform.rotation.z >= -0.05f) {
						carBody.transform.Rotate(0, carBody.transform.rotation.y, -0.5f);
					} if (carBody.transform.rotation.y >= -0.025) {
						carBody.transform.Rotate(0, -0.5f, carBody.transform.rotation.z);
					}
				}else {
					if (carBody.transform.rotation.z < 0) {
						carBody.transform.Rotate(0, carBody.transform.rotation.y, 0.5f);
					} if (carBody.transform.rotation.y < 0) {
						carBody.transform.Rotate(0, 0.5f, carBody.transform.rotation.z);
					}
				}
			}
			// In two-way mode, the car counts as in the opposite lane left of x -1 at 35 or more.
			// The count resets at x -1 or beyond, or below 30. Between 30 and 35 in that lane it
			// neither starts nor resets.
			if(transform.position.x < -1 && GarageManager.isTwoWay && !oppositeLaneEntered && carVel.z >= 35) {
				oppositeLaneEntered=true;
				oppositeLaneBar.SetActive(true);
				Invoke("OppositeLaneTimeCalc", 1);
			} else if(transform.position.x >= -1 || carVel.z < 30) {
				currOppositeLaneTime=0;
				oppositeLaneEntered=false;
				oppositeLaneTopSpeed=0;
				oppositeLaneBar.SetActive(false);
			}
		} else if(GameManager.gameover) {
			NOSSound.Stop();
			brakeSound.Stop();
			hornSound.Stop();
		}
		// Checked every frame, even after game over, so TimeTrialGameOver keeps holding the car at
		// zero velocity.
		if(MissionManager.isObjectiveMet) {
			TimeTrialGameOver();
		}
	}

	/// <summary>
	/// Runs once per second while in the opposite lane. The current streak is added to the total
	/// each second, so a 3-second stay adds 1 + 2 + 3 = 6. The chain stops once Update clears
	/// oppositeLaneEntered.
	/// </summary>
	void OppositeLaneTimeCalc() {
		if(oppositeLaneEntered) {
			currOppositeLaneTime++;
			totalOppositeLaneTime+=currOppositeLaneTime;
			if (topSpeedEntered) {
				oppositeLaneTopSpeed=currOppositeLaneTime;
			} else {
				oppositeLaneTopSpeed=0;
			}
			Invoke("OppositeLaneTimeCalc", 1);
		}
	}

	/// <summary>
	/// Each second above 50 adds to both the current and the run-long counters. When the speed
	/// drops, the current count and topSpeedEntered are cleared so Update can start a new streak.
	/// </summary>
	void IncrementTopSpeedTime() {
		if(rigidCar.velocity.z > 50) {
			FxFirework.SetActive(true);
			topSpeedBar.SetActive(true);
			topSpeedCurrentTime++;
			topSpeedTime++;
			Invoke("IncrementTopSpeedTime", 1);
		} else {
			FxFirework.SetActive(false);
			topSpeedBar.SetActive(false);
			topSpeedCurrentTime=0;
			topSpeedEntered=false;
		}
	}

	/// <summary>
	/// Raises the boost pitch by 0.01 every 0.1 s while the boost is held and charged, so going
	/// from 1 to 7 takes about 60 s. Past 7, the pitch snaps to 1 and the chain stops.
	/// </summary>
	void NOSPitch() {
		if(NOSPressed || Input.GetKey(KeyCode.Space)) {
			if(NOS > 0) {
				if(NOSSound.pitch <= 7) {
					NOSSound.pitch+=0.01f;
					Invoke("NOSPitch", 0.1f);
				} else {
					NOSSound.pitch = 1f;
				}
			}
		}
	}

	private void GearUp() {
		started=true;
		if(rigidCar.velocity.z == 20) {
			if(rigidCar.velocity.z < 35.5) {
				gameObject.GetComponent<Animator>().SetBool("GearUp", true);
				
			} else {
				gameObject.GetComponent<Animator>().SetBool("GearUp", false);
				
			} 
		} else {
			gameObject.GetComponent<Animator>().SetBool("GearUp", false);
		}
	}

	/// <summary>
	/// Screen button handlers are ignored after game over, so the flags keep their last value.
	/// </summary>
	public void RaceBtnDown() {
		if(!GameManager.gameover) {
			racePressed=true;
		}
	}

	public void RaceBtnUp() {
		if(!GameManager.gameover) {
			racePressed=false;
		}
	}

	public void RightBtnDown() {
		if(!GameManager.gameover) {
			rightPressed=true;
		}
	}

	public void RightBtnUp() {
		if(!GameManager.gameover) {
			rightPressed=false;
		}
	}

	public void LeftBtnDown() {
		if(!GameManager.gameover) {
			leftPressed=true;
		}
	}

	public void LeftBtnUp() {
		if(!GameManager.gameover) {
			leftPressed=false;
		}
	}

	public void BrakeDown() {
		if(!GameManager.gameover) {
			brakePressed=true;
		}
	}

	/// <summary>
	/// Mirrors the keyboard release branch in Update: it ends the skid trails and sprite loop and
	/// restarts the engine loop.
	/// </summary>
	public void BrakeUp() {
		if(!GameManager.gameover) {
			tireRenderer[0].enabled=false;
			tireRenderer[1].enabled=false;
			showBrakeSprite=false;
			isBrakeSound=false;
			engineSound.Play();
			brakePressed=false;
		}
	}

	public void HornBtnDown() {
		hornPressed=true;
	}

	/// <summary>
	/// Horn and boost handlers are not gated by game over; Update stops those sounds itself once
	/// the game is over.
	/// </summary>
	public void HornBtnUp() {
		hornCalled=false;
		hornPressed=false;
		hornSound.Stop();
	}

	public void NOSBtnDown() {
		NOSPressed=true;
	}

	public void NOSBtnUp() {
		NOSCalled=false;
		NOSPressed=false;
		NOSSound.Stop();
	}

	/// <summary>
	/// Game type 0 ends the run on a hit with live traffic. Other types lock the car and respawn
	/// it on a hit with traffic. Other objects crash nothing.
	/// </summary>
	void OnCollisionEnter(Collision other) {
		if(GarageManager.gameType == 0) {
			// Renaming and retagging the hit car means it is no longer matched as Traffic, so the
			// same car cannot end the run twice.
			if(other.gameObject.tag == "Traffic" && other.gameObject.name != "Tagged") {
				if(GameObject.Find("Siren")) {
					GameObject.Find("Siren").SetActive(false);
				}
				engineSound.clip = crashClips[clipToPlay];
				engineSound.loop=false;
				engineSound.Play();
				FxExplosion.transform.position=other.contacts[0].point;
				FxExplosion.SetActive(true);
				brakeSound.Stop();
				gameObject.GetComponent<BoxCollider>().enabled=false;
				other.gameObject.GetComponent<TrafficCarScript>().slowSpeed=0;
				other.gameObject.GetComponent<TrafficCarScript>().SlowDown();
				other.gameObject.name="Tagged";
				other.gameObject.tag="Tagged";
				// The follow script is turned off, and the camera gets its own gravity-free body
				// moving at z 15 with drag 1, so it drifts ahead and slows after the crash.
				cam.GetComponent<camMove>().enabled=false;			
				cam.AddComponent<Rigidbody>();
				cam.GetComponent<Rigidbody>().useGravity=false;
				cam.GetComponent<Rigidbody>().drag=1f;
				cam.GetComponent<Rigidbody>().velocity=new Vector3(0, 0, 15);
				gameObject.GetComponent<Rigidbody>().mass=10000f;
				rigidCar.velocity=Vector3.zero;
				gameObject.GetComponent<BoxCollider>().enabled=true;
				oppositeLaneBar.SetActive(false);
				GameManager.gameover=true;
			}
		} else if(other.gameObject.tag == "Traffic") {
			// carLocked stops driving in Update. The hit car is renamed and retagged, and
			// bringNewCar runs 1.5 s later.
			carLocked=true;
			if(siren) {
				siren.SetActive(false);
			}
			engineSound.clip = crashClips[clipToPlay];
			engineSound.loop=false;
			engineSound.Play();
			FxExplosion.transform.position=other.contacts[0].point;
			FxExplosion.SetActive(true);
			brakeSound.Stop();
			other.gameObject.GetComponent<TrafficCarScript>().slowSpeed=0;
			other.gameObject.GetComponent<TrafficCarScript>().SlowDown();
			other.gameObject.name="Tagged";
			other.gameObject.tag="Tagged";
			Debug.Log("HAREEEEE");
			rigidCar.velocity=Vector3.zero;
			rigidCar.angularVelocity=Vector3.zero;
			// The body's child collider becomes a trigger so the respawned car passes through
			// traffic. EnableCollider restores it 2 s after bringNewCar.
			carBody.transform.GetChild(0).GetComponent<BoxCollider>().isTrigger = true;
			Invoke("bringNewCar", 1.5f);
		}
	}

	/// <summary>
	/// Clears every Traffic object and one Tagged object, moves the car to x 0 15 units ahead in
	/// gear 0, and restores the looping engine clip and the camera follow.
	/// </summary>
	void bringNewCar() {
		carLocked = false;
		FxExplosion.SetActive(false);
		GameObject[] trafficCars=GameObject.FindGameObjectsWithTag("Traffic");
		for (int i=0; i<trafficCars.Length; i++) {
			Destroy(trafficCars[i]);
		}
		Destroy(GameObject.FindGameObjectWithTag("Tagged"));
		currentTop=0;
		gameObject.transform.position=new Vector3(0, 0, gameObject.transform.position.z + 15);
		if(siren) {
			siren.SetActive(true);
		}
		engineSound.clip=engineClip;
		engineSound.pitch=1;
		engineSound.loop=true;
		engineSound.Play();
		brakeSound.Stop();
		cam.GetComponent<camMove>().enabled=true;
		gameObject.GetComponent<Rigidbody>().drag=0f;
		rigidCar.angularVelocity=Vector3.zero;
		CarAnimator.SetBool("GameOver", false);
		rigidCar.velocity = new Vector3(0, 0, 15);
		Invoke("EnableCollider", 2f);
	}
	void EnableCollider() {
		carBody.transform.GetChild(0).GetComponent<BoxCollider>().isTrigger = false;
	}

	/// <summary>
	/// A near miss is a trigger contact with traffic. Marking the car "tagged" in lower case counts
	/// each car once; this differs from the "Tagged" name the collision code uses.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if(other.gameObject.tag == "Traffic" && !GameManager.gameover && other.gameObject.name != "tagged") {
			if (NOS < 100) {
				NOS += 10;
			}
			NOSSlider.value=NOS;
			NOSSlider.gameObject.SetActive(true);
			nosBtn.SetActive(true);
			other.gameObject.name = "tagged";
			// Left of x -1, the same near miss also counts toward the opposite-lane totals.
			if(transform.position.x < -1) {
				closeCallsOpposite++;
			} 
			closeCalls++;
			closeComboTime=1.5f;
			if(transform.position.x < -1) {
				oppositeCloseXP++;
			}
			closeXP++;
			// The first near miss of a combo starts the countdown. The fifth starts smash mode for
			// 10 s and resets the combo count to 0. The combo sound pitch rises 0.1 per near miss
			// until it reaches at least 1.5.
			if(closeXP == 1) {
				closeComboBar.GetComponent<AudioSource>().pitch=1f;
				FXCOMBO.SetActive(true);
				Invoke("DecrementCloseComboTime", 0f);
			} else {
				if (closeXP == 5) {
					smashMode=true;
					GetComponent<BoxCollider>().enabled=false;
					carBody.transform.GetChild(0).GetComponent<BoxCollider>().isTrigger=true;
					closeXP=0;
					carSmasher.SetActive(true);
					Invoke("DisableSmasherMode", 10);
				}
				if (closeComboBar.GetComponent<AudioSource>().pitch < 1.5f) {
					closeComboBar.GetComponent<AudioSource>().pitch += 0.1f;
				}
			}
			closeComboBar.SetActive(true);
			closeComboBar.GetComponent<AudioSource>().Play();
			nearMissTxt.gameObject.SetActive(true);
			Invoke("Disable", 0.5f);
		}
	}

	/// <summary>
	/// Counts each finished smash mode. The main collider comes back at once, and the body's child
	/// collider stops being a trigger 1.5 s later.
	/// </summary>
	public void DisableSmasherMode() {
		totalComboModes++;
		smashMode=false;
		Invoke("EnableCollider", 1.5f);
		GetComponent<BoxCollider>().enabled=true;
		closeXP=0;
		carSmasher.SetActive(false);
	}

	/// <summary>
	/// The first call sees 1.5 and lowers it to 0, then checks again 1.5 s later. A new near miss
	/// in between sets it back to 1.5 and keeps the chain going; otherwise the combo ends.
	/// Subtracting 1.5 from 1.5 gives exactly 0, so the equality test holds.
	/// </summary>
	void DecrementCloseComboTime() {
		if(closeComboTime == 0) {
			FXCOMBO.SetActive(false);
			closeComboBar.SetActive(false);
			closeXP=0;
			oppositeCloseXP=0;
			closeCombosTxt.text="X" + closeXP;
			closeComboTime=0;
		} else {
			closeComboTime-=1.5f;
			Invoke("DecrementCloseComboTime", 1.5f);
		}
	}

	void Disable() {
		nearMissTxt.gameObject.SetActive(false);
	}

	/// <summary>
	/// Spawns a skid sprite at each wheel, then reschedules itself with zero delay. The loop runs
	/// until the speed is 20 or less or a brake release clears showBrakeSprite.
	/// </summary>
	void Brake() {
		if(rigidCar.velocity.z>20 && showBrakeSprite) {
			Instantiate(brakeSprite, wheelPos[0].position, brakeSprite.transform.rotation);
			Instantiate(brakeSprite, wheelPos[1].position, brakeSprite.transform.rotation);
			Invoke("Brake", 0f);
		}
	}

	/// <summary>
	/// Flips the setting, enables or disables every car, smasher, combo and siren AudioSource, and
	/// saves the new value.
	/// </summary>
	public void SoundToggle() {
		if(sound == 0){
			sound = 1;
			engineSound.gameObject.GetComponent<AudioSource>().enabled =true;
			brakeSound.gameObject.GetComponent<AudioSource>().enabled =true;
			hornSound.gameObject.GetComponent<AudioSource>().enabled =true;
			NOSSound.gameObject.GetComponent<AudioSource>().enabled =true;
			carSmasher.GetComponent<AudioSource>().enabled =true;
			carSmasher.transform.GetChild(0).GetComponent<AudioSource>().enabled =true;
			carSmasher.transform.GetChild(1).GetComponent<AudioSource>().enabled =true;
			carSmasher.transform.GetChild(2).GetComponent<AudioSource>().enabled =true;
			closeComboBar.GetComponent<AudioSource>().enabled = true;
			if(siren) {
				siren.GetComponent<AudioSource>().enabled =true;
			}
			PlayerPrefs.SetInt(MenuManager.soundKEY, sound);
		}else{
			sound = 0;
			engineSound.gameObject.GetComponent<AudioSource>().enabled = false;
			brakeSound.gameObject.GetComponent<AudioSource>().enabled = false;
			hornSound.gameObject.GetComponent<AudioSource>().enabled = false;
			NOSSound.gameObject.GetComponent<AudioSource>().enabled = false;
			carSmasher.GetComponent<AudioSource>().enabled = false;
			carSmasher.transform.GetChild(0).GetComponent<AudioSource>().enabled = false;
			carSmasher.transform.GetChild(1).GetComponent<AudioSource>().enabled = false;
			carSmasher.transform.GetChild(2).GetComponent<AudioSource>().enabled = false;
			closeComboBar.GetComponent<AudioSource>().enabled = false;
			if(siren) {
				siren.GetComponent<AudioSource>().enabled = false;
			}
			PlayerPrefs.SetInt(MenuManager.soundKEY, sound);
		}
	}

	/// <summary>
	/// Applies the stored setting without saving it.
	/// </summary>
	public void SetSound() {
		if(sound == 1){
			engineSound.gameObject.GetComponent<AudioSource>().enabled =true;
			brakeSound.gameObject.GetComponent<AudioSource>().enabled =true;
			hornSound.gameObject.GetComponent<AudioSource>().enabled =true;
			NOSSound.gameObject.GetComponent<AudioSource>().enabled =true;
			carSmasher.GetComponent<AudioSource>().enabled =true;
			carSmasher.transform.GetChild(0).GetComponent<AudioSource>().enabled =true;
			carSmasher.transform.GetChild(1).GetComponent<AudioSource>().enabled =true;
			carSmasher.transform.GetChild(2).GetComponent<AudioSource>().enabled =true;
			closeComboBar.GetComponent<AudioSource>().enabled = true;
			if(siren) {
				siren.GetComponent<AudioSource>().enabled =true;
			}
		}else{
			engineSound.gameObject.GetComponent<AudioSource>().enabled = false;
			brakeSound.gameObject.GetComponent<AudioSource>().enabled = false;
			hornSound.gameObject.GetComponent<AudioSource>().enabled = false;
			NOSSound.gameObject.GetComponent<AudioSource>().enabled = false;
			carSmasher.GetComponent<AudioSource>().enabled = false;
			carSmasher.transform.GetChild(0).GetComponent<AudioSource>().enabled = false;
			carSmasher.transform.GetChild(1).GetComponent<AudioSource>().enabled = false;
			carSmasher.transform.GetChild(2).GetComponent<AudioSource>().enabled = false;
			closeComboBar.GetComponent<AudioSource>().enabled = false;
			if(siren) {
				siren.GetComponent<AudioSource>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Called every frame while the mission objective is met, so the car stays stopped and the
	/// GameOver animation flag stays set.
	/// </summary>
	public void TimeTrialGameOver() {
		if(siren) {
			siren.SetActive(false);
		}
		engineSound.Stop();
		brakeSound.Stop();
		oppositeLaneBar.SetActive(false);
		CarAnimator.SetBool("GameOver", true);
		rigidCar.velocity=Vector3.zero;
		rigidCar.angularVelocity=Vector3.zero;
	}
	/// <summary>
	/// Plays the crash clip and hands the camera its own drifting body, as a game-type-0 crash
	/// does. It does not set gameover or zero the car's velocity.
	/// </summary>
	public void MissionCompleteForCareer() {
		if(GameObject.Find("Siren")) {
			GameObject.Find("Siren").SetActive(false);
		}
		engineSound.clip = crashClips[clipToPlay];
		engineSound.loop=false;
		engineSound.Play();
		brakeSound.Stop();
		gameObject.GetComponent<BoxCollider>().enabled=false;
		
		cam.GetComponent<camMove>().enabled=false;            
		cam.AddComponent<Rigidbody>();
		cam.GetComponent<Rigidbody>().useGravity=false;
		cam.GetComponent<Rigidbody>().drag=1f;
		cam.GetComponent<Rigidbody>().velocity=new Vector3(0, 0, 15);
		gameObject.GetComponent<Rigidbody>().mass=10000f;
        
		gameObject.GetComponent<BoxCollider>().enabled=true;
		oppositeLaneBar.SetActive(false);
		
		Debug.Log("Game over called");
	}
}
