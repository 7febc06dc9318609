// A stand-in for the Unity engine: axis-aligned box colliders, rigidbodies that move by their
// velocity, overlap collisions and raycasts. No physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Collider : Component {

		public bool enabled = true;

		// The Rigidbody on this object or a parent.
		internal Rigidbody body {
			get {
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody>() != null)
						return t.GetComponent<Rigidbody>();
				return null;
			}
		}
	}

	public class BoxCollider : Collider {

		public Vector3 size = Vector3.one;
		public Vector3 center;

		private Vector3 extents => new Vector3(size.x * transform.localScale.x, size.y * transform.localScale.y, size.z * transform.localScale.z) * 0.5f;
		internal Vector3 min => transform.position + center - extents;
		internal Vector3 max => transform.position + center + extents;
	}

	public class Rigidbody : Component {

		public Vector3 velocity;
	}

	public class Collision {

		public GameObject gameObject;
	}

	public record struct Ray(Vector3 origin, Vector3 direction);

	public struct RaycastHit {

		public Collider collider;

		public Transform transform => collider.body?.transform ?? collider.transform;
	}

	public struct LayerMask {

		public int value;

		public static implicit operator LayerMask(int value) => new LayerMask { value = value };

		public static implicit operator int(LayerMask mask) => mask.value;
	}

	public static class Physics {

		private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		private static List<BoxCollider> Colliders() => Engine.objects.SelectMany(o => o.GetComponents<BoxCollider>()).Where(c => c.enabled).ToList();

		// The nearest box on a layer of the mask; a box that holds the origin is not hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			Vector3 direction = ray.direction.normalized;
			hitInfo = new RaycastHit();
			float nearest = maxDistance;
			foreach (BoxCollider box in Colliders()) {
				if ((layerMask & 1 << box.gameObject.layer) == 0)
					continue;
				Vector3 min = box.min, max = box.max;
				float enter = 0, exit = nearest;
				bool inside = true;
				for (int i = 0; i < 3; i++) {
					inside &= ray.origin[i] >= min[i] && ray.origin[i] <= max[i];
					float a = (min[i] - ray.origin[i]) / direction[i], b = (max[i] - ray.origin[i]) / direction[i];
					enter = Math.Max(enter, Math.Min(a, b));
					exit = Math.Min(exit, Math.Max(a, b));
				}
				if (!inside && enter <= exit) {
					nearest = enter;
					hitInfo.collider = box;
				}
			}
			return hitInfo.collider != null;
		}

		// Moves each Rigidbody, then tells it of each collider that its own colliders overlap.
		internal static void Step() {
			var now = new HashSet<(Collider, Collider)>();
			List<BoxCollider> colliders = Colliders();
			foreach (Rigidbody body in Engine.objects.SelectMany(o => o.GetComponents<Rigidbody>()).ToList()) {
				// Velocity alone moves the body, with no gravity and no push-apart, while a Unity
				// Rigidbody falls by default and is pushed out of overlaps.
				body.transform.position += body.velocity * Time.deltaTime;
				foreach (BoxCollider a in body.GetComponents<BoxCollider>())
					foreach (BoxCollider b in colliders)
						if (a.enabled && b.enabled && b.body != body && Overlap(a, b)) {
							now.Add((a, b));
							// Only the moving body's scripts hear of the contact, and
							// OnCollisionExit is never sent, while Unity tells both objects and
							// sends OnCollisionExit when contact ends.
							foreach (MonoBehaviour m in body.GetComponents<MonoBehaviour>())
								m.Send(touching.Contains((a, b)) ? "OnCollisionStay" : "OnCollisionEnter", new Collision { gameObject = b.gameObject });
						}
			}
			touching = now;
		}

		private static bool Overlap(BoxCollider a, BoxCollider b) {
			for (int i = 0; i < 3; i++)
				if (a.min[i] >= b.max[i] || b.min[i] >= a.max[i])
					return false;
			return true;
		}
	}
}
