// Stand-in for the game engine's API (not the engine itself): objects, components and the script base class.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// Instantiate only clones a GameObject original. Unity also accepts a component: it copies
	/// that component's object and returns the copied component.
	/// </summary>
	public class Object {
		internal bool destroyed;
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static void Destroy(Object obj) { Host.destroyQueue.Add(obj); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			GameObject copy = Host.Clone(original as GameObject);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Host.Awaken(copy);
			return copy as T;
		}
	}

	public sealed class GameObject : Object {
		public string name;
		public string tag = "Untagged";
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Host.objects.Add(this);
		}
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (activeInHierarchy) Host.Awaken(this, enabling: true);
			else if (was) Host.Disabled(this);
		}
		public T GetComponent<T>() where T : class { return components.OfType<T>().FirstOrDefault(); }
		public T AddComponent<T>() where T : Component, new() {
			// A body takes one Rigidbody only, as in the engine.
			if (typeof(T) == typeof(Rigidbody) && GetComponent<Rigidbody>() != null) return null;
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour && activeInHierarchy) Host.Awaken(this);
			return c;
		}
		public static GameObject Find(string name) { return Host.Live().FirstOrDefault(o => o.name == name); }
		public static GameObject FindGameObjectWithTag(string tag) { return Host.Live().FirstOrDefault(o => o.tag == tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.Live().Where(o => o.tag == tag).ToArray(); }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		/// <summary>
		/// Here enabled is a plain field, so changing it calls neither OnEnable nor OnDisable.
		/// Unity calls them when a MonoBehaviour is enabled or disabled.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awake, started;
		public void Invoke(string methodName, float time) { Host.Schedule(this, methodName, time); }
		public void CancelInvoke(string methodName) { Host.Cancel(this, methodName); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component {
		Vector3 localPosition;
		Quaternion localRotation = Quaternion.identity;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}
		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		// A new parent keeps the world position and rotation.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle); }
	}
}
