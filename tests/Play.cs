using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scenes as a user would: types its commands and reads what shows.
/// </summary>
public abstract class Play {
	protected readonly StringWriter output = new StringWriter();

	// A fresh player: each test sets the scripts' statics back to their values before any test ran.
	static readonly (FieldInfo field, object value)[] firstStatics = typeof(GameManager).Assembly.GetTypes()
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(f => !f.IsInitOnly && !f.IsLiteral).Select(f => (f, f.GetValue(null))).ToArray();

	protected Play() {
		Scenes.Register();
		Host.Reset(7);
		foreach (var s in firstStatics) s.field.SetValue(null, s.value);
		Console.SetOut(output);
	}

	protected static void Load(object scene) { Host.Load(scene); Host.Step(); }
	protected static void Do(params string[] commands) { foreach (string c in commands) Assert.Equal("ok", Program.Run(c)); }
	protected static void Wait(float seconds) { Host.Wait(seconds); }
	protected static GameObject O(string name) { return Host.Find(name); }
	protected static bool On(string name) { return O(name).activeInHierarchy; }
	protected static T C<T>(string name) where T : class { return O(name).GetComponent<T>(); }
	protected static string Txt(string name) { return C<Text>(name).text; }
	protected static GameObject Player { get { return GameObject.FindGameObjectWithTag("Player"); } }
	protected static Vector3 Pos { get { return Player.transform.position; } }
	protected static float Speed { get { return Player.GetComponent<Rigidbody>().velocity.z; } }
	protected static CarAnimMovement Car { get { return Player.GetComponent<CarAnimMovement>(); } }
	protected static int Count(string name) { return Host.Live().Count(o => o.name == name); }

	// From the garage: the mode buttons clicked, then the run started.
	protected static void StartRun(params string[] clicks) {
		Load(1);
		foreach (string c in clicks) Do("click GarageManager " + c);
		Do("click GarageManager LoadLevel 2");
	}

	protected static void Until(Func<bool> done, float seconds) {
		for (int n = 0; n < seconds * 50 && !done(); n++) Host.Step();
		Assert.True(done());
	}

	// Steers with the arrow keys (after switching to them) until done.
	static void Steer(string key, Func<bool> done, float seconds) {
		if (GameManager.accelerometer) Do("click GameManager ControlsBtn");
		Do("hold " + key);
		Until(done, seconds);
		Do("release " + key);
	}

	protected static void SteerTo(float x) {
		Steer(x > Pos.x ? "RightArrow" : "LeftArrow", () => Math.Abs(Pos.x - x) < 0.15f, 5);
	}

	// Steers right into a traffic car alongside in the next lane, until done.
	protected static TrafficCarScript SteerInto(Func<bool> done) {
		TrafficCarScript car = Place(2, -1);
		Steer("RightArrow", done, 1);
		return car;
	}

	// A traffic car from the scene's own templates, placed dz from the player in lane x.
	protected static TrafficCarScript Place(float x, float dz) {
		GameObject prefab = C<TrafficManager>("TrafficManager").trafficCars[0];
		GameObject car = UnityEngine.Object.Instantiate(prefab, new Vector3(x, 0, Pos.z + dz), Quaternion.identity);
		TrafficCarScript t = car.GetComponent<TrafficCarScript>();
		t.CarLane = Array.IndexOf(new[] { -5.5f, -2, 2, 5.5f }, x);
		return t;
	}
}
