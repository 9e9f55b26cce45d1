// Stand-in for the game engine's API (not the engine itself): plain bodies, box contacts and ray casts.
// Bodies move by their velocity, slowed by drag; no gravity, no ground, no push-apart.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// Only two of Unity's four force modes exist; Acceleration and VelocityChange are missing.
	/// </summary>
	public enum ForceMode { Force, Impulse }
	public enum RigidbodyConstraints { None }

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		internal Vector3 force, impulse;
		// Forces act at the next physics step, as in the engine: Force as F / mass per second, Impulse at once.
		public void AddForce(float x, float y, float z) { AddForce(x, y, z, ForceMode.Force); }
		public void AddForce(float x, float y, float z, ForceMode mode) {
			if (mode == ForceMode.Force) force += new Vector3(x, y, z);
			else impulse += new Vector3(x, y, z);
		}
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		internal Rigidbody body {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider {
		public Vector3 size = new Vector3(1, 1, 1);
		internal Vector3 min { get { return transform.position - size * 0.5f; } }
		internal Vector3 max { get { return transform.position + size * 0.5f; } }
	}

	public struct ContactPoint {
		public Vector3 point;
	}

	public class Collision {
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	public struct RaycastHit {
		public Transform transform;
	}

	public static class Physics {
		static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

		static List<BoxCollider> Boxes() {
			return Host.Live().SelectMany(o => o.components.OfType<BoxCollider>()).Where(c => c.enabled).ToList();
		}

		static bool Overlap(BoxCollider a, BoxCollider b) {
			Vector3 a0 = a.min, a1 = a.max, b0 = b.min, b1 = b.max;
			return a0.x < b1.x && b0.x < a1.x && a0.y < b1.y && b0.y < a1.y && a0.z < b1.z && b0.z < a1.z;
		}

		internal static void Step(float dt) {
			foreach (Rigidbody rb in Host.Live().SelectMany(o => o.components.OfType<Rigidbody>()).ToList()) {
				rb.velocity += (rb.force * dt + rb.impulse) * (1 / rb.mass);
				rb.force = rb.impulse = Vector3.zero;
				rb.transform.position += rb.velocity * dt;
				rb.velocity = rb.velocity * System.Math.Max(0, 1 - rb.drag * dt);
			}
			List<BoxCollider> boxes = Boxes();
			var now = new HashSet<(BoxCollider, BoxCollider)>();
			var begun = new List<(BoxCollider, BoxCollider)>();
			for (int i = 0; i < boxes.Count; i++) {
				for (int j = i + 1; j < boxes.Count; j++) {
					BoxCollider a = boxes[i], b = boxes[j];
					Rigidbody ra = a.body, rb = b.body;
					if ((ra == null && rb == null) || ra == rb || !Overlap(a, b)) continue;
					now.Add((a, b));
					if (!touching.Contains((a, b))) begun.Add((a, b));
				}
			}
			touching = now;
			// Only the Enter messages are sent, once when a contact begins. Unity also sends Stay
			// messages while a contact lasts and Exit messages when it ends.
			foreach (var (a, b) in begun) {
				if (!a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
				Report(a, b);
				Report(b, a);
			}
		}

		// Sends the contact to the scripts of the collider's object and of the object holding its body.
		static void Report(BoxCollider self, BoxCollider other) {
			bool trigger = self.isTrigger || other.isTrigger;
			Rigidbody otherBody = other.body;
			Vector3 lo = self.min, hi = self.max, olo = other.min, ohi = other.max;
			Vector3 point = new Vector3(
				(System.Math.Max(lo.x, olo.x) + System.Math.Min(hi.x, ohi.x)) / 2,
				(System.Math.Max(lo.y, olo.y) + System.Math.Min(hi.y, ohi.y)) / 2,
				(System.Math.Max(lo.z, olo.z) + System.Math.Min(hi.z, ohi.z)) / 2);
			var collision = new Collision {
				gameObject = otherBody != null ? otherBody.gameObject : other.gameObject,
				contacts = new[] { new ContactPoint { point = point } }
			};
			var targets = new List<GameObject> { self.gameObject };
			Rigidbody selfBody = self.body;
			if (selfBody != null && selfBody.gameObject != self.gameObject) targets.Add(selfBody.gameObject);
			foreach (GameObject go in targets) {
				if (trigger) Host.Send(go, "OnTriggerEnter", other);
				else Host.Send(go, "OnCollisionEnter", collision);
			}
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
		}

		public static bool Raycast(Ray ray, float maxDistance) {
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance);
		}

		// Hits the nearest enabled solid box within the distance; a box the ray starts inside is skipped.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			float best = maxDistance;
			bool found = false;
			foreach (BoxCollider box in Boxes()) {
				// Trigger boxes are always skipped. Unity's ray casts hit triggers by default.
				if (box.isTrigger) continue;
				float enter = 0, exit = float.MaxValue;
				Vector3 lo = box.min, hi = box.max;
				float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
				float[] l = { lo.x, lo.y, lo.z }, h = { hi.x, hi.y, hi.z };
				bool inside = true, miss = false;
				for (int k = 0; k < 3 && !miss; k++) {
					if (o[k] <= l[k] || o[k] >= h[k]) inside = false;
					if (d[k] == 0) {
						miss = o[k] < l[k] || o[k] > h[k];
						continue;
					}
					float t0 = (l[k] - o[k]) / d[k], t1 = (h[k] - o[k]) / d[k];
					enter = System.Math.Max(enter, System.Math.Min(t0, t1));
					exit = System.Math.Min(exit, System.Math.Max(t0, t1));
				}
				if (miss || inside || enter > exit || enter > best) continue;
				best = enter;
				found = true;
				Rigidbody rb = box.body;
				hitInfo.transform = rb != null ? rb.transform : box.transform;
			}
			return found;
		}
	}
}
