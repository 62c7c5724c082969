// Stand-in for Unity's physics, plain: rigidbodies integrated each fixed step, oriented box
// colliders, raycasts, trigger enters and collision enters with a push-out that keeps a body from
// going through solid boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse }

	public class Rigidbody : Component
	{
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic, freezeRotation;
		public Vector3 velocity, angularVelocity, centerOfMass;
		Vector3 force, torque;

		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		public void AddForceAtPosition(Vector3 f, Vector3 position)
		{
			force += f;
			torque += Vector3.Cross(position - worldCenterOfMass, f);
		}

		public void AddRelativeTorque(Vector3 t, ForceMode mode)
		{
			Vector3 world = transform.TransformDirection(t);
			if (mode == ForceMode.Force) torque += world;
			else angularVelocity += ApplyInverseInertia(world);
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
		}

		/// <summary>Diagonal inertia of the body's first box collider, in local axes.</summary>
		internal Vector3 ApplyInverseInertia(Vector3 worldTorque)
		{
			var box = GetComponentsInChildren<BoxCollider>().FirstOrDefault(b => !b.isTrigger);
			Vector3 s = box != null ? Vector3.Scale(box.size, box.transform.lossyScale) : Vector3.one;
			Vector3 inertia = new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) * (mass / 12f);
			Vector3 local = transform.InverseTransformDirection(worldTorque);
			return transform.TransformDirection(new Vector3(local.x / inertia.x, local.y / inertia.y, local.z / inertia.z));
		}

		internal void ApplyImpulse(Vector3 impulse, Vector3 point)
		{
			velocity += impulse / mass;
			if (!freezeRotation) angularVelocity += ApplyInverseInertia(Vector3.Cross(point - worldCenterOfMass, impulse));
		}

		internal void Integrate(float dt)
		{
			if (isKinematic) { force = torque = Vector3.zero; return; }
			if (useGravity) velocity += Physics.gravity * dt;
			velocity += force / mass * dt;
			velocity *= Mathf.Clamp01(1f - drag * dt);
			if (freezeRotation) angularVelocity = Vector3.zero;
			else
			{
				angularVelocity += ApplyInverseInertia(torque) * dt;
				angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			}
			force = torque = Vector3.zero;
			// The body turns about its centre of mass.
			Vector3 com = worldCenterOfMass;
			float w = angularVelocity.magnitude;
			if (w > 1e-6f)
			{
				Quaternion turn = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity);
				transform.rotation = turn * transform.rotation;
				transform.position = com + turn * (transform.position - com);
			}
			transform.position += velocity * dt;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;

		internal Vector3 Center { get { return transform.TransformPoint(center); } }
		internal Vector3 Half { get { Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
		internal Vector3 Axis(int i) { return transform.rotation * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward); }

		internal IEnumerable<Vector3> Corners()
		{
			Vector3 c = Center, h = Half;
			for (int i = 0; i < 8; i++)
				yield return c + Axis(0) * (i % 2 == 0 ? h.x : -h.x) + Axis(1) * (i / 2 % 2 == 0 ? h.y : -h.y) + Axis(2) * (i / 4 == 0 ? h.z : -h.z);
		}

		internal bool Contains(Vector3 p)
		{
			Vector3 d = p - Center, h = Half;
			for (int i = 0; i < 3; i++) if (Math.Abs(Vector3.Dot(d, Axis(i))) > h[i]) return false;
			return true;
		}

		/// <summary>Slab test along the box axes; the distance to the entry point, or -1.</summary>
		internal float Intersect(Vector3 origin, Vector3 dir, out Vector3 normal)
		{
			float tMin = 0f, tMax = float.MaxValue;
			normal = Vector3.zero;
			Vector3 d = origin - Center, h = Half;
			for (int i = 0; i < 3; i++)
			{
				Vector3 axis = Axis(i);
				float o = Vector3.Dot(d, axis), v = Vector3.Dot(dir, axis);
				if (Math.Abs(v) < 1e-8f) { if (Math.Abs(o) > h[i]) return -1f; continue; }
				float t1 = (-h[i] - o) / v, t2 = (h[i] - o) / v;
				Vector3 n = -axis * Math.Sign(v);
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tMin) { tMin = t1; normal = n; }
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax) return -1f;
			}
			return tMin;
		}

		/// <summary>Separating-axis test; on overlap, the push that moves this box out of the other.</summary>
		internal bool Overlaps(BoxCollider other, out Vector3 push)
		{
			push = Vector3.zero;
			var axes = new List<Vector3>();
			for (int i = 0; i < 3; i++) { axes.Add(Axis(i)); axes.Add(other.Axis(i)); }
			for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) axes.Add(Vector3.Cross(Axis(i), other.Axis(j)));
			Vector3 between = Center - other.Center;
			float best = float.MaxValue;
			foreach (var raw in axes)
			{
				if (raw.sqrMagnitude < 1e-6f) continue;
				Vector3 axis = raw.normalized;
				float overlap = Radius(axis) + other.Radius(axis) - Math.Abs(Vector3.Dot(between, axis));
				if (overlap <= 0f) return false;
				if (overlap < best) { best = overlap; push = axis * (Vector3.Dot(between, axis) < 0 ? -overlap : overlap); }
			}
			return true;
		}

		internal float Radius(Vector3 axis)
		{
			Vector3 h = Half;
			return h.x * Math.Abs(Vector3.Dot(Axis(0), axis)) + h.y * Math.Abs(Vector3.Dot(Axis(1), axis)) + h.z * Math.Abs(Vector3.Dot(Axis(2), axis));
		}
	}

	/// <summary>A wheel's collider; it has no box, so raycasts and contacts pass it by.</summary>
	public class WheelCollider : Collider
	{
		public float radius;
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~(1 << 2);
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		internal static void Clear() { touching.Clear(); }

		static IEnumerable<BoxCollider> Boxes()
		{
			return Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Live().OfType<BoxCollider>()).ToList();
		}

		internal static Rigidbody BodyOf(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				var rb = t.GetComponent<Rigidbody>();
				if (rb != null) return rb;
			}
			return null;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float nearest = float.MaxValue;
			foreach (var box in Boxes())
			{
				if ((layerMask & (1 << box.gameObject.layer)) == 0 || box.Contains(ray.origin)) continue;
				Vector3 normal;
				float t = box.Intersect(ray.origin, ray.direction, out normal);
				if (t < 0f || t > distance || t >= nearest) continue;
				nearest = t;
				hitInfo = new RaycastHit { point = ray.origin + ray.direction * t, normal = normal, distance = t, collider = box };
			}
			return hitInfo.collider != null;
		}

		internal static void Step(float dt)
		{
			var boxes = Boxes();
			var bodies = Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Live().OfType<Rigidbody>()).ToList();
			foreach (var rb in bodies) rb.Integrate(dt);
			var now = new HashSet<Tuple<Collider, Collider>>();
			var enters = new List<Action>();
			foreach (var rb in bodies)
			{
				foreach (var own in boxes.Where(b => !b.isTrigger && BodyOf(b) == rb))
				{
					foreach (var other in boxes)
					{
						if (other == own || BodyOf(other) == rb) continue;
						Vector3 push;
						if (!own.Overlaps(other, out push)) continue;
						var pair = Tuple.Create((Collider)own, (Collider)other);
						now.Add(pair);
						bool entered = !touching.Contains(pair);
						if (other.isTrigger)
						{
							if (entered) enters.Add(() => { Send(other.gameObject, "OnTriggerEnter", own); Send(rb.gameObject, "OnTriggerEnter", other); });
							continue;
						}
						Vector3 relative = rb.velocity;
						// Resolve pushes the body out and applies the impulse even when it is
						// kinematic, whereas Unity never lets a contact move a kinematic
						// rigidbody.
						Resolve(rb, own, other, push);
						// Unity reports relativeVelocity as the difference between both bodies'
						// velocities and also sends OnCollisionEnter to the other object; here it
						// is the moving body's own velocity taken before the impulse, and only
						// that body's object gets the message.
						if (entered) enters.Add(() => Send(rb.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = relative, collider = other }));
					}
				}
			}
			// Only enter messages are sent: unlike Unity, there is no OnCollisionStay,
			// OnCollisionExit, OnTriggerStay or OnTriggerExit, so the pair set serves only to tell
			// a new contact from a lasting one.
			touching = now;
			foreach (var enter in enters) enter();
		}

		/// <summary>
		/// Moves the body out along the push, then stops its motion into the surface with an impulse
		/// at the contact point, with friction, so that the contact also turns it.
		/// </summary>
		static void Resolve(Rigidbody rb, BoxCollider own, BoxCollider other, Vector3 push)
		{
			Vector3 n = push.normalized;
			var inside = own.Corners().Where(other.Contains).ToList();
			Vector3 point = inside.Count > 0 ? inside.Aggregate(Vector3.zero, (a, b) => a + b) / inside.Count : own.Center - n * own.Radius(n);
			rb.transform.position += push;
			point += push;
			Vector3 v = rb.GetPointVelocity(point);
			float into = Vector3.Dot(v, n);
			if (into >= 0f) return;
			float j = -into / Response(rb, point, n);
			Vector3 slide = v - n * into;
			Vector3 impulse = n * j;
			if (slide.sqrMagnitude > 1e-8f)
			{
				Vector3 t = slide.normalized;
				impulse -= t * Math.Min(slide.magnitude / Response(rb, point, t), friction * j);
			}
			rb.ApplyImpulse(impulse, point);
		}

		const float friction = 0.6f;

		static float Response(Rigidbody rb, Vector3 point, Vector3 dir)
		{
			Vector3 r = point - rb.worldCenterOfMass;
			float turn = rb.freezeRotation ? 0f : Vector3.Dot(dir, Vector3.Cross(rb.ApplyInverseInertia(Vector3.Cross(r, dir)), r));
			return 1f / rb.mass + turn;
		}

		static void Send(GameObject go, string message, object arg)
		{
			if (!go.destroyed) Engine.Send(go, message, new[] { arg }, false);
		}
	}
}
