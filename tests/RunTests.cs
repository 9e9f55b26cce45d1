/*
 * Plays runs in scene 2 and checks the player's car. It covers the settings applied at the start,
 * gear changes, braking and skid marks, arrow and tilt steering, nitro, and distance, score and
 * the world keeping pace. Each test starts from the garage, holds or clicks controls, waits in
 * physics steps, and reads positions, UI text and the statics of CarAnimMovement and GameManager.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RunTests : Play {
	[Fact]
	public void J10_RunStartsWithTheSavedSettings() {
		PlayerPrefs.SetInt("selectedCar", 1);
		PlayerPrefs.SetInt(MenuManager.soundKEY, 0);
		PlayerPrefs.SetInt(MenuManager.musicKEY, 0);
		PlayerPrefs.SetInt(MenuManager.movementKEY, 0);
		PlayerPrefs.SetInt(GameManager.HSENDLESSKEY, 777);
		StartRun();
		// Selected car 1 makes P2 the active player, and P1 and P3 to P6 stay inactive.
		Assert.Equal("P2", Player.name);
		Assert.DoesNotContain(new[] { "P1", "P3", "P4", "P5", "P6" }, On);
		Assert.NotNull(C<AudioSource>("Music").clip);
		Assert.False(On("Music") || On("NewBestSound") || Player.GetComponent<AudioSource>().enabled);
		Assert.Equal("SoundOff", C<Image>("SoundBtn").sprite.name);
		Assert.Equal("SoundOff", C<Image>("MusicBtn").sprite.name);
		Assert.True(On("TouchControls") && On("AccelBtn"));
		// Movement key 0 gives touch controls and key 1 gives tilt. The shown best comes from the
		// mode's own key: 777 for endless, 55 for time trial.
		Assert.False(On("TiltControls") || On("ManualBtn") || GameManager.accelerometer || On("TimeBar"));
		Assert.Equal(777, GameManager.HS);
		Assert.Contains("[analytics] Screen: ", output.ToString());
		PlayerPrefs.SetInt(GameManager.HSTIMETRIALKEY, 55);
		PlayerPrefs.SetInt(MenuManager.movementKEY, 1);
		StartRun("TimeTrialBtn");
		Assert.True(On("TimeBar") && On("TiltControls") && GameManager.accelerometer);
		Assert.Equal(55, GameManager.HS);
	}

	[Fact]
	public void J11_GearsShiftUpAndCoastDown() {
		StartRun();
		Do("hold UpArrow");
		Wait(0.9f);
		// Gear 1 arrives between 0.9 and 1.1 seconds of throttle, and traffic spawning starts with
		// it.
		Assert.Equal(0, CarAnimMovement.currentTop);
		Assert.False(CarAnimMovement.shouldSpawn);
		Wait(0.2f);
		Assert.Equal(1, CarAnimMovement.currentTop);
		Assert.True(CarAnimMovement.shouldSpawn);
		Wait(1);
		Assert.Equal(20, Speed, 0);
		Until(() => CarAnimMovement.currentTop == 5, 30);
		Wait(5);
		Assert.Equal(5, CarAnimMovement.currentTop);
		Do("release UpArrow");
		int gear = 5;
		// After release the gear drops one step at a time. On each step it is equal to or one
		// below the last, until it reaches 0. Then the speed holds at 15 and spawning stops.
		Until(() => {
			Assert.InRange(CarAnimMovement.currentTop, gear - 1, gear);
			gear = CarAnimMovement.currentTop;
			return gear == 0;
		}, 60);
		Wait(0.1f);
		Assert.Equal(15, Speed);
		Assert.False(CarAnimMovement.shouldSpawn);
	}

	[Fact]
	public void J12_BrakeLeavesSkidsAboveTwentyAndStopsAtFifteen() {
		StartRun();
		Do("hold UpArrow");
		Wait(6);
		Do("release UpArrow", "hold DownArrow");
		Host.Step();
		Assert.True(On("BrakeLights") && C<AudioSource>("BrakeSound").isPlaying);
		Assert.True(Car.tireRenderer.All(t => t.enabled));
		int skids = Count("SkidSprite(Clone)");
		Host.Step();
		// Each step of braking above speed 20 adds two skid sprites.
		Assert.Equal(skids + 2, Count("SkidSprite(Clone)"));
		Wait(2);
		// Braking stops below 15 by at most one physics step of the brake force (35 * 0.02).
		Assert.InRange(Speed, 15 - 0.7f, 15);
		Do("release DownArrow");
		Host.Step();
		Assert.False(Car.tireRenderer.Any(t => t.enabled) || CarAnimMovement.showBrakeSprite || CarAnimMovement.isBrakeSound);
		Do("hold UpArrow");
		Wait(4);
		skids = Count("SkidSprite(Clone)");
		Do("release UpArrow", "click P1 BrakeDown");
		Wait(0.1f);
		// The touch brake lays down 12 sprites in 0.1 s. After BrakeUp no more appear, and the
		// speed stays above 20, so a new BrakeDown shows skids and sound again.
		Assert.Equal(skids + 12, Count("SkidSprite(Clone)"));
		Do("click P1 BrakeUp");
		skids = Count("SkidSprite(Clone)");
		Wait(0.5f);
		Assert.Equal(skids, Count("SkidSprite(Clone)"));
		Assert.False(CarAnimMovement.showBrakeSprite || Car.tireRenderer.Any(t => t.enabled));
		Assert.True(Speed > 20);
		Do("click P1 BrakeDown");
		Assert.True(Car.tireRenderer.All(t => t.enabled) && C<AudioSource>("BrakeSound").isPlaying);
	}

	[Fact]
	public void J13_SteerWithArrowsAndTilt() {
		StartRun();
		Do("click GameManager ControlsBtn", "hold RightArrow");
		Wait(0.2f);
		// After the controls button switches to arrows, 0.2 s of RightArrow moves the car 1.0 in x
		// and tilts its body. Three more seconds bring it to about 6.
		Assert.Equal(1.0f, Pos.x, 2);
		Assert.True(O("Body").transform.rotation.z > 0);
		Wait(3);
		Assert.InRange(Pos.x, 5.9f, 6.1f);
		Do("release RightArrow", "click GameManager ControlsBtn", "tilt 0.04");
		float x = Pos.x;
		Wait(0.5f);
		// A tilt of 0.04 leaves x unchanged. A tilt of -0.3 moves the car 0.2 left in one step.
		Assert.Equal(x, Pos.x);
		Do("tilt -0.3");
		Host.Step();
		Assert.Equal(x - 0.2f, Pos.x, 3);
	}

	[Fact]
	public void J14_NitroBurnsTheGauge() {
		StartRun();
		Place(2, -6);
		// A traffic car placed 6 behind in the next lane gives one close call.
		Until(() => CarAnimMovement.closeCalls == 1, 3);
		Do("hold Space", "hold UpArrow");
		Host.Step();
		Assert.True(On("NOSLights") && C<AudioSource>("NOSSound").isPlaying);
		// One step of nitro takes the gauge from 10 to 9.9.
		Assert.Equal(9.9f, C<Slider>("NOSSlider").value, 3);
		Wait(0.42f);
		Assert.Equal(1, CarAnimMovement.currentTop);
		Wait(2.5f);
		// After about 2.9 seconds the gauge is spent, nitro switches off and the button is
		// refused.
		Assert.False(On("NOSSlider") || On("NOSLights") || On("NOSBtn"));
		Assert.False(C<AudioSource>("NOSSound").isPlaying);
		Assert.StartsWith("refused", Program.Run("click P1 NOSBtnDown"));
		Do("release Space", "release UpArrow");
		Place(2, -4);
		// Another close call refills the gauge to 10 and brings the slider and button back.
		Until(() => CarAnimMovement.closeCalls == 2, 3);
		Assert.True(On("NOSSlider") && On("NOSBtn"));
		Assert.Equal(10, C<Slider>("NOSSlider").value, 3);
	}

	[Fact]
	public void J19_DistanceScoreAndWorld() {
		StartRun();
		Assert.Equal("0 m", Txt("DistanceText"));
		Transform cam = O("ParentMainCamera").transform;
		Assert.Equal(Pos.z, cam.position.z);
		Wait(4.1f);
		// The camera starts level with the car, trails 8 behind after 4.1 seconds, and keeps the
		// spawn point 120 ahead.
		Assert.Equal(Pos.z - 8, cam.position.z, 3);
		Assert.Equal(Pos.z + 120, O("SpawnPt1").transform.position.z);
		Assert.Equal(Mathf.Round(Pos.z) + " m", Txt("DistanceText"));
		Assert.NotEqual(1, O("WheelRL").transform.rotation.w, 3);
		Do("hold UpArrow");
		Until(() => Pos.z > 1990, 60);
		// Past 1000 m the distance is shown in km with two decimals.
		Assert.Equal((Pos.z / 1000).ToString("f2") + " km", Txt("DistanceText"));
		// The score is distance plus 500 per close call plus 100 per second at top speed. The
		// shown value may lag up to 2 below.
		int score = Mathf.RoundToInt(Pos.z + CarAnimMovement.closeCalls * 500 + CarAnimMovement.topSpeedTime * 100);
		Assert.InRange(int.Parse(Txt("ScoreTxtMain")), score - 2, score);
		// By this distance the second terrain has moved ahead and carries the CurrentTerrain tag.
		Assert.Equal(2782.8f, O("Terrain2").transform.position.z, 1);
		Assert.Equal("CurrentTerrain", O("Terrain2").tag);
		Assert.Equal("Untagged", O("Terrain1").tag);
	}
}
