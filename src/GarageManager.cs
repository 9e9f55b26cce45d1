/*
 * Runs the garage scene. It shows one child of AllCars at a time, lets the player step through
 * them, buy locked cars with saved cash and select one, and sets the static mode flags that
 * GameManager reads in the next scene. Ownership is stored in PlayerPrefs as a string with one
 * character per car, where "1" means owned, and car i costs carPriceArray[i]. Awake resets
 * gameType, isCareer and isTwoWay, so the mode buttons only take effect when pressed after the
 * scene has loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarageManager : MonoBehaviour {
	public static string SelectedCarKEY = "selectedCar",boughtCarsKEY="carsBought",playerCashKEY="playerCash";
	GameObject Cam;
	public static int selectedCar,playerCash;
	public static bool isTwoWay,isCareer;
	int carPrice;
	public GameObject buyBtn,selectBtn,insufficientFundsPanel,BuyEffect,missionCanvas;
	public static int gameType;
	GameObject allCars;
	public static bool activeMissionCanvas;
	
	Text carPriceTxt,playerCashTxt;
	
	[Header("------- SOUND ------")]
	public AudioSource buySound,insufficientSound,musicSource;
	public AudioClip[] musicClips;

	int currentCar,playerCashNow;
	
	/// <summary>
	/// The default "100000" means only car 0 is owned. Each character position matches an AllCars
	/// child index and a carPriceArray entry.
	/// </summary>
	private string boughtCarsString="100000";
	char[] boughtCarArr;
	
	private int[] carPriceArray = new int[]{0,10000,15000,25000,40000,55000};
	int sound=1,music=1;

	void Awake(){
		if (activeMissionCanvas) {
			missionCanvas.SetActive (true);
		}
		Time.timeScale = 1;
		allCars = GameObject.Find ("AllCars");
		sound = PlayerPrefs.GetInt (MenuManager.soundKEY, 1);
		music = PlayerPrefs.GetInt (MenuManager.musicKEY, 1);
		musicSource.clip = musicClips [Random.Range (0, musicClips.Length)]; musicSource.Play ();
		gameType = 0;
		isCareer = false;
		isTwoWay = false;
		if (sound == 0) {
			GameObject.Find ("Sounds").transform.GetChild (0).gameObject.SetActive (false);
		} else {
			GameObject.Find ("Sounds").transform.GetChild (0).gameObject.SetActive (true);
		}
		if (music == 0) {
			GameObject.Find ("Sounds").transform.GetChild (1).gameObject.SetActive (false);
		} else {
			GameObject.Find ("Sounds").transform.GetChild (1).gameObject.SetActive (true);
		}
		playerCashTxt = GameObject.Find ("PlayerCashTxt").GetComponent<Text>();
		carPriceTxt = GameObject.Find ("CarPriceTxt").GetComponent<Text> ();
		
		Cam = GameObject.Find ("Main Camera");
		playerCash = PlayerPrefs.GetInt (playerCashKEY, 0);
		selectedCar = PlayerPrefs.GetInt (SelectedCarKEY, 0);
		currentCar = selectedCar;
		// Browsing starts at the saved selection, and only that child is switched on here.
		allCars.transform.GetChild (currentCar).transform.gameObject.SetActive (true);
		playerCashNow = playerCash;
		buyBtn.SetActive (false);
		selectBtn.SetActive (true);
		
		boughtCarsString = PlayerPrefs.GetString (boughtCarsKEY, "100000");
		
		boughtCarArr = boughtCarsString.ToCharArray ();
		
	}
	
	
	public void NextBtn(){
		// carPrice changes only when an unowned car comes into view; BuyCar charges whatever value
		// it holds.
		if (currentCar < (allCars.transform.childCount-1) ){
			currentCar++;
			if(boughtCarArr[currentCar].ToString()=="1"){
				buyBtn.SetActive(false);
				selectBtn.SetActive(true);
			}else{
				buyBtn.SetActive(true);
				selectBtn.SetActive(false);
				carPrice = carPriceArray[currentCar];
				carPriceTxt.text = "Buy for $" + carPrice;
			}
			allCars.transform.GetChild(currentCar-1).gameObject.SetActive(false);
			allCars.transform.GetChild(currentCar).gameObject.SetActive(true);
		}
	}
	
	public void PrevBtn(){
		if (currentCar > 0 ){
			currentCar--;
			if(boughtCarArr[currentCar].ToString()=="1"){
				buyBtn.SetActive(false);
				selectBtn.SetActive(true);
			}else{
				buyBtn.SetActive(true);
				selectBtn.SetActive(false);
				carPrice = carPriceArray[currentCar];
				carPriceTxt.text = "Buy for $" + carPrice;
			}
			allCars.transform.GetChild(currentCar+1).gameObject.SetActive(false);
			allCars.transform.GetChild(currentCar).gameObject.SetActive(true);
		}
	}
	public void SelectCar(){
		selectedCar = currentCar;
		PlayerPrefs.SetInt (SelectedCarKEY, currentCar);
	}
	
	/// <summary>
	/// Reads ownership and cash again from PlayerPrefs, so changes saved during gameplay are
	/// included.
	/// </summary>
	public void BuyCar(){
		boughtCarsString = PlayerPrefs.GetString (boughtCarsKEY, "100000");
		boughtCarArr = boughtCarsString.ToCharArray();
		
		playerCash = PlayerPrefs.GetInt (playerCashKEY, 0);
		playerCashNow = playerCash;
		if(playerCashNow >= carPrice){
			// Switching the effect off and then on restarts it even if it was already active.
			BuyEffect.SetActive(false);
			BuyEffect.SetActive(true);
			// Chage The Position
			boughtCarsString = boughtCarsString.Remove(currentCar,1);
			boughtCarsString = boughtCarsString.Insert(currentCar,"1");
			
			boughtCarArr = boughtCarsString.ToCharArray();
			PlayerPrefs.SetString(boughtCarsKEY,boughtCarsString);
			Debug.Log (boughtCarsString);
			Debug.Log (currentCar);
			
			// Play Buysound
			buySound.Play();
			// Only playerCash drops right away; playerCashNow keeps the old amount so
			// DecrementMoney can count the displayed figure down.
			playerCash -= carPrice;
			
			PlayerPrefs.SetInt(playerCashKEY,playerCash);
			// This saves selectedCar, not currentCar, so buying a car does not select it.
			PlayerPrefs.SetInt(SelectedCarKEY,selectedCar);
			buyBtn.SetActive(false);
			selectBtn.SetActive(true);
			Invoke("DecrementMoney",0.01f);
		}else{	
			insufficientSound.Play();
			insufficientFundsPanel.SetActive(true);
		}
	}
	
	public void LoadLevel(int lvl){
		activeMissionCanvas = false;
		AdmobAd.Instance().ShowInterstitialAd();AdmobAd.Instance().LoadInterstitialAd(true); // ADS ---->>
		Application.LoadLevel(lvl);
	}
	
	void Update () {
		playerCashTxt.text = "$"+playerCashNow;
	}
	
	/// <summary>
	/// Lowers the displayed cash by 100 per call until it no longer exceeds the real cash. Every
	/// price is a multiple of 100, so it stops exactly on the new balance; car 1 at 10000 takes 100
	/// steps.
	/// </summary>
	void DecrementMoney(){
		if (playerCash < playerCashNow) {
			playerCashNow -= 100;
			Invoke ("DecrementMoney", 0.001f);
		}
	}
	
	public void EndlessModeBtn(){
		activeMissionCanvas = false;
		isCareer = false;
		gameType = 0;
	}
	
	public void TimeTrialBtn(){
		activeMissionCanvas = false;
		isCareer = false;
		gameType = 1;
		
	}
	
	public void CareerModeBtn(){
		// Career mode forces two-way traffic and leaves gameType and activeMissionCanvas as they
		// are.
		isTwoWay = true;
		isCareer = true;
	}
	
	public void OneWay(){
		// GameManager.Awake switches this back to two-way whenever career mode is on.
		isTwoWay = false;
	}
	
	public void TwoWay(){
		isTwoWay = true;
	}
	
	
	
	
}
