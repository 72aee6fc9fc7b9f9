// Stands in for the Unity engine: colliders with bounds from their shape and transform, and
// Physics.Raycast/RaycastAll hit-testing rays against those bounds. There is no simulation:
// rigidbodies, joints and wheel colliders hold the values set on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		public Vector3 relativeVelocity { get; set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class PhysicMaterial : Object
	{
		public float bounciness { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }
		public PhysicMaterial sharedMaterial { get { return material; } set { material = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		/// <summary>World-space box of the shape, from its local box and the transform.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		protected Bounds WorldBox(Vector3 center, Vector3 size)
		{
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(transform.TransformPoint(center - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
			return b;
		}
		/// <summary>
		/// The ray is tested against the collider's axis-aligned world bounds, not its exact shape,
		/// so a ray that passes a sphere's or capsule's box corner still counts as a hit here;
		/// Unity tests the real shape.
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float d;
			if (!enabled || !bounds.IntersectRay(ray, out d) || d > distance) return false;
			hitInfo = Physics.MakeHit(this, ray, d);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
		public override Bounds bounds { get { return WorldBox(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
			}
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
		public override Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(radius * 2, radius * 2, radius * 2);
				size[Mathf.Clamp(direction, 0, 2)] = Mathf.Max(height, radius * 2);
				return WorldBox(center, size);
			}
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public override Bounds bounds { get { return sharedMesh != null ? WorldBox(sharedMesh.bounds.center, sharedMesh.bounds.size) : base.bounds; } }
	}

	public struct JointSpring { public float spring, damper; }
	public struct WheelFrictionCurve { public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness; }
	public struct WheelHit
	{
		public Collider collider;
		public Vector3 point, normal, forwardDir, sidewaysDir;
		public float force, forwardSlip, sidewaysSlip;
	}

	public class WheelCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float suspensionDistance { get; set; } = 0.3f;
		public JointSpring suspensionSpring { get; set; }
		public WheelFrictionCurve forwardFriction { get; set; }
		public float mass { get; set; } = 1f;
		public float motorTorque { get; set; }
		public float brakeTorque { get; set; }
		/// <summary>No simulation: the wheel touches the contact that whoever plays physics (the host, a
		/// test) sets here; null, the default, touches nothing.</summary>
		public WheelHit? groundHit { get; set; }
		public bool isGrounded { get { return groundHit.HasValue; } }
		public bool GetGroundHit(out WheelHit hit) { hit = groundHit ?? new WheelHit(); return groundHit.HasValue; }
		public override Bounds bounds
		{
			get { float r = radius * Mathf.Abs(transform.lossyScale.y); return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f); }
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 centerOfMass { get; set; }
		/// <summary>
		/// The force, torque and explosion methods and Sleep do nothing here, so velocity changes
		/// only when it is set directly; in Unity they change the body's motion in the following
		/// physics steps.
		/// </summary>
		public void AddForce(Vector3 force) { }
		public void AddForce(Vector3 force, ForceMode mode) { }
		public void AddForce(float x, float y, float z) { }
		public void AddRelativeForce(Vector3 force) { }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { }
		public void AddTorque(Vector3 torque) { }
		public void AddTorque(Vector3 torque, ForceMode mode) { }
		public void AddTorque(float x, float y, float z) { }
		public void AddExplosionForce(float force, Vector3 position, float radius) { }
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwards) { }
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwards, ForceMode mode) { }
		public void Sleep() { }
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - transform.TransformPoint(centerOfMass)); }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 anchor { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
	}

	public class HingeJoint : Joint
	{
		public bool useLimits { get; set; }
		public bool useMotor { get; set; }
		public bool useSpring { get; set; }
	}

	public class SpringJoint : Joint
	{
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		internal static void ResetState() { gravity = new Vector3(0, -9.81f, 0); }

		/// <summary>
		/// The normal is the signed unit axis of the box face nearest in relative terms, so it is
		/// always axis-aligned; Unity gives the shape's real surface normal. Example: rel (0.5,
		/// 0.1, 0) on extents (0.5, 1, 1) gives ratios 1, 0.1 and 0, so the normal is (1, 0, 0).
		/// </summary>
		internal static RaycastHit MakeHit(Collider c, Ray ray, float d)
		{
			Vector3 p = ray.GetPoint(d);
			Bounds b = c.bounds;
			Vector3 rel = p - b.center, e = b.extents, n = Vector3.zero;
			float best = -1;
			for (int i = 0; i < 3; i++)
			{
				float f = e[i] > 0 ? Mathf.Abs(rel[i]) / e[i] : 0;
				if (f > best) { best = f; n = Vector3.zero; n[i] = Mathf.Sign(rel[i]); }
			}
			return new RaycastHit { point = p, distance = d, collider = c, normal = n };
		}

		/// <summary>
		/// Hits come from bounding boxes, so RaycastAll may list colliders that Unity's ray would
		/// miss; the list is sorted nearest first, whereas Unity's RaycastAll returns hits in no
		/// guaranteed order.
		/// </summary>
		static List<RaycastHit> Cast(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in EngineLoop.FindObjects(typeof(Collider), false).Cast<Collider>())
			{
				// as in Unity, a ray does not detect a collider it starts inside
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || c.bounds.Contains(ray.origin)) continue;
				float d;
				if (c.bounds.IntersectRay(ray, out d) && d <= distance) hits.Add(MakeHit(c, ray, d));
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			List<RaycastHit> h = Cast(ray, distance, layerMask);
			hitInfo = h.Count > 0 ? h[0] : new RaycastHit();
			return h.Count > 0;
		}
		public static bool Raycast(Ray ray) { return Raycast(ray, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, float distance) { return Raycast(ray, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, float distance, int layerMask) { return Cast(ray, distance, layerMask).Count > 0; }
		public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(new Ray(origin, direction)); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return Raycast(new Ray(origin, direction), distance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Raycast(new Ray(origin, direction), distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(new Ray(origin, direction), out hitInfo); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(new Ray(origin, direction), out hitInfo, distance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask); }
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return Cast(ray, distance, layerMask).ToArray(); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) { return RaycastAll(new Ray(origin, direction)); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) { return RaycastAll(new Ray(origin, direction), distance); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return RaycastAll(new Ray(origin, direction), distance, layerMask); }
	}
}
