using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part. Loads a scene, then reads typed commands, one a line.
/// </summary>
public static class Program {
	public static void Main(string[] args) {
		Scenes.Register();
		Host.Reset(Environment.TickCount);
		object scene = args.Length > 0 ? Scene(args[0]) : 1;
		if (!Host.IsScene(scene)) {
			Console.WriteLine("Scene " + scene + " is not built.");
			return;
		}
		Host.Load(scene);
		Host.Step();
		Console.WriteLine("Loaded scene " + Application.loadedLevel + " \"" + Host.sceneName + "\". Type help for the commands.");
		string line;
		while ((line = Console.ReadLine()) != null) {
			try {
				if (line.Trim().Length > 0) Console.WriteLine(Run(line));
			} catch (Exception e) {
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
		}
	}

	static object Scene(string s) {
		int index;
		return int.TryParse(s, out index) ? (object)index : s;
	}

	/// <summary>
	/// Runs one command and gives what it prints.
	/// </summary>
	public static string Run(string line) {
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		KeyCode key;
		switch (w[0]) {
			case "click":
				return w.Length < 3 ? "usage: click OBJECT METHOD [ARG]" : Click(w[1], w[2], w.Length > 3 ? w[3] : null);
			case "hold":
			case "release":
				if (w.Length < 2 || !Enum.TryParse(w[1], out key)) return "keys: " + string.Join(", ", Enum.GetNames(typeof(KeyCode)));
				if (w[0] == "hold") Host.Hold(key); else Host.Release(key);
				return "ok";
			case "tilt":
				Host.Tilt(float.Parse(w[1], CultureInfo.InvariantCulture));
				return "ok";
			case "wait":
				Host.Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
				return "ok";
			case "show":
				return w.Length > 1 ? ShowObject(string.Join(" ", w.Skip(1))) : Show();
			default:
				return "commands: click OBJECT METHOD [ARG], hold KEY, release KEY, tilt X, wait SECONDS, show, show OBJECT";
		}
	}

	// The controls that carry the presses which the scripts hide, show or lock.
	static readonly Dictionary<string, string[]> controls = new Dictionary<string, string[]> {
		{ "BuyCar", new[] { "BuyBtn" } },
		{ "SelectCar", new[] { "SelectBtn" } },
		{ "PauseBtn", new[] { "PauseBtn" } },
		{ "ControlsBtn", new[] { "AccelBtn", "ManualBtn" } },
		{ "NOSBtnDown", new[] { "NOSBtn" } },
		{ "NOSBtnUp", new[] { "NOSBtn" } },
	};

	// A control takes a press only while it is active and its Button, if it has one, is interactable.
	static bool Takes(GameObject control) {
		Button button = control.GetComponent<Button>();
		return control.activeInHierarchy && (button == null || button.interactable);
	}

	// A press of a UI control: calls the method on one of the object's scripts, or on the object itself.
	static string Click(string name, string method, string arg) {
		GameObject go = Host.Find(name);
		if (go == null) return "no object " + name;
		foreach (object target in Host.Components(go).Cast<object>().Append(go)) {
			MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
			if (m == null) continue;
			// Each mission entry under Level Holder carries LoadMission with its own id.
			GameObject[] carriers = method == "LoadMission" ? new[] { Host.Find("Level Holder").transform.GetChild(int.Parse(arg)).gameObject }
				: controls.ContainsKey(method) ? controls[method].Select(Host.Find).Where(c => c != null).ToArray() : new GameObject[0];
			if (carriers.Length > 0 && !carriers.Any(Takes)) return "refused: " + string.Join(", ", carriers.Select(c => c.name)) + " takes no press now (hidden or locked)";
			object[] args = null;
			if (m.GetParameters().Length == 1) {
				Type t = m.GetParameters()[0].ParameterType;
				args = new object[] { t == typeof(bool) ? (object)bool.Parse(arg) : int.Parse(arg) };
			}
			int loads = Host.loads;
			m.Invoke(target, args);
			Host.Step();
			// A scene that the press loaded shows its first frame before the next press.
			if (Host.loads != loads) Host.Step();
			return "ok";
		}
		return "no method " + method + " on " + name;
	}

	static string Speed(GameObject go) {
		Rigidbody rb = go.GetComponent<Rigidbody>();
		return rb == null ? "" : " speed " + Vector3.Distance(rb.velocity, Vector3.zero).ToString("0.0", CultureInfo.InvariantCulture);
	}

	static string Show() {
		string s = "scene " + Application.loadedLevel + " \"" + Host.sceneName + "\"";
		foreach (GameObject go in Host.Live()) {
			Text t = go.GetComponent<Text>();
			if (t != null) s += "\n" + go.name + ": " + t.text;
		}
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player) s += "\nplayer " + player.name + ": position " + player.transform.position + Speed(player);
		return s;
	}

	static string ShowObject(string name) {
		GameObject go = Host.Find(name);
		if (go == null) return "no object " + name;
		return name + ": " + (go.activeInHierarchy ? "active" : "inactive") + ", position " + go.transform.position + Speed(go) + Playing(go);
	}

	// Whether a sound plays or a skid trail is drawn, where the object has one.
	static string Playing(GameObject go) {
		AudioSource sound = go.GetComponent<AudioSource>();
		TrailRenderer trail = go.GetComponent<TrailRenderer>();
		return (sound == null ? "" : sound.isPlaying ? ", playing" : ", silent") + (trail == null ? "" : trail.enabled ? ", trail on" : ", trail off");
	}
}
