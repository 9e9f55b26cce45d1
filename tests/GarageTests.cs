/*
 * Plays the menu and garage scenes: the moving backdrop, the saved state shown on opening,
 * browsing, selecting and buying cars, choosing modes, and the mission list. Saved values are
 * written to PlayerPrefs before Load(1), so the test sees how the garage reads them. Clicks go
 * through Program.Run, and a button that may not be used answers "refused" instead of "ok".
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageTests : Play {
	[Fact]
	public void J1_BackdropMoves() {
		Load(0);
		Wait(1);
		Assert.InRange(O("MenuCar").transform.position.z, 0.95f, 1.0f);
		// The menu car moves at 1 unit per second, so after one second it sits just under z 1.
		Assert.Equal(1, O("MenuCar").GetComponent<Rigidbody>().velocity.z);
		Assert.InRange(O("Main Camera").transform.position.z, -6 + 5.1f - 0.01f, -6 + 5.1f + 0.01f);
		Load(1);
		// This waits 89 physics steps of 0.02 s. By then Car1 has turned -90 degrees about y,
		// which is the quaternion (0, -0.7071, 0, 0.7071).
		Wait(89 * 0.02f);
		Quaternion r = O("Car1").transform.rotation;
		Assert.Equal(-0.7071f, r.y, 3);
		Assert.Equal(0.7071f, r.w, 3);
	}

	[Fact]
	public void MainMenuAfterAPausedRunMovesAndLeadsToTheGarage() {
		StartRun();
		Do("click GameManager PauseBtn", "click GameManager MainMenuBtn");
		Wait(1);
		// Going to the main menu from a paused run still lets the menu car move about 1 unit in a
		// second.
		Assert.Equal(1, O("MenuCar").transform.position.z, 1);
		Do("click MenuManager GarageBtn");
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void J2_GarageOpensWithSavedState() {
		PlayerPrefs.SetInt("playerCash", 1234);
		PlayerPrefs.SetInt("selectedCar", 2);
		// The bought string has one character per car, with 1 for owned. "101000" owns the first
		// and third cars, and selected car 2 counts from zero, so Car3 shows with its select
		// button.
		PlayerPrefs.SetString("carsBought", "101000");
		PlayerPrefs.SetInt(MenuManager.soundKEY, 0);
		// Mode flags set before opening are reset to an endless, one-way, non-career game.
		GarageManager.gameType = 1;
		GarageManager.isTwoWay = GarageManager.isCareer = true;
		Load(1);
		Assert.Equal("$1234", Txt("PlayerCashTxt"));
		Assert.True(On("Car3") && On("SelectBtn"));
		Assert.False(On("Car1") || On("BuyBtn"));
		Assert.True(C<AudioSource>("Music").isPlaying);
		Assert.NotNull(C<AudioSource>("Music").clip);
		// A saved sound key of 0 hides the Sound object while the music keeps playing.
		Assert.False(On("Sound"));
		Assert.True(On("Music"));
		Assert.Equal(0, GarageManager.gameType);
		Assert.False(GarageManager.isTwoWay || GarageManager.isCareer || On("MissionCanvas"));
	}

	[Fact]
	public void J3_BrowseCarsStopsAtTheEnds() {
		Load(1);
		// Prev on the first car stays there. Six Nexts from Car2 stop at Car6, and five Prevs from
		// Car6 get back to Car1.
		Do("click GarageManager PrevBtn");
		Assert.True(On("Car1"));
		Do("click GarageManager NextBtn");
		Assert.True(On("Car2") && On("BuyBtn"));
		Assert.False(On("Car1") || On("SelectBtn"));
		Assert.Equal("Buy for $10000", Txt("CarPriceTxt"));
		for (int i = 0; i < 6; i++) Do("click GarageManager NextBtn");
		Assert.True(On("Car6"));
		Assert.Equal("Buy for $55000", Txt("CarPriceTxt"));
		for (int i = 0; i < 5; i++) Do("click GarageManager PrevBtn");
		Assert.True(On("Car1") && On("SelectBtn"));
		Assert.False(On("BuyBtn") || On("Car2"));
	}

	[Fact]
	public void J4_SelectedCarDrivesTheNextRun() {
		Load(1);
		Do("click GarageManager NextBtn");
		// Selecting a car that has not been bought is refused, and the selected car stays at 0.
		Assert.StartsWith("refused", Program.Run("click GarageManager SelectCar"));
		Assert.Equal(0, PlayerPrefs.GetInt("selectedCar", 0));
		PlayerPrefs.SetString("carsBought", "110000");
		Load(1);
		Do("click GarageManager NextBtn", "click GarageManager SelectCar");
		Assert.Equal(1, PlayerPrefs.GetInt("selectedCar", 0));
		Do("click GarageManager LoadLevel 2");
		// Selected car 1 drives as the player object P2.
		Assert.Equal("P2", Player.name);
		Assert.False(On("P1"));
	}

	[Fact]
	public void J5_BuyCarWithEnoughCash() {
		PlayerPrefs.SetInt("playerCash", 12000);
		Load(1);
		Do("click GarageManager NextBtn", "click GarageManager BuyCar");
		Assert.Equal("110000", PlayerPrefs.GetString("carsBought", ""));
		Assert.Equal(2000, PlayerPrefs.GetInt("playerCash", 0));
		Assert.True(C<AudioSource>("BuySound").isPlaying && On("SelectBtn") && On("BuyEffect"));
		Assert.False(On("BuyBtn"));
		Host.Step();
		// One step after buying, the cash text has counted 100 down from 12000. By 2.1 seconds it
		// shows the saved 2000. Buying an owned car again is refused.
		Assert.Equal("$11900", Txt("PlayerCashTxt"));
		Wait(2.1f);
		Assert.Equal("$2000", Txt("PlayerCashTxt"));
		Assert.StartsWith("refused", Program.Run("click GarageManager BuyCar"));
		Assert.Equal(2000, PlayerPrefs.GetInt("playerCash", 0));
	}

	[Fact]
	public void J5_BuyCarWithTooLittleCash() {
		PlayerPrefs.SetInt("playerCash", 9999);
		Load(1);
		// With 9999, one below the 10000 price, nothing is bought or charged.
		Do("click GarageManager NextBtn", "click GarageManager BuyCar");
		Assert.True(On("InsufficientFundsPanel") && C<AudioSource>("InsufficientSound").isPlaying);
		Assert.Equal("100000", PlayerPrefs.GetString("carsBought", "100000"));
		Assert.Equal(9999, PlayerPrefs.GetInt("playerCash", 0));
		Assert.Equal("$9999", Txt("PlayerCashTxt"));
	}

	[Fact]
	public void J6_ModesAndStart() {
		Load(1);
		Do("click GarageManager TimeTrialBtn", "click GarageManager TwoWay");
		// Career mode also switches two-way on.
		Assert.True(GarageManager.gameType == 1 && GarageManager.isTwoWay && !GarageManager.isCareer);
		Do("click GarageManager OneWay", "click GarageManager EndlessModeBtn");
		Assert.True(GarageManager.gameType == 0 && !GarageManager.isTwoWay);
		Do("click GarageManager CareerModeBtn");
		Assert.True(GarageManager.isCareer && GarageManager.isTwoWay);
		Do("click GarageManager EndlessModeBtn", "click GarageManager LoadLevel 2");
		// Starting a run from the garage shows an interstitial ad.
		Assert.Contains("[ad] An interstitial ad is shown.", output.ToString());
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void J7_J8_MissionListLocksAndObjective() {
		// Unlock key 3 opens missions 1 to 4: Mission i is open while i is at most the key plus 1.
		// Loading id 4, which is Mission5, is refused and keeps mission 2 and its objective.
		PlayerPrefs.SetInt(MissionMenuScript.missionLockKEY, 3);
		Load(1);
		Do("click MissionCanvas SetActive true", "click MissionCanvas LoadMission 2");
		for (int i = 1; i <= 10; i++) {
			bool open = i <= 4;
			Assert.Equal(open, C<Image>("Mission" + i).sprite.name != "Lock");
			Assert.Equal(open, On("Label" + i));
			Assert.Equal(open, C<Button>("Mission" + i).interactable);
		}
		Assert.StartsWith("Take 3 CLOSE COMBO CALLS", Txt("ObjectiveTxt"));
		Assert.StartsWith("refused", Program.Run("click MissionCanvas LoadMission 4"));
		Assert.StartsWith("Take 3 CLOSE COMBO CALLS", Txt("ObjectiveTxt"));
		Assert.Equal(2, MissionMenuScript.missionID);
	}

	[Fact]
	public void J9_StartMissionNeedsThePoliceCarForTheLastTwo() {
		// Key 9 opens every mission. With the default car, id 8 shows the police panel and stays
		// in the garage, while id 3 goes on to scene 3.
		PlayerPrefs.SetInt(MissionMenuScript.missionLockKEY, 9);
		Load(1);
		Do("click MissionCanvas SetActive true", "click MissionCanvas LoadMission 8", "click MissionCanvas NextBtn");
		Assert.True(On("PolicePanel") && GarageManager.isCareer);
		Assert.Equal(1, Application.loadedLevel);
		Do("click MissionCanvas LoadMission 3", "click MissionCanvas NextBtn");
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(3, MissionMenuScript.missionID);
	}
}
