// Stand-in for Unity's physics: Rigidbody holders moved by their velocity each fixed step, colliders with bounds, raycasts against those bounds, collision data.
using System;

namespace UnityEngine {
	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public bool isKinematic;
		public Vector3 centerOfMass;

		/// <summary>
		/// Moves the body only by its velocity and angular velocity, with no gravity, drag or
		/// collision response, whereas Unity's Rigidbody falls under gravity by default.
		/// </summary>
		internal void Step(float dt) {
			if (isKinematic) return;
			Transform t = transform;
			t.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * t.rotation;
		}
	}

	public class PhysicMaterial : Object { }

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial sharedMaterial;
		protected virtual Vector3 LocalSize { get { return Vector3.one; } }
		protected virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		// The world axis-aligned box around the collider's transformed local box.
		public Bounds bounds {
			get {
				Transform t = transform;
				Vector3 c = t.TransformPoint(LocalCenter), half = LocalSize * 0.5f, ext = Vector3.zero;
				for (int i = 0; i < 3; i++) {
					Vector3 axis = Vector3.zero;
					axis[i] = half[i];
					Vector3 w = t.TransformDirection(Vector3.Scale(axis, t.lossyScale));
					ext += new Vector3(Math.Abs(w.x), Math.Abs(w.y), Math.Abs(w.z));
				}
				return new Bounds(c, ext * 2f);
			}
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		protected override Vector3 LocalSize { get { return size; } }
		protected override Vector3 LocalCenter { get { return center; } }
	}

	public struct ContactPoint {
		public Vector3 point;
		public Vector3 normal;
	}

	public class Collision {
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct RaycastHit {
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~4;
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
			return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
		}
		/// <summary>
		/// Tests the ray against each collider's world axis-aligned bounds, so a rotated box is hit
		/// as its larger enclosing box, unlike Unity, which tests the collider's actual shape.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			Ray ray = new Ray(origin, direction);
			bool found = false;
			foreach (Collider c in Engine.FindAll(typeof(Collider))) {
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				if (!b.IntersectRay(ray, out float d) || d > maxDistance || found && d >= hitInfo.distance) continue;
				found = true;
				hitInfo.distance = d;
				hitInfo.point = ray.GetPoint(d);
				hitInfo.collider = c;
				hitInfo.normal = BoxNormal(b, hitInfo.point);
			}
			return found;
		}
		static Vector3 BoxNormal(Bounds b, Vector3 p) {
			Vector3 local = p - b.center, n = Vector3.zero;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++) {
				float gap = b.extents[i] - Math.Abs(local[i]);
				if (gap < best) { best = gap; n = Vector3.zero; n[i] = Math.Sign(local[i]) == 0 ? 1f : Math.Sign(local[i]); }
			}
			return n;
		}
	}
}
