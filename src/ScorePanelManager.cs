/*
 * Animates the end-of-run score panel. Start schedules the sound, three lane animations and an ad
 * at staggered delays. Each lane then counts its value up through self-rescheduling Invoke calls,
 * and Update turns the running counts into cash text and eases the score and total toward their
 * final values.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class ScorePanelManager : MonoBehaviour
{
	public GameObject DistanceLane;
	public GameObject CloseCallLane;
	public GameObject TopSpeedLane;
	bool disLaneCalled;
	bool closeCallCalled;
	bool topSpeedCalled;

	bool showAds;

	public Text distCashTxt;
	public Text closeCallsCashTxt;
	public Text topspeedCashTxt;
	public Text totalCashTxt;
	public Text totalScoreTxt;

	int currCalls;
	int currTopSpeed;
	int currScore;
	int currMoney;
	float currDist;

	float totalDist;
	int totalMoney;

	void Start()
	{
		// Distance is rounded to kilometres with two decimals in the invariant culture and parsed
		// back, so 1234.5 m becomes 1.23 whatever the device's decimal separator.
		totalDist = float.Parse((GameManager.dist / 1000f).ToString("f2", CultureInfo.InvariantCulture),CultureInfo.InvariantCulture.NumberFormat);

		totalMoney = GameManager.money;


		Invoke("DisLanAnim", 0.1f);
		Invoke("CloseCallAnim", 0.5f);
		Invoke("TopSpeedAnim", 1f);
		Invoke("PlaySound", 0.01f);
		Invoke("ShowAdsNow" , 1.5f);
	}

	void PlaySound()
	{
		if (PlayerPrefs.GetInt(MenuManager.soundKEY, 1) == 1)
		GetComponent<AudioSource>().Play();
	}

	void StopSound()
	{
		GetComponent<AudioSource>().Stop();
	}

	void DisLanAnim()
	{
		DistanceLane.GetComponent<Animation>().Play();
		Invoke("IncrementDist", 0.6f);
	}

	void IncrementDist()
	{
		// Counting in 0.1 steps stops at the first value not below the total, so 1.23 km ends near
		// 1.3 and shows about 650 cash.
		if (currDist < totalDist)
		{
			currDist += 0.1f;
			Invoke("IncrementDist", 0.01f);
		}
	}

	void CloseCallAnim()
	{
		CloseCallLane.GetComponent<Animation>().Play();
		Invoke("IncrementClose", 0.6f);
	}

	void IncrementClose()
	{
		if (currCalls < CarAnimMovement.closeCalls)
		{
			currCalls++;
			Invoke("IncrementClose", 0.01f);
		}
	}

	void TopSpeedAnim()
	{
		TopSpeedLane.GetComponent<Animation>().Play();
		Invoke("IncrementTop", 0.6f);
	}

	void IncrementTop()
	{
		if (currTopSpeed < CarAnimMovement.topSpeedTime)
		{
			currTopSpeed++;
			Invoke("IncrementTop", 0.005f);
		}
	}

	void Update()
	{
		distCashTxt.text = string.Empty + Mathf.Round(currDist * 500);
		closeCallsCashTxt.text = string.Empty + currCalls * 50;
		topspeedCashTxt.text = string.Empty + currTopSpeed * 10;

		// Each frame closes deltaTime * 8 of the remaining gap to the final score, rounded up so
		// the last few points are reached too.
		currScore = Mathf.CeilToInt(Mathf.Lerp(currScore, GameManager.score, Time.deltaTime * 8));
		
		totalCashTxt.text = string.Empty + currMoney;
		totalScoreTxt.text = string.Empty + currScore;
		

		// The total is rebuilt from the animated distance plus the final close-call and top-speed
		// counts until it reaches totalMoney. It is then clamped and the counting sound stopped;
		// with totalMoney 0 this happens on the first frame.
		if (currMoney >= totalMoney)
		{
			StopSound();
			currMoney = totalMoney;
		}
		else
		{
			currMoney = System.Convert.ToInt32((currDist * 500)) + CarAnimMovement.closeCalls * 50 + CarAnimMovement.topSpeedTime * 10;
		}
	}

	//Admob interstitial ad
    void ShowAdsNow()
    {
		AdmobAd.Instance().ShowInterstitialAd();
        AdmobAd.Instance().LoadInterstitialAd(true);        
    }
}
