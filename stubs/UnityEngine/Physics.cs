// Stand-in for UnityEngine's colliders, Rigidbody, joints, InteractiveCloth, Collision, LayerMask and Physics:
// values are kept, nothing is simulated; Physics.Raycast tests rays against the world boxes of the enabled colliders.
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
		Bounds RayBox()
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
		bool sleeping;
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
		Vector3 Free(Vector3 v, int firstFlag)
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
