/*
 * Plays career missions from the garage's mission menu to their goals. It checks the mission
 * counter text, the goal flag and the unlock key saved in PlayerPrefs. StartMission clicks a mode,
 * opens the mission canvas, loads a mission and confirms it, and it requires scene 3 to be loaded.
 * One test follows the distance mission with id 0 from the tap through to the mission list. The
 * other sets each counter of missions 1 to 9 to one below its goal, then to the goal itself.
 */
using System;
using UnityEngine;
using Xunit;

public class CareerTests : Play {
	static void StartMission(int id, string mode = "EndlessModeBtn") {
		Load(1);
		Do("click GarageManager " + mode, "click MissionCanvas SetActive true", "click MissionCanvas LoadMission " + id, "click MissionCanvas NextBtn");
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void J26_J27_MissionRunFromTapToGoal() {
		PlayerPrefs.SetInt("playerCash", 100);
		// After a time trial was chosen, the mission runs without the time bar and its timer.
		StartMission(0, "TimeTrialBtn");
		Assert.Equal("Distance Left", Txt("MissionTitle"));
		Assert.Equal(MissionMenuScript.missionObjective[0], Txt("MissionTxt"));
		Assert.False(On("Target Bar") || On("CanvasCar1"));
		Wait(1);
		// The distance stays at 0 until the tap starts the mission.
		Assert.Equal(0, GameManager.dist);
		Do("click MissionManager Tapped");
		Assert.True(On("Target Bar") && On("CanvasCar1"));
		Assert.False(On("StartTargetBar"));
		float start = C<MissionManager>("MissionManager").startDistance.transform.position.z;
		Wait(2);
		// The mission distance is the car's z minus the z of the mission's start marker, compared
		// to two decimals.
		Assert.Equal(Pos.z - start, GameManager.dist, 2);
		Assert.Equal(Mathf.Round(GameManager.dist) + " m / 500m", Txt("MissionRemTxt"));
		Do("hold UpArrow");
		Until(() => On("MissionAccomplishedImg"), 40);
		// The unlock key rises from its default of 0 to 1. That opens the Mission2 button but
		// keeps Mission3 locked, as the list checks further on show.
		Assert.Equal(1, PlayerPrefs.GetInt(MissionMenuScript.missionLockKEY, 0));
		Assert.False(On("MissionFailedImg") || On("Target Bar"));
		Host.Step();
		// The score panel appears one physics step after the accomplished image.
		Assert.True(On("ScorePanel"));
		Assert.Equal(100 + GameManager.money, PlayerPrefs.GetInt("playerCash", 0));
		Wait(1);
		Assert.Equal(0, Speed);
		Do("click GameManager MissionMenuBtn");
		Assert.True(C<UnityEngine.UI.Button>("Mission2").interactable);
		Assert.False(C<UnityEngine.UI.Button>("Mission3").interactable);
		Do("click GarageManager LoadLevel 2");
		Wait(1);
		Assert.True(Pos.z > 14);
	}

	[Fact]
	public void TheTenMissionsCheckTheirGoals() {
		PlayerPrefs.SetInt("selectedCar", 5);
		PlayerPrefs.SetInt(MissionMenuScript.missionLockKEY, 1);
		// Row k drives mission k + 1. Each row holds a counter setter, the goal, the unit written
		// after the count, and the expected target suffix. For example, mission 3 set to 14 should
		// read "14s / 15s".
		var goals = new (Action<int> set, int goal, string unit, string target)[] {
			(n => CarAnimMovement.closeCalls = n, 5, "", " / 5"),
			(n => CarAnimMovement.closeXP = n, 3, "", " / 3"),
			(n => CarAnimMovement.currOppositeLaneTime = n, 15, "s", " / 15s"),
			(n => CarAnimMovement.topSpeedCurrentTime = n, 20, "s", " / 20s"),
			(n => CarAnimMovement.oppositeLaneTopSpeed = n, 20, "s", " / 20s"),
			(n => CarAnimMovement.closeCallsOpposite = n, 15, "", " / 15"),
			(n => CarAnimMovement.oppositeCloseXP = n, 4, "", " / 4"),
			(n => CarAnimMovement.oppositeLaneTopSpeed = n, 30, "s", " / 30s"),
			(n => CarAnimMovement.totalComboModes = n, 2, "", " / 2"),
		};
		for (int id = 1; id <= 9; id++) {
			var g = goals[id - 1];
			StartMission(id);
			Do("click MissionManager Tapped");
			// One below the goal must leave the objective unmet, and the goal value itself must
			// meet it.
			g.set(g.goal - 1);
			Host.Step();
			Assert.Equal(g.goal - 1 + g.unit + g.target, Txt("MissionRemTxt"));
			Assert.False(MissionManager.isObjectiveMet);
			g.set(g.goal);
			Host.Step();
			Assert.True(MissionManager.isObjectiveMet && On("MissionAccomplishedImg"));
			Assert.Equal(id + 1, PlayerPrefs.GetInt(MissionMenuScript.missionLockKEY, 0));
		}
		// Replaying mission 1 after the ninth leaves the key at 10; it is not set back to 2.
		StartMission(1);
		Do("click MissionManager Tapped");
		CarAnimMovement.closeCalls = 5;
		Host.Step();
		Assert.True(MissionManager.isObjectiveMet);
		Assert.Equal(10, PlayerPrefs.GetInt(MissionMenuScript.missionLockKEY, 0));
	}
}
