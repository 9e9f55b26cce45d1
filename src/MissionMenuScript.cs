/*
 * Drives the career mission menu. Start locks the level buttons beyond the saved progress,
 * LoadMission stores the chosen id in the static missionID and shows its objective, and NextBtn
 * loads the game scene, where MissionManager reads these statics.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionMenuScript : MonoBehaviour
{
	public Sprite lockImage;
	GameObject levelHolder;

	int levelsUnlocked;

	public GameObject policePanel;
	public GameObject loadingPanel;
	Text missionObjectiveTxt;

	/// <summary>
	/// These two arrays are parallel and indexed by missionID, and MissionManager reads both, so an
	/// entry added to one needs a match in the other.
	/// </summary>
	public static string[] missionObjective = 
	{"DRIVE for 500 meters without crashing",
	"Take 5 CLOSE CALLS in one go",
	"Take 3 CLOSE COMBO CALLS without crashing. Close Combo means take a close call and take next close call within 1.5s",
	"Drive on OPPOSITE LANE for 15s in one go",
	"Drive with TOP SPEED for 20s in one go",
	"Drive on OPPOSITE LANE with TOP SPEED for 20s",
	"Take 15 CLOSE CALLS on OPPOSITE LANE",
	"Take 4 CLOSE COMBO CALLS on OPPOSITE LANE",
	"DRIVE POLICE CAR on OPPOSITE LANE with TOP SPEED for 30s",
	"Enter COMBO MODE twice. You enter Combo mode by taking 5 CLOSE COMBO CALLS"};

	public static string[] missionShortObjective = 
	{"Distance Left",
	"Close Calls Left",
	"Combo Calls Left",
	"Opposite Lane Time",
	"Top Speed Time",
	"Opposite Lane Time",
	"Close Calls Left",
	"Combo Calls Left",
	"Opposite Lane Time",
	"Combo Modes Left"};

	public static int missionID = 0;
	public static string missionLockKEY = "missionkey";

	void Start()
	{
		levelHolder = GameObject.Find("Level Holder");
		levelsUnlocked = PlayerPrefs.GetInt(missionLockKEY, 0);

		for (int i = 0; i < levelHolder.transform.childCount; i++)
		{
			// With 2 stored, buttons 0 to 2 stay playable. Button 3 onward gets the lock sprite,
			// loses its first child and stops responding.
			if (i > levelsUnlocked)
			{
				levelHolder.transform.GetChild(i).transform.GetComponent<Image>().sprite = lockImage;
				levelHolder.transform.GetChild(i).transform.GetChild(0).gameObject.SetActive(false);
				levelHolder.transform.GetChild(i).transform.GetComponent<Button>().interactable = false;
			}
		}
		missionID = 0;

		missionObjectiveTxt = GameObject.Find("ObjectiveTxt").GetComponent<Text>();
	}

	public void LoadMission(int thisMissionID)
	{
		missionID = thisMissionID;
		missionObjectiveTxt.text = missionObjective[thisMissionID];
	}

	public void NextBtn()
	{
		GarageManager.isCareer = true;
		// Missions 8 and 9 need selectedCar above 4. With a lower index, the police panel opens
		// instead of the scene.
		if (missionID > 7)
		{
			if (GarageManager.selectedCar <= 4)
			{
				policePanel.SetActive(true);
			}
			else
			{
				loadingPanel.SetActive(true);
				Application.LoadLevel(3);
			}
		}
		else
		{
			loadingPanel.SetActive(true);
			Application.LoadLevel(3);
		}
	}

	
}
