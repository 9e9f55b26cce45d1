/*
 * Runs one gameplay round. Awake reads mode flags from GarageManager and settings from
 * PlayerPrefs, turns on the chosen car, applies the saved audio and control choices, and starts a
 * one-second countdown in non-career time trial. Update measures distance, works the score out
 * from it and from CarAnimMovement's counters, and moves two terrain pieces ahead of the player in
 * turn. Once the static gameover flag is set, Update runs GAMEOVERFNC a single time; it pays out
 * cash, saves a new best score and shows the score panel. The button handlers reload scenes,
 * pause, resume and toggle sound, music and controls.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {
	public static float dist;
	/// <summary>
	/// Static fields keep their values across scene loads, so Awake clears gameover and
	/// gameOverCalled. gameOverCalled ensures the game-over routine runs only once per round.
	/// </summary>
	public static bool gameover, accelerometer, gameOverCalled;
	private Text DistanceTxt;
	public Material roadMat;
	private GameObject player, timeBar;
	private Rigidbody rbPlayer;
	public GameObject P1, P2, P3, P4, P5, P6;
	public GameObject scorePanel, newBestImg;
	public static int money;
	public static string HSENDLESSKEY = "HS";
	public static string HSTIMETRIALKEY = "HSTIMETRIAL";
	public static int score, HS;
	public GameObject FXExplosion;
	float playerTerrainDist, playerPrevTerrainDist;
	public Text totalDistTxt, distCashTxt, totalCloseCallsTxt, closeCallsCashTxt, totalTopspeedTxt, topspeedCashTxt, totalCashTxt, totalScoreTxt;
	public static int RoadOffsetZ = 100;
	/// <summary>
	/// Z position where the next terrain piece is placed; each swap adds 2699.8 to it.
	/// </summary>
	float ZOFFSET = 83;
	public GameObject[] Terrains;
	GameObject CurrentTerrain;
	
	
	
	int terrainIndex, movement;
	int music = 1, sound = 1;
	public AudioSource musicSource;
	public AudioSource newBestSource;
	public AudioClip[] musics;
	[Header(" BUTTONS REF")]
	public GameObject soundBtn, musicBtn,accelBtn,manualBtn,pauseBtn;
	public Sprite soundOn,soundOff;
	/// <summary>
	/// time is the time-trial countdown in seconds and is reset to 100 in Awake. TimesPlayed is
	/// only ever incremented, so it keeps counting rounds across scene reloads.
	/// </summary>
	public static int time = 100, TimesPlayed;
	Text TimeTxt, scoreMainTxt;
	MissionManager missionMgr;
	GameObject Canvaz;
	void Awake(){
		gameOverCalled = false;
		gameover = false;
		// Career mode always plays on the two-way road.
		if (GarageManager.isCareer) {
			GarageManager.isTwoWay = true;
		}
		
		time = 100;
		Time.timeScale = 1;
		if (GarageManager.isCareer) {
			missionMgr = GameObject.Find ("MissionManager").GetComponent<MissionManager> ();
		}
		// CAR ACTIVATE
		if (GarageManager.selectedCar == 0) {
			P1.SetActive (true);
		}
		if (GarageManager.selectedCar == 1) {
			P2.SetActive (true);
		}
		if (GarageManager.selectedCar == 2) {
			P3.SetActive (true);
		}
		if (GarageManager.selectedCar == 3) {
			P4.SetActive (true);
		}
		if (GarageManager.selectedCar == 4) {
			P5.SetActive (true);
		}
		if (GarageManager.selectedCar == 5) {
			P6.SetActive (true);
		}
		// TimeTxt and timeBar are looked up only outside career mode, and every later use of them
		// is also guarded by !isCareer.
		if (!GarageManager.isCareer) {
			timeBar = GameObject.Find ("TimeBar"); 
			TimeTxt = GameObject.Find ("TimeTxt").GetComponent<Text> (); timeBar.SetActive (false);
		}
		scoreMainTxt = GameObject.Find ("ScoreTxtMain").GetComponent<Text> (); 
		// GAMETYPE
		if (GarageManager.gameType == 1 && !GarageManager.isCareer) {	
			timeBar.SetActive (true);
		} else if (!GarageManager.isCareer && GarageManager.gameType != 0) {
			timeBar.SetActive (false);
		}
		// HIGH SCORE
		if (GarageManager.gameType == 0) {
			HS = PlayerPrefs.GetInt (HSENDLESSKEY, 0);
		} else if (GarageManager.gameType == 1) {
			HS = PlayerPrefs.GetInt (HSTIMETRIALKEY, 0);
		}
		money = 0;
		score = 0;
		dist = 0;
		// Get Configs
		music = PlayerPrefs.GetInt (MenuManager.musicKEY, 1);
		sound = PlayerPrefs.GetInt (MenuManager.soundKEY, 1);
		movement = PlayerPrefs.GetInt (MenuManager.movementKEY, 1);
		// Configs
		musicSource.clip = musics [Random.Range (0, musics.Length)];
		musicSource.Play ();
		if (music == 0) {
			musicBtn.GetComponent<Image> ().sprite = soundOff;
			musicSource.gameObject.SetActive (false);
		} else {
			musicBtn.GetComponent<Image> ().sprite = soundOn;
			musicSource.gameObject.SetActive (true);
		}
		if (sound == 0) {
			newBestSource.gameObject.SetActive (false); soundBtn.GetComponent<Image> ().sprite = soundOff;
		} else {
			newBestSource.gameObject.SetActive (true);
			soundBtn.GetComponent<Image> ().sprite = soundOn;
		}
		Canvaz = GameObject.FindGameObjectWithTag ("Canvas");
		// The saved movement value chooses which of the first two Canvas children and which button
		// are shown; ControlsBtn uses the same pairing.
		if (movement == 0) {
			accelBtn.SetActive (true);
			manualBtn.SetActive (false);
			Canvaz.transform.GetChild (0).gameObject.SetActive (true);
			Canvaz.transform.GetChild (1).gameObject.SetActive (false);
			accelerometer = false;
		} else {
			accelBtn.SetActive (false);
			manualBtn.SetActive (true);
			Canvaz.transform.GetChild (1).gameObject.SetActive (true);
			Canvaz.transform.GetChild (0).gameObject.SetActive (false);
			accelerometer = true;
		}
		DistanceTxt = GameObject.Find ("DistanceText").GetComponent<Text> ();
		RoadOffsetZ = 100;
		player = GameObject.FindGameObjectWithTag ("Player");
		rbPlayer = player.GetComponent<Rigidbody> ();
		
		// Timer needs TimeTxt and player, so it is started only after both have been assigned.
		if (GarageManager.gameType == 1 && !GarageManager.isCareer) {
			Timer (); 
		}
		// TERRAIN
		CurrentTerrain = Terrains [terrainIndex];
		GoogleAnalytics.instance.LogScreen("Blocky Taffic Rush: Gameplay Scene");
	}
	
	/// <summary>
	/// Shows the remaining seconds, then calls itself again one second later until time reaches 0.
	/// At that point it ends the run through CarAnimMovement and sets gameover. Starting from 100,
	/// the text reads 100, 99, … 0, so a trial lasts about 100 s. Invoke runs on scaled time, so
	/// pausing stops the countdown.
	/// </summary>
	void Timer(){
		TimeTxt.text = ""+time;
		if (time == 0) {
			player.GetComponent<CarAnimMovement> ().TimeTrialGameOver(); gameover = true;
		} else {
			time--; 
			Invoke ("Timer", 1);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Update checks gameover every frame, so the flag can be set from anywhere and still be
		// handled exactly once.
		if (!gameOverCalled && gameover) {
			gameOverCalled = true;
			GAMEOVERFNC ();
		}
		// Outside career mode, distance is measured from the world origin. In career mode it is
		// measured from the mission's start object, but only after MissionManager.tapped is set.
		if (!GarageManager.isCareer) {
			dist = Vector3.Distance (player.transform.position, Vector3.zero);
		} else if (MissionManager.tapped) {
			// DISTANCE TO BOOSTER
			dist = Vector3.Distance (player.transform.position, missionMgr.startDistance.transform.position);
		}
		// Distance from the current terrain
		playerTerrainDist = Vector3.Distance (player.transform.position, CurrentTerrain.transform.position);
		// After game over the distance and score text stop updating.
		if (gameover == false) {
			if (dist >= 1000) {
				DistanceTxt.text = "" + (dist/1000).ToString ("f2") + " km";
			} else {
				DistanceTxt.text = "" + dist.ToString ("f0") + " m";
			}
			// Score Calc
			score = Mathf.RoundToInt((dist / 1000) * 1000 + (CarAnimMovement.closeCalls*500) + (CarAnimMovement.topSpeedTime*100));
			scoreMainTxt.text = "" + score;
		}
		
		// Once the player is more than 1900 units from the current piece, the other piece moves
		// 2699.8 further along z and becomes current. The index wraps 0, 1, 0, so the first swap
		// puts Terrains[1] at z 2782.8 and the next puts Terrains[0] at 5482.6.
		if (playerTerrainDist > 1900) {
			// Swap terrains
			terrainIndex++;
			if (terrainIndex > 1) {
				terrainIndex = 0;
			}
			
			ZOFFSET += 2699.8f;
			
			
			// Set Terrain
			CurrentTerrain = Terrains [terrainIndex];
			Terrains [terrainIndex].transform.position = new Vector3 (132.8f, 74.4f, ZOFFSET);
			Terrains [terrainIndex].tag = "CurrentTerrain";
			// Untag previous terrains
			if (terrainIndex >= 1) {
				Terrains [0].tag = "Untagged";
			} else {
				Terrains [1].tag = "Untagged";
			}
		}
		
	}
	/// <summary>
	/// Payout is 500 per km, 50 per close call and 10 per top-speed unit. For example, 2.5 km, 4
	/// close calls and 6 units give 1250 + 200 + 60 = 1510, which is added to the saved cash.
	/// </summary>
	void GAMEOVERFNC(){
		player.GetComponent<CarAnimMovement> ().topSpeedEntered = false;
		player.GetComponent<CarAnimMovement> ().oppositeLaneEntered = false;
		player.GetComponent<CarAnimMovement> ().DisableSmasherMode ();
		if (GameObject.Find ("Target Bar"))
			GameObject.Find ("Target Bar").SetActive (false);
		TimesPlayed++;
		
		musicSource.volume = 0.2f;
		GameObject.FindGameObjectWithTag ("Canvas").SetActive (false);
		pauseBtn.SetActive (false);
		totalDistTxt.text = "TOTAL DISTANCE : \t" + (dist / 1000).ToString ("f2");
		money += Mathf.RoundToInt ((dist / 1000) * 500);
		totalCloseCallsTxt.text = "CLOSE OVERTAKES : \t" + CarAnimMovement.closeCalls;
		money += CarAnimMovement.closeCalls * 50;
		totalTopspeedTxt.text = "TOTAL TOPSPEED : \t" + CarAnimMovement.topSpeedTime;
		money += CarAnimMovement.topSpeedTime * 10;
		scoreMainTxt.text = ""+score;
		PlayerPrefs.SetInt (GarageManager.playerCashKEY, PlayerPrefs.GetInt (GarageManager.playerCashKEY, 0) + money);
		// IF NEW BEST SCORE
		if (score > HS) {
			newBestSource.Play (); 
			newBestImg.SetActive (true);
			// set HS value
			if (GarageManager.gameType == 0) {
				PlayerPrefs.SetInt (HSENDLESSKEY, score);
			} else if (GarageManager.gameType == 1) {
				PlayerPrefs.SetInt (HSTIMETRIALKEY, score);
			}
		}
		if (!GarageManager.isCareer) {
			scorePanel.SetActive (true);
			if (GarageManager.gameType != 0)
				timeBar.SetActive (false);
		} else {
			scorePanel.SetActive (true);
		}
	}
	/// <summary>
	/// Reloading the scene runs Awake again, which resets the static round state.
	/// </summary>
	public void Restart(){
		// START THE SCENE
		Application.LoadLevel (Application.loadedLevel);
	}
	public void GarageBtn(){
		// activeMissionCanvas false tells GarageManager.Awake in the next scene to leave the
		// mission canvas hidden.
		GarageManager.activeMissionCanvas = false; AdmobAd.Instance().ShowInterstitialAd();AdmobAd.Instance().LoadInterstitialAd(true); // ADS ---->>
		Application.LoadLevel (Application.loadedLevel);
		// START THE SCNEE
		Application.LoadLevel (1);
	}
	public void MissionMenuBtn(){
		// Setting this true makes GarageManager.Awake open the mission canvas when scene 1 loads.
		GarageManager.activeMissionCanvas = true;
		AdmobAd.Instance().ShowInterstitialAd();AdmobAd.Instance().LoadInterstitialAd(true);
		Application.LoadLevel (Application.loadedLevel);
		// START THE SCNEE
		Application.LoadLevel (1);
	}
	public void MainMenuBtn(){
		AdmobAd.Instance().ShowInterstitialAd();AdmobAd.Instance().LoadInterstitialAd(true);
		Application.LoadLevel ("Main Menu");
	}
	// PAUSE
	public void PauseBtn(){
		// A time scale of 0 freezes physics and every Invoke, including the Timer countdown.
		Time.timeScale = 0;
	}
	// RESUME
	public void Resume(){
		AdmobAd.Instance().ShowInterstitialAd();AdmobAd.Instance().LoadInterstitialAd(true);
		Time.timeScale = 1;
		// Switches the selected car on again using the same 0 to 5 mapping as Awake.
		if (GarageManager.selectedCar == 0) {
			P1.SetActive (true);
		}
		if (GarageManager.selectedCar == 1) {
			P2.SetActive (true);
		}
		if (GarageManager.selectedCar == 2) {
			P3.SetActive (true);
		}
		if (GarageManager.selectedCar == 3) {
			P4.SetActive (true);
		}
		if (GarageManager.selectedCar == 4) {
			P5.SetActive (true);
		}
		if (GarageManager.selectedCar == 5) {
			P6.SetActive (true);
		}
	}
	public void SoundToggle(){
		// CarAnimMovement.SoundToggle runs first; the button icon and newBestSource then follow
		// whatever sound value is stored in PlayerPrefs after that call.
		player.GetComponent<CarAnimMovement> ().SoundToggle ();
		sound = PlayerPrefs.GetInt (MenuManager.soundKEY, 1);
		if (sound == 0) {
			newBestSource.gameObject.SetActive (false);
			soundBtn.GetComponent<Image> ().sprite = soundOff;
		} else {
			 newBestSource.gameObject.SetActive (true);
			soundBtn.GetComponent<Image> ().sprite = soundOn;
		}
	}
	public void MusicToggle(){
		// Flips the cached music flag and saves it under the shared key, which this Awake and
		// GarageManager.Awake both read.
		if (music == 1) {
			music = 0;
			musicBtn.GetComponent<Image> ().sprite = soundOff;
			musicSource.gameObject.SetActive (false);
			PlayerPrefs.SetInt (MenuManager.musicKEY, music);
		} else {
			music = 1;
			musicBtn.GetComponent<Image> ().sprite = soundOn;
			musicSource.gameObject.SetActive (true);
			PlayerPrefs.SetInt (MenuManager.musicKEY, music);
		}
	}
	public void ControlsBtn(){
		print (movement);
		// Reads the stored value again before flipping it: 1 becomes 0 (first Canvas child,
		// accelerometer off) and 0 becomes 1, matching what Awake applies.
		movement = PlayerPrefs.GetInt (MenuManager.movementKEY,1);
		if (movement == 1) {
			movement = 0;
			PlayerPrefs.SetInt(MenuManager.movementKEY,movement);
			accelerometer = false;
			Canvaz.transform.GetChild(0).gameObject.SetActive(true);
			Canvaz.transform.GetChild(1).gameObject.SetActive(false);
			accelBtn.SetActive(true);
			manualBtn.SetActive(false);
		} else {
			movement = 1;
			PlayerPrefs.SetInt(MenuManager.movementKEY,movement);
			accelerometer = true;
			Canvaz.transform.GetChild(1).gameObject.SetActive(true);
			Canvaz.transform.GetChild(0).gameObject.SetActive(false);
			accelBtn.SetActive(false);
			manualBtn.SetActive(true);
		}
	}
	/// <summary>
	/// Static helper that shows an interstitial ad and requests the next one.
	/// </summary>
	public static void ShowInterstitial(){
		AdmobAd.Instance().ShowInterstitialAd();AdmobAd.Instance().LoadInterstitialAd(true);
	}
}
