/*
 * Checks how runs end and what the end-of-run and in-run buttons do. This covers a time trial
 * running out, a crash paying out and saving the best score, pause and resume, the sound, music
 * and controls toggles, and the scene buttons. TakeOutput reads and clears the console text
 * captured for the test, so each ad check sees only what was written since the previous read.
 * Crash places a traffic car in the next lane and steers right into it until the game reports game
 * over.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EndTests : Play {
	/// <summary>
	/// Returns everything written since the last call and empties the buffer, so the next "[ad]"
	/// check sees only new lines.
	/// </summary>
	string TakeOutput() {
		string s = output.ToString();
		output.GetStringBuilder().Clear();
		return s;
	}

	static void Crash() {
		SteerInto(() => GameManager.gameOverCalled);
	}

	[Fact]
	public void J21_TimeTrialEndsAtZero() {
		// An endless best is stored first, so the test can prove that a time-trial end writes only
		// the time-trial key.
		PlayerPrefs.SetInt(GameManager.HSENDLESSKEY, 5);
		StartRun("TimeTrialBtn");
		Assert.Equal("100", Txt("TimeTxt"));
		Wait(1);
		Assert.Equal("99", Txt("TimeTxt"));
		Do("hold UpArrow");
		// The timer gets up to 100 seconds, at 50 physics steps per second, to count down to zero.
		Until(() => Txt("TimeTxt") == "0", 100);
		Host.Step();
		Assert.True(On("ScorePanel"));
		Assert.False(On("TimeBar"));
		int topSpeed = CarAnimMovement.topSpeedTime;
		Wait(4);
		// Only the force the last frame queued (20 * 0.02) is left on the stopped car.
		Assert.InRange(Speed, -0.4f, 0);
		// The top-speed seconds stop counting once the run has ended. Their cash line pays 10 per
		// second.
		Assert.Equal(topSpeed, CarAnimMovement.topSpeedTime);
		Assert.Equal("" + topSpeed * 10, Txt("TopspeedCashTxt"));
		Assert.Equal(GameManager.score, PlayerPrefs.GetInt(GameManager.HSTIMETRIALKEY, 0));
		Assert.Equal(5, PlayerPrefs.GetInt(GameManager.HSENDLESSKEY, 0));
	}

	[Fact]
	public void J22_GameOverPaysOutAndSavesTheBest() {
		PlayerPrefs.SetInt("playerCash", 1000);
		// A device whose culture writes a decimal comma.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		StartRun();
		Wait(1);
		Crash();
		// The payout is 500 per km rounded, plus 50 per close call, plus 10 per second at top
		// speed. For example, 80 m, 1 close call and 0 s give 40 + 50 + 0 = 90.
		int money = Mathf.RoundToInt(GameManager.dist / 1000 * 500) + CarAnimMovement.closeCalls * 50 + CarAnimMovement.topSpeedTime * 10;
		Assert.Equal(money, GameManager.money);
		Assert.Equal(1000 + money, PlayerPrefs.GetInt("playerCash", 0));
		Assert.Equal(GameManager.score, PlayerPrefs.GetInt(GameManager.HSENDLESSKEY, 0));
		// An endless run leaves the time-trial best unset, so the default of -1 comes back.
		Assert.Equal(-1, PlayerPrefs.GetInt(GameManager.HSTIMETRIALKEY, -1));
		Assert.True(On("NewBestImg") && On("ScorePanel"));
		Assert.False(On("Canvas") || On("PauseBtn"));
		TakeOutput();
		// The interstitial ad appears between 1.4 and 1.6 seconds after the crash.
		Wait(1.4f);
		Assert.DoesNotContain("[ad]", TakeOutput());
		Wait(0.2f);
		Assert.Contains("[ad]", TakeOutput());
		Wait(2);
		Assert.Equal("" + money, Txt("TotalCashTxt"));
		Assert.Equal("" + CarAnimMovement.closeCalls * 50, Txt("CloseCallsCashTxt"));
		// The distance counts up in 0.1 km steps, so a run under 100 m shows one step.
		Assert.Equal("50", Txt("DistCashTxt"));
		Assert.Equal("" + GameManager.score, Txt("TotalScoreTxt"));
	}

	[Fact]
	public void GameOverKeepsAHigherBest() {
		// A stored best above anything one run can reach must survive the crash, and no new-best
		// image is shown.
		PlayerPrefs.SetInt(GameManager.HSENDLESSKEY, 1000000);
		StartRun();
		Crash();
		Assert.Equal(1000000, PlayerPrefs.GetInt(GameManager.HSENDLESSKEY, 0));
		Assert.False(On("NewBestImg"));
	}

	[Fact]
	public void J23_PauseStopsTimeAndResumeStartsIt() {
		StartRun("TimeTrialBtn");
		Wait(2);
		Do("click GameManager PauseBtn");
		float z = Pos.z;
		string time = Txt("TimeTxt");
		Wait(3);
		// While paused, both the car's position and the timer text stay frozen.
		Assert.Equal(z, Pos.z);
		Assert.Equal(time, Txt("TimeTxt"));
		TakeOutput();
		Do("click GameManager Resume");
		// Resume shows an ad straight away.
		Assert.Contains("[ad]", TakeOutput());
		Wait(1.1f);
		Assert.True(Pos.z > z + 15 && On("P1"));
		Assert.NotEqual(time, Txt("TimeTxt"));
	}

	[Fact]
	public void J24_SoundMusicAndControlsToggles() {
		PlayerPrefs.SetInt("selectedCar", 5);
		StartRun();
		// The sources are the player car's engine, brake, horn and nitro sounds, the combo and
		// siren sources, the first three children of SmasherCar and SmasherCar's own source.
		var sources = new[] { Car.engineSound, Car.brakeSound, Car.hornSound, Car.NOSSound, C<AudioSource>("Close Combo"), C<AudioSource>("Siren") };
		Transform smasher = O("SmasherCar").transform;
		sources = sources.Concat(Enumerable.Range(0, 3).Select(i => smasher.GetChild(i).GetComponent<AudioSource>())).Append(smasher.GetComponent<AudioSource>()).ToArray();
		Do("click GameManager SoundToggle");
		// Turning sound off saves 0 under the sound key and disables every listed source. A second
		// click enables them all again.
		Assert.Equal(0, PlayerPrefs.GetInt(MenuManager.soundKEY, 1));
		Assert.DoesNotContain(sources, s => s.enabled);
		Assert.Equal("SoundOff", C<Image>("SoundBtn").sprite.name);
		Assert.False(On("NewBestSound"));
		Do("click GameManager SoundToggle");
		Assert.All(sources, s => Assert.True(s.enabled));
		Assert.True(On("NewBestSound"));
		Assert.Equal("SoundOn", C<Image>("SoundBtn").sprite.name);
		Do("click GameManager MusicToggle");
		Assert.False(On("Music"));
		Assert.Equal("SoundOff", C<Image>("MusicBtn").sprite.name);
		Assert.Equal(0, PlayerPrefs.GetInt(MenuManager.musicKEY, 1));
		// The controls button saves 0 under the movement key and shows touch controls. The UIFuncs
		// accelerometer toggle turns tilt back on.
		Do("click GameManager ControlsBtn");
		Assert.Equal(0, PlayerPrefs.GetInt(MenuManager.movementKEY, 1));
		Assert.True(On("TouchControls") && On("AccelBtn"));
		Assert.False(On("TiltControls") || On("ManualBtn") || GameManager.accelerometer);
		Do("click UIFuncs AccelerometerToggle");
		Assert.True(GameManager.accelerometer);
	}

	[Fact]
	public void J25_SceneButtons() {
		// Both restart buttons reload scene 2 with the car near its start and show no ad.
		foreach (string restart in new[] { "GameManager", "UIFuncs" }) {
			StartRun();
			Wait(2);
			TakeOutput();
			Do("click " + restart + " Restart");
			Assert.Equal(2, Application.loadedLevel);
			Assert.True(Pos.z < 1);
			Assert.DoesNotContain("[ad]", TakeOutput());
		}
		// The garage button opens scene 1 with the mission canvas hidden and shows an ad.
		Do("click GameManager GarageBtn");
		Assert.Equal(1, Application.loadedLevel);
		Assert.False(O("MissionCanvas").activeSelf);
		Assert.Contains("[ad]", TakeOutput());
		// From a run, the mission menu button opens the garage with the mission canvas showing.
		Do("click GarageManager LoadLevel 2", "click GameManager MissionMenuBtn");
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(On("MissionCanvas"));
		Assert.Contains("[ad]", TakeOutput());
		Do("click MissionCanvas LoadMission 0", "click MissionCanvas NextBtn", "click GameManager MainMenuBtn");
		Assert.Equal(0, Application.loadedLevel);
		Assert.Contains("[ad]", TakeOutput());
	}
}
