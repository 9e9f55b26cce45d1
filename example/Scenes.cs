/*
 * Registers four scenes with Host and builds each one in code when Host.Load calls its action:
 * helpers create named objects, attach components and fill the scripts' public fields with the
 * objects they need. Host.Load runs a build with waking held off and wakes the objects afterwards,
 * so the wiring done here is in place before any Awake runs. Career is the run scene plus a
 * mission UI: it calls RunObjects and then hides the TimeBar that RunObjects made. Templates for
 * traffic cars and skid marks are taken out of the scene with Host.Prefab, and several panels
 * start inactive so their scripts stay asleep.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scenes in code, as the engine would load them. Art and sound are blank placeholders.
/// </summary>
public static class Scenes {
	/// <summary>
	/// The indices are the build order: Program loads index 1, the garage, when given no argument,
	/// and a scene can also be chosen by these names. Registering an index again replaces its
	/// entry.
	/// </summary>
	public static void Register() {
		Host.Register(0, "Main Menu", MainMenu);
		Host.Register(1, "Garage", Garage);
		Host.Register(2, "Run", RunObjects);
		Host.Register(3, "Career", Career);
	}

	/// <summary>
	/// x, y and z are an offset from the parent's position at the time of the call, or from the
	/// origin for a root; a wheel at (-0.8, 0, -1.3) on a car built at the origin lands at that
	/// same point. The object is parented before it is placed, and its active flag is set last.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, bool active = true) {
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.position = (parent != null ? parent.transform.position : Vector3.zero) + new Vector3(x, y, z);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Creates a fresh object holding just this one component and gives back the component, not the
	/// object; it takes no offset, so callers that need a position set it afterwards, as the
	/// headlights do.
	/// </summary>
	static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component, new() {
		return Obj(name, parent, active: active).AddComponent<T>();
	}

	static Text Txt(string name, GameObject parent = null, string text = "") {
		Text t = Add<Text>(name, parent);
		t.text = text;
		return t;
	}

	/// <summary>
	/// Names count from 1: Clips("Crash", 3) gives Crash1, Crash2 and Crash3; a count of zero gives
	/// an empty array.
	/// </summary>
	static AudioClip[] Clips(string name, int count) {
		var clips = new AudioClip[count];
		for (int i = 0; i < count; i++) clips[i] = new AudioClip { name = name + (i + 1) };
		return clips;
	}

	/// <summary>
	/// Adds the collider to the given object itself rather than to a new child; trigger false gives
	/// a solid box.
	/// </summary>
	static BoxCollider Box(GameObject go, float x, float y, float z, bool trigger = false) {
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(x, y, z);
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// The menu: the manager whose GarageBtn loads the garage, the menu car with a Rigidbody for
	/// PlayerMenuMove, and a camera 3 up and 6 back.
	/// </summary>
	static void MainMenu() {
		Obj("MenuManager").AddComponent<MenuManager>();
		GameObject car = Obj("MenuCar");
		car.AddComponent<Rigidbody>();
		car.AddComponent<PlayerMenuMove>();
		Obj("Main Camera", null, 0, 3, -6).AddComponent<translateCam>();
	}

	static void Garage() {
		GameObject cars = Obj("AllCars");
		// All six cars are built inactive; nothing in this method turns one on.
		for (int i = 1; i <= 6; i++) Obj("Car" + i, cars, active: false).AddComponent<CarRotateGarage>();
		GameObject sounds = Obj("Sounds");
		GameObject sound = Obj("Sound", sounds);
		AudioSource music = Add<AudioSource>("Music", sounds);
		Obj("Main Camera", null, 0, 2, -6);
		Txt("PlayerCashTxt");
		// BuyBtn is the control Program checks before a BuyCar press; it is built without a
		// Button, so only whether it is active decides. The price text is its child.
		GameObject buy = Obj("BuyBtn");
		Txt("CarPriceTxt", buy);
		// Built inactive, so Host.Load does not wake its MissionMenuScript; GarageManager reaches
		// it through missionCanvas.
		GameObject mission = Obj("MissionCanvas", active: false);
		MissionMenuScript menu = mission.AddComponent<MissionMenuScript>();
		menu.lockImage = new Sprite { name = "Lock" };
		GameObject holder = Obj("Level Holder", mission);
		// Mission1 to Mission10 are added to Level Holder in this order, so Program's LoadMission
		// press with ARG 0 checks Mission1 and ARG 9 checks Mission10; each entry has a Button, so
		// locking it refuses that press.
		for (int i = 1; i <= 10; i++) {
			GameObject entry = Obj("Mission" + i, holder);
			entry.AddComponent<Image>().sprite = new Sprite { name = "Mission" };
			entry.AddComponent<Button>();
			Txt("Label" + i, entry, "" + i);
		}
		Txt("ObjectiveTxt", mission);
		// The police and loading panels start hidden under the mission canvas and are handed to
		// the menu script through these fields.
		menu.policePanel = Obj("PolicePanel", mission, active: false);
		menu.loadingPanel = Obj("LoadingPanel", mission, active: false);
		// GarageManager is wired to the objects made above and to the sounds below: BuySound and
		// InsufficientSound are children of Sound, and the music source gets three clips.
		GarageManager garage = Obj("GarageManager").AddComponent<GarageManager>();
		garage.buyBtn = buy;
		garage.selectBtn = Obj("SelectBtn");
		garage.insufficientFundsPanel = Obj("InsufficientFundsPanel", active: false);
		garage.BuyEffect = Obj("BuyEffect", active: false);
		garage.missionCanvas = mission;
		garage.buySound = Add<AudioSource>("BuySound", sound);
		garage.insufficientSound = Add<AudioSource>("InsufficientSound", sound);
		garage.musicSource = music;
		garage.musicClips = Clips("GarageMusic", 3);
	}

	static void Career() {
		GameObject ui = Obj("MissionUI");
		Txt("MissionTitle", ui);
		GameObject target = Obj("Target Bar", ui);
		Txt("MissionRemTxt", target);
		GameObject start = Obj("StartTargetBar", ui);
		Txt("MissionTxt", start);
		// The MissionManager and its bars are created before the run objects; the accomplished and
		// failed images start hidden.
		MissionManager mission = Obj("MissionManager").AddComponent<MissionManager>();
		mission.targetBar = target;
		mission.startTargetBar = start;
		mission.missionAccompImg = Obj("MissionAccomplishedImg", ui, active: false);
		mission.missionFailedImg = Obj("MissionFailedImg", ui, active: false);
		RunObjects();
		// The time bar is made by RunObjects, so it can only be hidden after that call; Find looks
		// it up by name among the objects built so far, and the career scene shows no time bar.
		Host.Find("TimeBar").SetActive(false);
	}

	// A traffic car template: tagged "Traffic", child 0 the ray point just ahead of the front, child 1 the body.
	static GameObject TrafficPrefab(int n) {
		GameObject car = Obj("Traffic" + n);
		car.tag = "Traffic";
		car.AddComponent<Rigidbody>();
		Box(car, 1.6f, 1.5f, 4);
		Obj("RayPt", car, 0, 0.5f, 2.1f);
		// Body is created after RayPt, which keeps it at child index 1; its Model child carries
		// the Animation.
		Obj("Model", Obj("Body", car)).AddComponent<Animation>();
		TrafficCarScript script = car.AddComponent<TrafficCarScript>();
		script.BrakeLights = Obj("BrakeLights", car);
		script.IndicatorLights = Obj("IndicatorLights", car);
		Obj("Right", script.IndicatorLights, active: false);
		Obj("Left", script.IndicatorLights, active: false);
		// Prefab takes the car and its children out of the scene's object list, so Host.Load never
		// wakes its script and Find never returns it; it serves as a template in trafficCars.
		return Host.Prefab(car);
	}

	// A player car, inactive until GameManager turns on the selected one. Its own collider is the
	// near-miss trigger, wider than a lane; the body's collider is solid and longer along z.
	static GameObject PlayerCar(int index, GameObject brakeSprite, GameObject nosButton, Slider nosSlider) {
		// Index 0 to 5 gives P1 to P6, matching the GameManager fields P1 to P6 filled in
		// RunObjects.
		GameObject car = Obj("P" + (index + 1), active: false);
		car.tag = "Player";
		car.AddComponent<Rigidbody>();
		car.AddComponent<Animator>();
		AudioSource engine = car.AddComponent<AudioSource>();
		engine.loop = true;
		// The trigger's half-width of 3.5 equals the gap between an outer lane and its neighbour
		// (-5.5 to -2), so a traffic car 3.5 or 4 away, with half-width 0.8, overlaps it.
		Box(car, 7, 2, 3, true);
		CarAnimMovement move = car.AddComponent<CarAnimMovement>();
		move.CarAnimator = car.GetComponent<Animator>();
		move.engineSound = engine;
		move.engineClip = new AudioClip { name = "Engine" };
		// The engine source starts with the same clip that engineClip holds.
		engine.clip = move.engineClip;
		move.crashClips = Clips("Crash", 3);
		move.carBody = Obj("Body", car);
		// The solid box sits on a child of Body and is 1.4 wide, narrower than the traffic cars'
		// 1.6.
		Box(Obj("BodyCollider", move.carBody), 1.4f, 1.5f, 4);
		move.headLightL = Add<Light>("HeadLightL", car);
		// Add takes no offset, so the lights are placed here in world terms; as the car is built
		// at the origin these equal offsets from it.
		move.headLightL.transform.position = new Vector3(-0.6f, 0.5f, 2.1f);
		move.headLightR = Add<Light>("HeadLightR", car);
		move.headLightR.transform.position = new Vector3(0.6f, 0.5f, 2.1f);
		move.BrakeLights = Obj("BrakeLights", car, 0, 0.5f, -2);
		// The NOS lights start off, unlike the brake lights.
		move.NOSLights = Obj("NOSLights", car, 0, 0.5f, -2, false);
		move.wheelPos = new Transform[2];
		move.tireRenderer = new TrailRenderer[2];
		for (int i = 0; i < 2; i++) {
			// Slot 0 is the left rear wheel at x -0.8, slot 1 the right at 0.8; wheelPos and
			// tireRenderer share these slots.
			GameObject wheel = Obj(i == 0 ? "WheelRL" : "WheelRR", car, i == 0 ? -0.8f : 0.8f, 0, -1.3f);
			wheel.AddComponent<wheelRot>();
			move.wheelPos[i] = wheel.transform;
			move.tireRenderer[i] = wheel.AddComponent<TrailRenderer>();
		}
		move.brakeSound = Add<AudioSource>("BrakeSound", car);
		move.hornSound = Add<AudioSource>("HornSound", car);
		move.NOSSound = Add<AudioSource>("NOSSound", car);
		Obj("CanvasCar" + (index + 1), car);
		// Only the sixth car, P6, gets a looping siren.
		if (index == 5) Add<AudioSource>("Siren", car).loop = true;
		// One skid template, NOS button and NOS slider are shared by all six cars.
		move.brakeSprite = brakeSprite;
		move.nosBtn = nosButton;
		move.NOSSlider = nosSlider;
		return car;
	}

	// Scene 2, a run, and the part of scene 3 it shares. GameManager comes last: its Awake turns on the
	// selected car, whose Awake finds the HUD by name.
	static void RunObjects() {
		GameObject hud = Obj("HUD");
		// The HUD texts start at zero values; the time bar text starts at 100.
		Txt("DistanceText", hud, "0 m");
		Txt("ScoreTxtMain", hud, "0");
		Txt("TimeTxt", Obj("TimeBar", hud), "100");
		Txt("CloseComboText", hud, "CLOSE CALL");
		Txt("TopSpeedTxt", Obj("TopSpeedBar", hud), "0s");
		GameObject combo = Obj("Close Combo", hud);
		combo.AddComponent<AudioSource>();
		Txt("CloseComboXP", combo, "X0");
		Txt("OppositeLaneTimeTxt", Obj("OppositeLaneBar", hud), "0s");
		Obj("FXCOMBO", hud);
		Obj("FxFirework", hud);
		GameObject explosion = Obj("FxExplosion");
		Slider nosSlider = Add<Slider>("NOSSlider", hud);
		GameObject nosButton = Obj("NOSBtn", hud);
		GameObject canvas = Obj("Canvas");
		canvas.tag = "Canvas";
		// The canvas is tagged Canvas; the five touch buttons and the tilt controls hang under it.
		GameObject touch = Obj("TouchControls", canvas);
		foreach (string b in new[] { "RaceBtn", "BrakeBtn", "LeftBtn", "RightBtn", "HornBtn" }) Obj(b, touch);
		Obj("TiltControls", canvas);
		// The smasher stands 1 up with a solid 3 by 3 by 6 box; its explosion and turbo sounds
		// start inactive, its smash sound active.
		GameObject smasher = Obj("SmasherCar", null, 0, 1, 0);
		smasher.AddComponent<AudioSource>();
		Box(smasher, 3, 3, 6);
		smasher.AddComponent<CarSmasherScript>().cheerClips = Clips("Cheer", 2);
		Add<AudioSource>("SmashExplosion", smasher, false);
		Add<AudioSource>("TurboSound", smasher, false);
		Add<AudioSource>("SmashSound", smasher);
		Add<AudioSource>("Cheers");
		GameObject camParent = Obj("ParentMainCamera", null, 0, 6, 0);
		// The camera parent sits 6 up with zOffset 8; the camera itself starts at the parent's
		// position.
		camParent.AddComponent<camMove>().zOffset = 8;
		Obj("Main Camera", camParent);
		GameObject skid = Host.Prefab(Obj("SkidSprite"));
		var players = new GameObject[6];
		for (int i = 0; i < 6; i++) players[i] = PlayerCar(i, skid, nosButton, nosSlider);
		TrafficManager traffic = Obj("TrafficManager").AddComponent<TrafficManager>();
		// Four lanes at x -5.5, -2, 2 and 5.5; each spawn point is 120 ahead of the origin along
		// z.
		float[] lanes = { -5.5f, -2, 2, 5.5f };
		traffic.spawnPts = new Transform[4];
		for (int i = 0; i < 4; i++) {
			GameObject pt = Obj("SpawnPt" + (i + 1), null, lanes[i], 0, 120);
			pt.AddComponent<spawnPts>();
			traffic.spawnPts[i] = pt.transform;
		}
		traffic.trafficCars = new[] { TrafficPrefab(1), TrafficPrefab(2) };
		Obj("UIFuncs").AddComponent<UIFuncs>();

		// The score panel starts hidden; each of its three lanes gets an Animation.
		GameObject panel = Obj("ScorePanel", active: false);
		panel.AddComponent<AudioSource>();
		ScorePanelManager score = panel.AddComponent<ScorePanelManager>();
		score.DistanceLane = Obj("DistanceLane", panel);
		score.CloseCallLane = Obj("CloseCallLane", panel);
		score.TopSpeedLane = Obj("TopSpeedLane", panel);
		foreach (GameObject lane in new[] { score.DistanceLane, score.CloseCallLane, score.TopSpeedLane }) lane.AddComponent<Animation>();

		GameManager game = Obj("GameManager").AddComponent<GameManager>();
		game.P1 = players[0]; game.P2 = players[1]; game.P3 = players[2];
		game.P4 = players[3]; game.P5 = players[4]; game.P6 = players[5];
		game.scorePanel = panel;
		game.totalDistTxt = Txt("TotalDistTxt", score.DistanceLane);
		// Chained assignments give GameManager and ScorePanelManager the same Text objects for the
		// cash and score totals, while the distance, close-call and top-speed totals go to
		// GameManager only.
		game.distCashTxt = score.distCashTxt = Txt("DistCashTxt", score.DistanceLane);
		game.totalCloseCallsTxt = Txt("TotalCloseCallsTxt", score.CloseCallLane);
		game.closeCallsCashTxt = score.closeCallsCashTxt = Txt("CloseCallsCashTxt", score.CloseCallLane);
		game.totalTopspeedTxt = Txt("TotalTopspeedTxt", score.TopSpeedLane);
		game.topspeedCashTxt = score.topspeedCashTxt = Txt("TopspeedCashTxt", score.TopSpeedLane);
		game.totalCashTxt = score.totalCashTxt = Txt("TotalCashTxt", panel);
		game.totalScoreTxt = score.totalScoreTxt = Txt("TotalScoreTxt", panel);
		game.newBestImg = Obj("NewBestImg", panel, active: false);
		game.FXExplosion = explosion;
		// The two terrains share x and y and lie 2699.8 apart along z, at 83 and -2616.8.
		game.Terrains = new[] { Obj("Terrain1", null, 132.8f, 74.4f, 83), Obj("Terrain2", null, 132.8f, 74.4f, -2616.8f) };
		game.musicSource = Add<AudioSource>("Music");
		game.musicSource.loop = true;
		game.newBestSource = Add<AudioSource>("NewBestSound");
		game.musics = Clips("Music", 3);
		GameObject buttons = Obj("Buttons");
		game.soundBtn = Obj("SoundBtn", buttons);
		game.musicBtn = Obj("MusicBtn", buttons);
		// AccelBtn, ManualBtn and PauseBtn carry the names Program checks before ControlsBtn and
		// PauseBtn presses; they get an Image but no Button, so only whether they are active
		// decides.
		game.accelBtn = Obj("AccelBtn", buttons);
		game.manualBtn = Obj("ManualBtn", buttons);
		game.pauseBtn = Obj("PauseBtn", buttons);
		foreach (GameObject b in new[] { game.soundBtn, game.musicBtn, game.accelBtn, game.manualBtn, game.pauseBtn }) b.AddComponent<Image>();
		game.soundOn = new Sprite { name = "SoundOn" };
		game.soundOff = new Sprite { name = "SoundOff" };
	}
}
