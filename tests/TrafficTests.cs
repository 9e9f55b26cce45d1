/*
 * Exercises traffic spawning, braking, horn turns, near-miss combos, smash mode, the top-speed and
 * opposite-lane timers, and crashes through the inherited Play harness. Each test starts a run,
 * places traffic cars relative to the player with Place, advances time with Wait, Until and
 * Host.Step, and then checks components, UI objects and static counters on CarAnimMovement. Some
 * tests call StartRun again partway through to begin a new phase. Several assertions read those
 * static counters as absolute values right after StartRun, such as expecting closeCalls to equal
 * 1, so they assume the counters start each run at zero.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrafficTests : Play {
	/// <summary>
	/// Traffic is looked up again on every access, so it reflects spawns and destructions since the
	/// last step.
	/// </summary>
	static GameObject[] Traffic { get { return GameObject.FindGameObjectsWithTag("Traffic"); } }

	// A car placed just behind in lane x overtakes the player through the near-miss zone.
	static void NearMiss(float x) {
		// The baseline is read before placing, so the wait succeeds only once the static counter
		// rises by exactly one within a second.
		int calls = CarAnimMovement.closeCalls;
		Place(x, -4);
		Until(() => CarAnimMovement.closeCalls == calls + 1, 1);
	}

	[Fact]
	public void J15_HornMovesTheCarAheadInOneWay() {
		StartRun();
		SteerTo(2);
		TrafficCarScript car = Place(2, 12);
		Do("hold H");
		Wait(0.5f);
		Assert.True(C<AudioSource>("HornSound").isPlaying);
		Assert.Equal(18, Car.headLightL.range);
		Assert.Equal(1, car.shouldTurn);
		Assert.NotEqual(2, car.transform.position.x);
		// The indicator is the child at index rightOrLeft, and it is sampled twice 0.2 seconds
		// apart to show that it blinks rather than stays lit.
		Transform indicator = car.IndicatorLights.transform.GetChild(car.rightOrLeft);
		bool lit = indicator.gameObject.activeSelf;
		Wait(0.2f);
		Assert.NotEqual(lit, indicator.gameObject.activeSelf);
		Do("release H");
		Host.Step();
		Assert.False(C<AudioSource>("HornSound").isPlaying);
		// A car that has driven on since it spawned stops turning where its target lane is taken.
		StartRun();
		SteerTo(5.5f);
		car = Place(5.5f, 12);
		Do("hold H");
		Host.Step();
		Do("release H");
		Until(() => car.transform.position.x < 4.7f, 1);
		// Place takes z as an offset from the player, so Pos.z is subtracted: with the car at z
		// 112 and the player at 100, the offset is 14.1, which puts the blocker 2.1 units ahead of
		// the car in lane 2.
		Place(2, car.transform.position.z + 2.1f - Pos.z);
		Host.Step();
		float x = car.transform.position.x;
		Wait(0.5f);
		// An unchanged x after half a second shows the turn has halted.
		Assert.Equal(x, car.transform.position.x);
		StartRun("TwoWay");
		SteerTo(2);
		car = Place(2, 12);
		Do("hold H");
		Wait(0.5f);
		Assert.Equal(0, car.shouldTurn);
	}

	[Fact]
	public void J16_TrafficSpawnsAheadAndCruises() {
		StartRun("TwoWay");
		Do("hold UpArrow");
		var lanes = new System.Collections.Generic.List<int>();
		Until(() => {
			foreach (GameObject g in Traffic) {
				TrafficCarScript t = g.GetComponent<TrafficCarScript>();
				// The seen prefix marks each clone so it is checked only once, and speed != 0
				// skips cars that have not started cruising.
				if (g.name.EndsWith("(Clone)") && t.speed != 0 && !g.name.StartsWith("seen")) {
					g.name = "seen" + g.name;
					lanes.Add(t.CarLane);
					Assert.InRange(g.transform.position.z - Pos.z, 119, 121);
					// Lane indexes 0 to 3 map to x of -5.5, -2, 2 and 5.5, and lanes 0 and 1 are
					// oncoming, so they carry a negative speed and a rotation y of magnitude 1,
					// meaning they face backward.
					Assert.Equal(new[] { -5.5f, -2, 2, 5.5f }[t.CarLane], g.transform.position.x);
					bool oncoming = t.CarLane < 2;
					Assert.Contains(Mathf.Round(oncoming ? -t.speed : t.speed), new[] { 20f, 25f, 35f });
					Assert.Equal(oncoming ? 1 : 0, System.Math.Abs(g.transform.rotation.y), 3);
				}
			}
			return lanes.Count == 8;
		}, 30);
		// No two consecutive spawns share a lane.
		for (int i = 1; i < lanes.Count; i++) Assert.NotEqual(lanes[i - 1], lanes[i]);
		GameObject behind = Place(2, -21).gameObject, ahead = Place(2, 131).gameObject;
		Host.Step();
		Host.Step();
		// Unity's bool conversion is false for destroyed objects, so this passes only if cars 21
		// units behind and 131 units ahead are both removed within two steps.
		Assert.False(behind || ahead);
	}

	[Fact]
	public void TrafficCarsThatCollideVanishFarAwayAndStopNearby() {
		StartRun();
		// Each pair is 3 units apart in one lane: the pair 100 ahead must vanish, while the pair
		// 30 ahead must remain, stopped with its brake lights on.
		GameObject a = Place(5.5f, 100).gameObject, b = Place(5.5f, 103).gameObject;
		TrafficCarScript c = Place(-5.5f, 30), d = Place(-5.5f, 33);
		Wait(0.1f);
		Assert.False(a || b);
		Assert.True(c && d);
		Assert.Equal(0, c.slowSpeed);
		Assert.Equal(0, d.slowSpeed);
		Assert.True(c.BrakeLights.activeSelf);
	}

	[Fact]
	public void TrafficBrakesByTiersForACarAhead() {
		StartRun();
		// Each row gives the rear car's speed and the slowSpeed tier it should take with a car 10
		// units ahead: 35 gives 25, 25 gives 20, and 20 gives 5.
		float[,] cases = { { 35, 25 }, { 25, 20 }, { 20, 5 } };
		for (int i = 0; i < cases.GetLength(0); i++) {
			Place(2, 40);
			TrafficCarScript rear = Place(2, 30);
			Host.Step();
			// The speed is set after one step, and the tier is read on the next step.
			rear.speed = cases[i, 0];
			Host.Step();
			Assert.Equal(cases[i, 1], rear.slowSpeed);
			StartRun();
		}
		Place(2, 40);
		TrafficCarScript close = Place(2, 34.5f);
		Host.Step();
		// Within 2 units it brakes toward a stop, not to a tier.
		Assert.Equal(0, close.slowSpeed);
		float start = close.speed;
		Wait(1);
		Assert.True(close.speed < start - 4);
		StartRun("TwoWay");
		Place(-2, 40);
		// An oncoming car behind another keeps its speed and shows no brake lights.
		TrafficCarScript oncoming = Place(-2, 30);
		Host.Step();
		float speed = oncoming.speed;
		Wait(0.5f);
		Assert.Equal(speed, oncoming.speed);
		Assert.False(oncoming.BrakeLights.activeSelf);
	}

	[Fact]
	public void J17_NearMissesComboAndSmashMode() {
		StartRun();
		Do("click GameManager ControlsBtn");
		NearMiss(2);
		Assert.True(On("CloseComboText") && On("Close Combo") && On("FXCOMBO"));
		Assert.Equal(1, CarAnimMovement.closeXP);
		Wait(0.6f);
		Assert.False(On("CloseComboText"));
		SteerTo(-2);
		// While the player is at -2, a pass in lane -5.5 counts as an opposite-lane near miss and
		// still adds to closeXP.
		NearMiss(-5.5f);
		Assert.Equal(1, CarAnimMovement.closeCallsOpposite);
		Assert.Equal(2, CarAnimMovement.closeXP);
		SteerTo(0);
		NearMiss(2);
		NearMiss(-2);
		Assert.Equal(4, CarAnimMovement.closeXP);
		// The fifth near miss in the combo starts smash mode, which hides the player's collider
		// and sets the speed to 120.
		NearMiss(2);
		Do("hold UpArrow");
		Assert.True(On("SmasherCar"));
		Assert.False(Player.GetComponent<BoxCollider>().enabled);
		Wait(0.1f);
		Assert.Equal(120, Speed);
		TrafficCarScript first = Place(2, 30), second = Place(-2, 45);
		Wait(1);
		Assert.True(CarSmasherScript.hits >= 2);
		Assert.Equal("Tagged", first.gameObject.tag);
		Assert.Equal("Tagged", second.gameObject.tag);
		Assert.False(first || first.gameObject.GetComponent<BoxCollider>().enabled);
		// A smashed car is thrown upward.
		Assert.True(first.gameObject.GetComponent<Rigidbody>().velocity.y > 0);
		Assert.True(C<AudioSource>("Cheers").isPlaying);
		Wait(9);
		Assert.Equal(1, CarAnimMovement.totalComboModes);
		Assert.False(On("SmasherCar") || On("TurboSound"));
		Wait(0.5f);
		Assert.True(Speed < 120);
		// The next smash mode starts its turbo sound again.
		for (int i = 0; i < 5; i++) {
			Place(2, -1);
			Host.Step();
		}
		Assert.True(On("SmasherCar"));
		Wait(0.7f);
		Assert.True(On("TurboSound"));
	}

	[Fact]
	public void NearMissCountsACarOnce() {
		StartRun();
		TrafficCarScript car = Place(2, -4);
		Until(() => CarAnimMovement.closeCalls == 1, 1);
		Wait(1);
		// Putting the same car behind the player again must not raise the count.
		car.transform.position = new Vector3(2, 0, Pos.z - 4);
		Wait(1);
		Assert.Equal(1, CarAnimMovement.closeCalls);
	}

	[Fact]
	public void ComboLapsesAfterTheWindow() {
		StartRun();
		Place(2, -4);
		Until(() => CarAnimMovement.closeXP == 1, 1);
		Wait(0.5f);
		Place(-2, -4);
		Until(() => CarAnimMovement.closeXP == 2, 1);
		Assert.Equal(2, CarAnimMovement.closeCalls);
		// A little over three seconds after the last near miss, the combo lapses and its display
		// resets to X0.
		Wait(3.1f);
		Assert.Equal(0, CarAnimMovement.closeXP);
		Assert.False(On("Close Combo") || On("FXCOMBO"));
		Assert.Equal("X0", Txt("CloseComboXP"));
	}

	[Fact]
	public void J18_TopSpeedAndOppositeLaneTimers() {
		StartRun("TwoWay");
		// -3.75 lies on the oncoming side of the TwoWay road, between its lanes.
		SteerTo(-3.75f);
		Do("hold UpArrow");
		Until(() => Speed >= 35, 20);
		Wait(1.1f);
		Assert.True(On("OppositeLaneBar"));
		Assert.True(CarAnimMovement.currOppositeLaneTime >= 1);
		Until(() => Speed > 55, 40);
		int opposite = CarAnimMovement.totalOppositeLaneTime;
		Wait(2.1f);
		Assert.True(CarAnimMovement.topSpeedTime >= 2);
		Assert.True(On("TopSpeedBar") && On("FxFirework"));
		Assert.Equal(CarAnimMovement.topSpeedCurrentTime + "s", Txt("TopSpeedTxt"));
		Assert.True(CarAnimMovement.totalOppositeLaneTime > opposite);
		SteerTo(0);
		Host.Step();
		Assert.False(On("OppositeLaneBar"));
		// Leaving that side clears the current timer, while the total is kept.
		Assert.Equal(0, CarAnimMovement.currOppositeLaneTime);
	}

	[Fact]
	public void J20_CrashEndsAnEndlessRun() {
		StartRun();
		TrafficCarScript car = SteerInto(() => GameManager.gameOverCalled);
		Assert.Equal(0, Speed);
		Assert.True(On("FxExplosion") && On("ScorePanel"));
		// Where the two bodies overlap: the traffic car's side at 1.2, the player's at x + 0.7.
		Assert.InRange(O("FxExplosion").transform.position.x, 1.2f, Pos.x + 0.7f);
		Assert.Contains(Player.GetComponent<AudioSource>().clip, Car.crashClips);
		Assert.Equal(0, car.slowSpeed);
		// After the crash the camera keeps moving forward, the player stays at 0, and the struck
		// car slows.
		float camera = O("ParentMainCamera").transform.position.z, hit = car.speed;
		Wait(1);
		Assert.True(O("ParentMainCamera").transform.position.z > camera + 5);
		Assert.True(car.speed < hit);
		Assert.Equal(0, Speed);
	}

	[Fact]
	public void EachCrashClipCanPlay() {
		var heard = new System.Collections.Generic.HashSet<string>();
		// Host.Reset seeds each attempt differently, and the loop stops once all three clips have
		// been heard or twelve seeds are used up.
		for (int seed = 1; seed <= 12 && heard.Count < 3; seed++) {
			Host.Reset(seed);
			StartRun();
			SteerInto(() => GameManager.gameOverCalled);
			heard.Add(Player.GetComponent<AudioSource>().clip.name);
		}
		Assert.Equal(3, heard.Count);
	}

	[Fact]
	public void CrashOutsideEndlessBringsTheCarBack() {
		StartRun("TimeTrialBtn");
		Place(5.5f, 60);
		// Outside endless mode, a crash shows as the body collider turning into a trigger.
		SteerInto(() => O("BodyCollider").GetComponent<BoxCollider>().isTrigger);
		float z = Pos.z;
		Wait(1.3f);
		Assert.Equal(0, Speed);
		Until(() => Traffic.Length == 0, 0.3f);
		// The car returns to x 0, 15 units beyond where it crashed, and the string forms are
		// compared so that tiny float differences do not matter.
		Assert.Equal(new Vector3(0, 0, z + 15).ToString(), Pos.ToString());
		Assert.Equal(0, CarAnimMovement.currentTop);
		Assert.False(GameManager.gameover);
		Wait(2.1f);
		// The collider is solid again by about 3.4 seconds after the crash.
		Assert.False(O("BodyCollider").GetComponent<BoxCollider>().isTrigger);
		// A solid object that is not traffic, such as a barrier, crashes nothing.
		new GameObject("Barrier").AddComponent<BoxCollider>().transform.position = Pos + new Vector3(0, 0, 3);
		Do("hold UpArrow");
		Wait(1.5f);
		Assert.True(Speed > 15);
	}
}
