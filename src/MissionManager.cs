/*
 * Runs one career mission in the driving scene. On load it resets the shared run flags, fills the
 * title and objective text for MissionMenuScript.missionID, and hides the target bar and the
 * selected car's canvas. Tapped then starts the run by showing them. Every frame, checkObjectives
 * compares CarAnimMovement and GameManager counters with the mission's target and writes the
 * progress text. The first time the goal is met while the game is not over, MissionComplete saves
 * progress and ends the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionManager : MonoBehaviour
{
	/// <summary>
	/// Static, so its value outlives the scene. Awake clears it and Tapped sets it, so it becomes
	/// true only once the player has started this run.
	/// </summary>
	public static bool tapped;

	public GameObject targetBar;
	public GameObject startTargetBar;
	public GameObject missionAccompImg;
	public GameObject missionFailedImg;
	GameObject carCanvas;

	Transform playerTransform;
	public static bool isObjectiveMet = false;

	public GameObject startDistance;

	Text MissionRemainingTxt;
	Text MissionTxt;
	Text MissionTitleTxt;

	void Awake()
	{
		Debug.Log("HEREEEE");
		Time.timeScale = 1f;
		tapped = false;
		isObjectiveMet = false;
		startDistance = null;
		startDistance = new GameObject();

		MissionRemainingTxt = GameObject.Find("MissionRemTxt").GetComponent<Text>();
		MissionTxt = GameObject.Find("MissionTxt").GetComponent<Text>();
		MissionTitleTxt = GameObject.Find("MissionTitle").GetComponent<Text>();
		targetBar.SetActive(false);


		// Both texts index MissionMenuScript's parallel arrays with the id chosen in the menu, so
		// the id must fall within their ten entries.
		MissionTitleTxt.text = MissionMenuScript.missionShortObjective[MissionMenuScript.missionID];
		MissionTxt.text = MissionMenuScript.missionObjective[MissionMenuScript.missionID];
	}

	void Start()
	{
		Debug.Log("CanvasCar" + (GarageManager.selectedCar + 1));
		playerTransform = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
		// Car canvases are numbered from one, so selectedCar 0 finds CanvasCar1. This runs after
		// Awake, and the canvas stays hidden until Tapped.
		carCanvas = GameObject.Find("CanvasCar" + (GarageManager.selectedCar + 1));
		carCanvas.SetActive(false);
	}
	
	
	void MissionComplete()
	{
		// Progress is stored as the highest unlocked mission index and is only ever raised.
		// Finishing mission 3 stores 4 unless a larger value is already saved. MissionMenuScript
		// locks every button whose index is above this value.
		PlayerPrefs.SetInt(MissionMenuScript.missionLockKEY, Mathf.Max(PlayerPrefs.GetInt(MissionMenuScript.missionLockKEY, 0), MissionMenuScript.missionID + 1));
		targetBar.SetActive(false);
		missionAccompImg.SetActive(true);
		missionFailedImg.SetActive(false);

		playerTransform.gameObject.GetComponent<CarAnimMovement>().MissionCompleteForCareer();
		GameManager.gameover = true;
	}
	void Update()
	{
		// isObjectiveMet is cleared only when a run starts (here in Awake and in
		// CarAnimMovement.RESET), so once it is set this returns true on every later frame.
		// MissionComplete ends the run, so it runs once.
		if (checkObjectives() && !GameManager.gameover)
		{
			MissionComplete();
		}

	}

	bool checkObjectives()
	{
		// Each block handles one missionID: it writes progress over target into the remaining text
		// and latches isObjectiveMet at the threshold. An id with no block leaves the text alone
		// and returns the flag unchanged.
		if (MissionMenuScript.missionID == 0)		// Dist
		{
			string tempDist = string.Empty;
			// From 1000 up the distance shows in kilometres with two decimals, so 1234 becomes
			// "1.23 km". Below that it shows whole metres, so 347.6 becomes "348 m".
			if (GameManager.dist >= 1000)
			{
				tempDist = string.Empty + (GameManager.dist / 1000f).ToString("f2") + " km";
			}
			else
			{
				tempDist = string.Empty + GameManager.dist.ToString("f0") + " m";					
			}

			MissionRemainingTxt.text = tempDist + " / 500m";
			if (GameManager.dist >= 500f)
			{
				isObjectiveMet = true;
			}
		}

		
		if (MissionMenuScript.missionID == 1)		// Close calls
		{
			Debug.Log(MissionMenuScript.missionID);
			MissionRemainingTxt.text = CarAnimMovement.closeCalls + " / 5";
			if (CarAnimMovement.closeCalls >= 5)
			{
				isObjectiveMet = true;
			}
		}
		
		if (MissionMenuScript.missionID == 2)		// Close XP calls
		{
			Debug.Log(MissionMenuScript.missionID);
			MissionRemainingTxt.text = CarAnimMovement.closeXP + " / 3";
			if (CarAnimMovement.closeXP >= 3)
			{
				isObjectiveMet = true;
			}
		}

		if (MissionMenuScript.missionID == 3)		// Opp Lane time
		{
			Debug.Log(MissionMenuScript.missionID);
			MissionRemainingTxt.text = CarAnimMovement.currOppositeLaneTime + "s" + " / 15s";
			if (CarAnimMovement.currOppositeLaneTime >= 15)
			{
				isObjectiveMet = true;
			}
		}

		if (MissionMenuScript.missionID == 4)		// Top Speed Time
		{
			Debug.Log(MissionMenuScript.missionID);
			MissionRemainingTxt.text = CarAnimMovement.topSpeedCurrentTime + "s" + " / 20s";
			if (CarAnimMovement.topSpeedCurrentTime >= 20)
			{
				isObjectiveMet = true;
			}
		}

		if (MissionMenuScript.missionID == 5)		// Top Opp lane speed Time
		{
			Debug.Log(MissionMenuScript.missionID);
			// Missions 5 and 8 read the same oppositeLaneTopSpeed counter and differ only in
			// target, 20 against 30 seconds.
			MissionRemainingTxt.text = CarAnimMovement.oppositeLaneTopSpeed + "s" + " / 20s";
			if (CarAnimMovement.oppositeLaneTopSpeed >= 20)
			{
				isObjectiveMet = true;
			}
		}

		if (MissionMenuScript.missionID == 6)		// Opp Close call
		{
			Debug.Log(MissionMenuScript.missionID);
			MissionRemainingTxt.text = CarAnimMovement.closeCallsOpposite + " / 15";

			if (CarAnimMovement.closeCallsOpposite >= 15)
			{
				isObjectiveMet = true;
			}
		}

		if (MissionMenuScript.missionID == 7)		// Opp Close XP call
		{
			Debug.Log(MissionMenuScript.missionID);
			MissionRemainingTxt.text = CarAnimMovement.oppositeCloseXP + " / 4";
			if (CarAnimMovement.oppositeCloseXP >= 4)
			{
				isObjectiveMet = true;
			}
		}

		if (MissionMenuScript.missionID == 8)		// Top Opp lane speed Time
		{
			Debug.Log(MissionMenuScript.missionID);
			MissionRemainingTxt.text = CarAnimMovement.oppositeLaneTopSpeed + "s" + " / 30s";
			if (CarAnimMovement.oppositeLaneTopSpeed >= 30)
			{
				isObjectiveMet = true;
			}
		}
		if (MissionMenuScript.missionID == 9)		// Combo
		{
			Debug.Log(MissionMenuScript.missionID);
			MissionRemainingTxt.text = CarAnimMovement.totalComboModes + " / 2";
			if (CarAnimMovement.totalComboModes >= 2)
			{
				isObjectiveMet = true;
			}
		}

		return isObjectiveMet;
	}

	public void Tapped()
	{
		startDistance.transform.position = new Vector3(playerTransform.transform.position.x, playerTransform.transform.position.y, playerTransform.transform.position.z);
		tapped = true;
		carCanvas.SetActive(true);
		targetBar.SetActive(true);
		startTargetBar.SetActive(false);
	}
}
