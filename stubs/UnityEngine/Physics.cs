// Stand-in for UnityEngine's colliders, Rigidbody, joints, InteractiveCloth, Collision, LayerMask and Physics:
// Physics.Raycast tests rays against the world boxes of the enabled colliders; a small step (Physics.Step) moves the
// rigidbodies and raises OnCollisionEnter; joints and cloth keep their values only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
		FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		// every collider made (scene, clones, prefabs): Raycast walks these instead of all the scene's objects
		internal static readonly List<Collider> made = new List<Collider>();
		public Collider() { made.Add(this); }
		public Rigidbody attachedRigidbody { get { for (Transform t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; } }
		// world axis-aligned box of the collider's local box
		protected Bounds WorldBox(Vector3 center, Vector3 size)
		{
			var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
			return b;
		}
		public virtual Bounds bounds => WorldBox(Vector3.zero, Vector3.one);
		// the world box, kept for the frame while the collider's own transform stays put (raycasts are many)
		int boxFrame = -1; Bounds box; Vector3 boxPos, boxScale; Quaternion boxRot; Transform boxParent;
		internal Bounds RayBox()
		{
			Transform t = transform;
			if (boxFrame != Time.frameCount || t.localPosition != boxPos || t.localScale != boxScale || t.localRotation != boxRot || t.parent != boxParent)
			{
				box = bounds; boxFrame = Time.frameCount;
				boxPos = t.localPosition; boxScale = t.localScale; boxRot = t.localRotation; boxParent = t.parent;
			}
			return box;
		}
		// entry distance and surface normal; a ray starting inside does not hit (as in Unity)
		internal virtual bool Hit(Ray ray, out float distance, out Vector3 normal)
		{
			Bounds b = RayBox();
			normal = Vector3.zero;
			if (b.Contains(ray.origin) || !b.IntersectRay(ray, out distance)) { distance = 0; return false; }
			Vector3 p = ray.GetPoint(distance), lo = b.min, hi = b.max;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				Vector3 n = Vector3.zero;
				if (Math.Abs(p[i] - lo[i]) < best) { best = Math.Abs(p[i] - lo[i]); n[i] = -1; normal = n; }
				n = Vector3.zero;
				if (Math.Abs(p[i] - hi[i]) < best) { best = Math.Abs(p[i] - hi[i]); n[i] = 1; normal = n; }
			}
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds => WorldBox(center, size);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2 * WorldRadius));
		internal override bool Hit(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
			float r = WorldRadius, bq = Vector3.Dot(oc, ray.direction), cq = oc.sqrMagnitude - r * r, disc = bq * bq - cq;
			distance = -bq - (float)Math.Sqrt(Math.Max(disc, 0));
			normal = (ray.GetPoint(distance) - c).normalized;
			return cq > 0 && disc >= 0 && distance >= 0;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public int direction = 1;
		public override Bounds bounds
		{
			get { Vector3 s = Vector3.one * (2 * radius); s[direction] = Math.Max(height, 2 * radius); return WorldBox(center, s); }
		}
	}

	public class MeshCollider : Collider { }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic, freezeRotation;
		public RigidbodyConstraints constraints;
		public CollisionDetectionMode collisionDetectionMode;
		bool sleeping;   // a body moves from where it is put (gravity, velocity) and rests where it stops, until a force moves it (Physics.Step)
		internal static readonly List<Rigidbody> made = new List<Rigidbody>();
		public Rigidbody() { made.Add(this); }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
		static Vector3 Change(Vector3 f, ForceMode mode, float mass)
		{
			switch (mode)
			{
				case ForceMode.Force: return f * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}
		internal Vector3 Free(Vector3 v, int firstFlag)
		{
			for (int i = 0; i < 3; i++) if (((int)constraints & (firstFlag << i)) != 0) v[i] = 0;
			return v;
		}
		public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
		public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
		public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) { velocity = Free(velocity + Change(force, mode, mass), 2); sleeping = false; } }
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity = Free(angularVelocity + Change(torque, mode, mass), 16); }
		public void MovePosition(Vector3 p) => transform.position = p;
		public void MoveRotation(Quaternion r) => transform.rotation = r;
		public void Sleep() { sleeping = true; velocity = angularVelocity = Vector3.zero; }
		public void WakeUp() => sleeping = false;
		public bool IsSleeping() => sleeping;
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor, axis = Vector3.right, connectedAnchor;
		public float breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity;
	}
	public class HingeJoint : Joint { }
	public class FixedJoint : Joint { }
	public class SpringJoint : Joint { public float spring = 2f, damper = 0.2f, minDistance, maxDistance; }
	public class CharacterJoint : Joint { }
	public class ConfigurableJoint : Joint { }

	public class Cloth : Component
	{
		public bool enabled = true;
		public Vector3 externalAcceleration, randomAcceleration;
	}
	public class InteractiveCloth : Cloth { }

	public class ContactPoint { public Vector3 point, normal; public Collider thisCollider, otherCollider; }

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
		public Transform transform => collider != null ? collider.transform : null;
		public GameObject gameObject => collider != null ? collider.gameObject : null;
	}

	public struct LayerMask
	{
		// the project's layers (names as the code asks for them)
		static readonly string[] names = new string[32];
		static LayerMask()
		{
			names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water";
			names[11] = "Block"; names[12] = "Ladder"; names[14] = "interactable"; names[15] = "VillageBlock";
			names[16] = "worldmap"; names[21] = "destroyed";
		}
		public int value;
		public static int NameToLayer(string name) => Array.IndexOf(names, name);
		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { if (ignore) ignored.Add((a, b)); else { ignored.Remove((a, b)); ignored.Remove((b, a)); } }

		// the step the host runs after each FixedUpdate: forces (AddForce, which wakes a resting body), gravity, drag and
		// constraints make the velocity of each awake, non-kinematic body, which moves by it; the first overlap of two enabled
		// non-trigger colliders (world boxes, spheres as spheres) sends OnCollisionEnter to both objects. A body runs into a
		// collider without a rigidbody when it moves toward it: down onto one below its centre (or one it was woken in), up
		// into one above, else sideways (only these if it was woken touching it); it stops there (the move is taken back) and
		// rests. A body is awake when made, as in Unity: a pirate put above the deck falls onto it.
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static readonly HashSet<Rigidbody> known = new HashSet<Rigidbody>();
		internal static void Step(float dt)
		{
			Collider.made.RemoveAll(c => c.destroyed);
			Rigidbody.made.RemoveAll(r => r.destroyed);
			touching.RemoveWhere(p => p.Item1.destroyed || p.Item2.destroyed);
			known.RemoveWhere(r => r.destroyed);
			if (Rigidbody.made.All(r => r.isKinematic || r.IsSleeping())) return;
			var solid = Collider.made.Where(c => c.enabled && !c.isTrigger && c.gameObject.activeInHierarchy).Select(c => (c, b: c.RayBox(), r: c.attachedRigidbody)).ToList();
			ILookup<Rigidbody, Collider> own = solid.Where(s => s.r != null).ToLookup(s => s.r, s => s.c);
			foreach (Rigidbody body in Rigidbody.made.ToArray())
			{
				if (body.destroyed || body.isKinematic || body.IsSleeping() || !body.gameObject.activeInHierarchy) continue;
				List<Collider> mine = own[body].ToList();
				var hits = new List<(Collider, Collider)>();
				if (known.Add(body))   // woken among these: no enter
				{
					touching.RemoveWhere(p => mine.Contains(p.Item1));
					Touching(mine, solid, body, hits, Vector3.zero); touching.UnionWith(hits); hits.Clear();
				}
				Vector3 v = body.velocity + (body.useGravity ? gravity * dt : Vector3.zero);
				body.velocity = v = body.Free(v * Math.Max(0f, 1f - body.drag * dt), 2);
				if (v == Vector3.zero) continue;
				Vector3 from = body.transform.position;
				body.transform.position = from + v * dt;
				bool stop = Touching(mine, solid, body, hits, v);
				if (stop) { body.transform.position = from; body.Sleep(); known.Remove(body); }
				else touching.RemoveWhere(p => mine.Contains(p.Item1) && !hits.Contains(p));
				foreach ((Collider m, Collider o) in hits)
					if (touching.Add((m, o)))
					{
						Send(m, o, v);
						Send(o, m, -v);
					}
			}
		}
		// the pairs of the body's colliders with the others that touch; true when it moves (v) into one without a rigidbody
		static bool Touching(List<Collider> mine, List<(Collider c, Bounds b, Rigidbody r)> solid, Rigidbody body, List<(Collider, Collider)> pairs, Vector3 v)
		{
			bool into = false;
			foreach (Collider m in mine)
			{
				Bounds a = m.bounds;
				foreach (var o in solid)
				{
					if (o.r == body || ignored.Contains((m, o.c)) || ignored.Contains((o.c, m)) || !a.Intersects(o.b)) continue;
					if (m is SphereCollider ? !Near(a, o.b, o.c is SphereCollider) : o.c is SphereCollider && !Near(o.b, a, false)) continue;
					pairs.Add((m, o.c));
					bool was = touching.Contains((m, o.c)), below = a.center.y >= o.b.max.y || was && a.center.y > o.b.min.y;   // above it, or woken in it
					if (o.r == null && (below || !was)) into |= below ? v.y < 0 : a.center.y <= o.b.min.y ? v.y > 0 : v.x * (o.b.center.x - a.center.x) > 0;
				}
			}
			return into;
		}
		// a sphere (its box) against a sphere or a box
		static bool Near(Bounds s, Bounds o, bool sphere)
			=> (sphere ? (s.center - o.center).magnitude - o.extents.x : (s.center - Vector3.Max(o.min, Vector3.Min(o.max, s.center))).magnitude) <= s.extents.x;
		static void Send(Collider to, Collider other, Vector3 velocity)
		{
			Rigidbody r = to.attachedRigidbody;
			GameObject g = r != null ? r.gameObject : to.gameObject;
			if (g.destroyed || to.destroyed || other.destroyed) return;
			g.SendMessage("OnCollisionEnter", new Collision { collider = other, relativeVelocity = velocity }, SendMessageOptions.DontRequireReceiver);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			Collider.made.RemoveAll(c => c.destroyed);
			foreach (Collider c in Collider.made)
			{
				if (!c.enabled || c.gameObject == null || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.gameObject.activeInHierarchy) continue;
				if (c.Hit(ray, out float d, out Vector3 n) && d <= distance)
					hits.Add(new RaycastHit { collider = c, distance = d, normal = n, point = ray.GetPoint(d) });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
			=> RaycastAll(new Ray(origin, direction), distance, layerMask);

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] all = RaycastAll(ray, distance, layerMask);
			hit = all.Length > 0 ? all[0] : default;
			return all.Length > 0;
		}
		public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(ray, out _, distance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
			=> Raycast(new Ray(origin, direction), out hit, distance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
			=> Raycast(new Ray(origin, direction), out _, distance, layerMask);
	}
}
