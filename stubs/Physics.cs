// Stand-in for UnityEngine's physics and camera (Unity is the host and is not rebuilt here): colliders as
// axis-aligned boxes (rotation and scale ignored), ray and sphere queries, rigidbodies that move by their
// velocity, a character controller that stands on what is below it, no contact simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		// The box: centre in world space and half extents.
		internal virtual Vector3 BoxCenter { get { return transform.position; } }
		/// <summary>
		/// A collider type without its own override is a unit cube at its transform position,
		/// whatever its shape or scale; Unity uses the collider's real geometry.
		/// </summary>
		internal virtual Vector3 BoxHalfExtents { get { return new Vector3(0.5f, 0.5f, 0.5f); } }

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Vector3 c = BoxCenter, h = BoxHalfExtents;
			return new Vector3(Math.Clamp(position.x, c.x - h.x, c.x + h.x),
				Math.Clamp(position.y, c.y - h.y, c.y + h.y),
				Math.Clamp(position.z, c.z - h.z, c.z + h.z));
		}

		// Distance along a unit direction at which the ray enters the box, with the face normal; false when
		// it misses or starts inside.
		internal bool RayEnters(Vector3 origin, Vector3 dir, out float enter, out Vector3 normal)
		{
			Vector3 c = BoxCenter, h = BoxHalfExtents;
			float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
			float[] lo = { c.x - h.x, c.y - h.y, c.z - h.z }, hi = { c.x + h.x, c.y + h.y, c.z + h.z };
			enter = float.NegativeInfinity;
			float exit = float.PositiveInfinity;
			int axis = -1;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (d[i] == 0)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > enter) { enter = t1; axis = i; }
				if (t2 < exit) exit = t2;
			}
			if (axis < 0 || enter < 0 || enter > exit) return false;
			float[] n = new float[3];
			n[axis] = d[axis] > 0 ? -1 : 1;
			normal = new Vector3(n[0], n[1], n[2]);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = new Vector3(1, 1, 1);

		internal override Vector3 BoxHalfExtents { get { return size * 0.5f; } }
	}

	public class CapsuleCollider : Collider
	{
		public float height { get; set; } = 2;
		public float radius { get; set; } = 0.5f;
		public Vector3 center { get; set; }

		internal override Vector3 BoxCenter { get { return transform.position + center; } }
		internal override Vector3 BoxHalfExtents { get { return new Vector3(radius, height * 0.5f, radius); } }
	}

	public class CharacterController : Collider
	{
		public float height { get; set; } = 2;
		public float radius { get; set; } = 0.5f;
		public Vector3 center { get; set; }
		public Vector3 velocity { get; private set; }
		public bool isGrounded { get; private set; }

		internal override Vector3 BoxCenter { get { return transform.position + center; } }
		internal override Vector3 BoxHalfExtents { get { return new Vector3(radius, height * 0.5f, radius); } }

		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 start = transform.position;
			CollisionFlags flags = CollisionFlags.None;
			// The whole move is applied first, and only a downward move can be stopped, by the
			// nearest collider below; walls and ceilings are passed through and only CollidedBelow
			// is reported. Unity's controller slides along them and also reports CollidedSides and
			// CollidedAbove.
			transform.position = start + motion;
			if (motion.y < 0)
			{
				// A downward ray from the centre (before the fall) that reaches below the bottom after it.
				Vector3 from = BoxCenter - new Vector3(0, motion.y, 0);
				RaycastHit hit;
				if (Physics.Cast(from, new Vector3(0, -1, 0), out hit, height * 0.5f - motion.y, -1, this))
				{
					transform.position = new Vector3(transform.position.x, hit.point.y + height * 0.5f - center.y, transform.position.z);
					flags = CollisionFlags.CollidedBelow;
				}
			}
			isGrounded = flags == CollisionFlags.CollidedBelow;
			velocity = Time.deltaTime > 0 ? (transform.position - start) * (1f / Time.deltaTime) : Vector3.zero;
			return flags;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1;
		public float maxAngularVelocity { get; set; } = 7;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			// Every mode but Impulse is treated as Force, divided by mass and scaled by
			// Time.deltaTime, and the velocity changes at once; in Unity, Acceleration and
			// VelocityChange ignore mass, VelocityChange also ignores time, and forces apply at
			// the next physics step.
			velocity = velocity + force * ((mode == ForceMode.Impulse ? 1 : Time.deltaTime) / mass);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 centre = explosionPosition - new Vector3(0, upwardsModifier, 0);
			Vector3 away = transform.position - centre;
			float distance = Vector3.Distance(transform.position, explosionPosition);
			if (distance > explosionRadius) return;
			float falloff = explosionRadius > 0 ? 1 - distance / explosionRadius : 1;
			velocity = velocity + away.normalized * (explosionForce * falloff / mass);
		}

		/// <summary>
		/// Does nothing here; Unity adds the torque in local space.
		/// </summary>
		public void AddRelativeTorque(float x, float y, float z) { }

		/// <summary>
		/// Returns the linear velocity for any point; Unity adds the part due to angular velocity.
		/// </summary>
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity; }

		internal override void StandInFixedUpdate(float dt)
		{
			// Only velocity moves the body here, with no gravity and no collisions, unlike Unity,
			// where useGravity is on by default.
			transform.position = transform.position + velocity * dt;
		}
	}

	public class Collision
	{
		public Collision(GameObject other, Vector3 relativeVelocity)
		{
			transform = other.transform;
			Collider c = other.GetComponent(typeof(Collider)) as Collider;
			rigidbody = c != null ? c.attachedRigidbody : other.GetComponent(typeof(Rigidbody)) as Rigidbody;
			this.relativeVelocity = relativeVelocity;
		}

		public Rigidbody rigidbody { get; private set; }
		public Transform transform { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
	}

	public class ControllerColliderHit
	{
		public ControllerColliderHit(GameObject gameObject) { this.gameObject = gameObject; }
		public GameObject gameObject { get; private set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~4;

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance)
		{
			RaycastHit hit;
			return Cast(origin, direction, out hit, distance, DefaultRaycastLayers, null);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Cast(origin, direction, out hitInfo, distance, DefaultRaycastLayers, null);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(origin, direction, out hitInfo, distance, layerMask, null);
		}
		public static bool Raycast(Ray ray)
		{
			RaycastHit hit;
			return Cast(ray.origin, ray.direction, out hit, float.PositiveInfinity, DefaultRaycastLayers, null);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(ray.origin, ray.direction, out hitInfo, distance, layerMask, null);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
		{
			return Linecast(start, end, out hitInfo, DefaultRaycastLayers);
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			return Cast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, null);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Colliders(layerMask).Where(c => Vector3.Distance(c.ClosestPointOnBounds(position), position) <= radius).ToArray();
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2) { }

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			return StandIn.Active<Collider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);
		}

		// The nearest collider the ray enters within distance; a CharacterController passes itself as
		// `self` and then skips its own hierarchy and triggers.
		internal static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask, Collider self)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude == 0) return false;
			bool found = false;
			foreach (Collider c in Colliders(layerMask))
			{
				if (self != null && (c.isTrigger || Inside(c.transform, self.transform))) continue;
				float enter;
				Vector3 normal;
				if (!c.RayEnters(origin, dir, out enter, out normal) || enter > distance) continue;
				if (found && enter >= hitInfo.distance) continue;
				found = true;
				hitInfo = new RaycastHit { point = origin + dir * enter, normal = normal, distance = enter, collider = c };
			}
			return found;
		}

		static bool Inside(Transform t, Transform ancestor)
		{
			for (; t != null; t = t.parent) if (t == ancestor) return true;
			return false;
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60;

		public static Camera main
		{
			get { return StandIn.Active<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			float aspect = (float)Screen.width / Screen.height;
			float x = (position.x / Screen.width * 2 - 1) * tan * aspect;
			float y = (position.y / Screen.height * 2 - 1) * tan;
			return new Ray(transform.position, transform.forward + transform.right * x + transform.up * y);
		}
	}
}
