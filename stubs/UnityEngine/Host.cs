// Stand-in for the game engine's API (not the engine itself): time, input, saved settings, scene loading,
// and the host's side (Host) that the example and the tests use to register scenes, load one and step frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Time {
		public static float timeScale = 1;
		/// <summary>
		/// A frame lasts a fixed 0.02 s here, scaled by timeScale, whereas Unity's deltaTime is the
		/// measured length of the last frame.
		/// </summary>
		public static float deltaTime { get { return Host.FrameSeconds * timeScale; } }
	}

	/// <summary>
	/// Only six keys exist here; Unity's KeyCode names many more.
	/// </summary>
	public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow, Space, H }

	public static class Input {
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
		public static Vector3 acceleration;
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }
	}

	/// <summary>
	/// Values live only in this dictionary, are lost when the process ends and are cleared by
	/// Reset, whereas Unity's PlayerPrefs keeps them on disk between runs.
	/// </summary>
	public static class PlayerPrefs {
		internal static Dictionary<string, object> values = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static string GetString(string key, string defaultValue) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value; }
	}

	public static class Application {
		public static int loadedLevel { get; internal set; }
		public static void LoadLevel(int index) { Host.pendingLoad = index; }
		public static void LoadLevel(string name) { Host.pendingLoad = name; }
	}

	public static class Host {
		public const float FrameSeconds = 0.02f;
		public static string sceneName = "";
		public static int loads;
		static int frame;
		static double clock;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static object pendingLoad;
		static bool building;
		static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
		static List<(MonoBehaviour script, string method, double due, int frame)> invokes = new List<(MonoBehaviour, string, double, int)>();

		public static void Register(int index, string name, Action build) { scenes[index] = (name, build); }

		// Clears saved settings, input and time, as on a fresh install.
		public static void Reset(int seed) {
			PlayerPrefs.values.Clear();
			Input.held.Clear();
			Input.released.Clear();
			Input.acceleration = Vector3.zero;
			Time.timeScale = 1;
			Random.source = new System.Random(seed);
		}

		// Loads a scene by build index or name: the old scene's objects and invokes go, the new one is built and awoken.
		public static bool Load(object scene) {
			int index = Index(scene);
			if (index < 0) return false;
			foreach (GameObject o in objects) o.destroyed = true;
			objects.Clear();
			invokes.Clear();
			Application.loadedLevel = index;
			loads++;
			sceneName = scenes[index].name;
			building = true;
			scenes[index].build();
			building = false;
			foreach (GameObject o in objects.ToList()) Awaken(o, false);
			return true;
		}

		public static bool IsScene(object scene) { return Index(scene) >= 0; }

		static int Index(object scene) {
			foreach (var s in scenes) if (s.Key.Equals(scene) || s.Value.name.Equals(scene)) return s.Key;
			return -1;
		}

		// Takes an object and its children out of the scene: a template that is neither found nor run.
		public static GameObject Prefab(GameObject root) {
			objects.RemoveAll(o => Tree(root).Contains(o));
			return root;
		}

		public static void Hold(KeyCode key) { Input.held.Add(key); }
		public static void Release(KeyCode key) { if (Input.held.Remove(key)) Input.released.Add(key); }
		public static void Tilt(float x) { Input.acceleration = new Vector3(x, 0, 0); }

		// Finds an object of the scene by name, an active one first.
		public static GameObject Find(string name) { return objects.Where(o => !o.destroyed && o.name == name).OrderBy(o => !o.activeInHierarchy).FirstOrDefault(); }

		public static IEnumerable<Component> Components(GameObject go) { return go.components.ToList(); }

		public static IEnumerable<GameObject> Live() { return objects.Where(o => !o.destroyed && o.activeInHierarchy).ToList(); }

		static IEnumerable<MonoBehaviour> Scripts() { return Live().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList(); }

		public static void Wait(float seconds) { for (int n = (int)Math.Round(seconds / FrameSeconds); n > 0; n--) Step(); }

		// One frame: Start, FixedUpdate and the bodies and contacts while time runs, Update, due invokes,
		// then destroys, released keys and a pending scene load.
		public static void Step() {
			frame++;
			clock += Time.deltaTime;
			foreach (MonoBehaviour s in Scripts()) {
				if (s.enabled && s.awake && !s.started && !s.destroyed) {
					s.started = true;
					Call(s, "Start");
				}
			}
			if (Time.timeScale > 0) {
				// FixedUpdate runs once per frame here with the frame's own deltaTime; Unity runs
				// it on its own fixed timestep, which can mean several calls or none in one frame.
				foreach (MonoBehaviour s in Scripts()) if (s.enabled && s.started) Call(s, "FixedUpdate");
				Physics.Step(Time.deltaTime);
			}
			foreach (MonoBehaviour s in Scripts()) if (s.enabled && s.started && !s.destroyed && s.gameObject.activeInHierarchy) Call(s, "Update");
			while (Time.timeScale > 0) {
				var due = invokes.Where(i => i.frame < frame && i.due <= clock + 1e-6).OrderBy(i => i.due).FirstOrDefault();
				if (due.script == null) break;
				invokes.Remove(due);
				if (due.script && due.script.gameObject) Call(due.script, due.method);
			}
			foreach (Object o in destroyQueue.ToList()) {
				if (o is GameObject) foreach (GameObject g in Tree((GameObject)o)) g.destroyed = true;
				var c = o as Component;
				if (c != null) {
					c.gameObject.components.Remove(c);
					c.destroyed = true;
				}
			}
			destroyQueue.Clear();
			objects.RemoveAll(o => o.destroyed);
			Input.released.Clear();
			object load = pendingLoad;
			pendingLoad = null;
			if (load != null && !Load(load)) Console.WriteLine("Scene " + load + " is not built.");
		}

		internal static IEnumerable<GameObject> Tree(GameObject root) {
			yield return root;
			foreach (Transform t in root.transform.children) foreach (GameObject g in Tree(t.gameObject)) yield return g;
		}

		internal static void Schedule(MonoBehaviour script, string method, float seconds) { invokes.Add((script, method, clock + seconds, frame)); }
		internal static void Cancel(MonoBehaviour script, string method) { invokes.RemoveAll(i => i.script == script && i.method == method); }

		// Runs Awake, then OnEnable, for the scripts of an active object and its active children that are not
		// yet awake; when the object has just become active, OnEnable for those already awake too.
		internal static void Awaken(GameObject root, bool children = true, bool enabling = false) {
			if (building || !objects.Contains(root)) return;
			foreach (GameObject g in children ? Tree(root).ToList() : new List<GameObject> { root }) {
				foreach (MonoBehaviour s in g.components.OfType<MonoBehaviour>().ToList()) {
					if (!g.activeInHierarchy || (s.awake && !enabling)) continue;
					if (!s.awake) {
						s.awake = true;
						Call(s, "Awake");
					}
					Call(s, "OnEnable");
				}
			}
		}

		internal static void Disabled(GameObject root) {
			foreach (GameObject g in Tree(root).ToList()) {
				if (g != root && !g.activeSelf) continue;
				foreach (MonoBehaviour s in g.components.OfType<MonoBehaviour>().ToList()) if (s.awake) Call(s, "OnDisable");
			}
		}

		internal static void Send(GameObject target, string message, object arg) {
			foreach (MonoBehaviour s in target.components.OfType<MonoBehaviour>().ToList()) Call(s, message, arg);
		}

		static void Call(MonoBehaviour s, string method, params object[] args) {
			MethodInfo m = s.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) return;
			try {
				// An exception from a script is logged and rethrown, ending the whole frame,
				// whereas Unity logs it and goes on with the other scripts.
				m.Invoke(s, m.GetParameters().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				Console.Error.WriteLine(s.GetType().Name + "." + method + ": " + e.InnerException);
				throw e.InnerException;
			}
		}

		// A live copy of an object with its children and components; fields that pointed inside the original
		// point inside the copy.
		internal static GameObject Clone(GameObject original) {
			var map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(original, null, map);
			foreach (var pair in map) {
				if (!(pair.Key is Component) || pair.Key is Transform) continue;
				for (Type t = pair.Key.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						object v = f.GetValue(pair.Key);
						var arr = v as Object[];
						if (arr != null) {
							var a = (Object[])arr.Clone();
							for (int i = 0; i < a.Length; i++) if (a[i] != null && map.ContainsKey(a[i])) a[i] = map[a[i]];
							v = a;
						} else if (v is Object && map.ContainsKey((Object)v)) v = map[(Object)v];
						f.SetValue(pair.Value, v);
					}
				}
			}
			return copy;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map) {
			var copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name);
			copy.tag = original.tag;
			copy.SetActive(original.activeSelf);
			copy.transform.parent = parent;
			copy.transform.position = original.transform.position;
			copy.transform.rotation = original.transform.rotation;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (Component c in original.components) {
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType());
				n.gameObject = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in original.transform.children) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}
	}
}
