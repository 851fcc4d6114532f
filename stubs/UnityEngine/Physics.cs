// Stand-in for Unity's physics (PhysX): colliders (box, sphere), rigidbodies with gravity and forces, the layer
// table and collision matrix, and a plain once-a-frame step that moves bodies and sends OnTriggerEnter /
// OnCollisionEnter for new overlaps by Unity's rules. Raycasts for screen taps (camera ray onto the ground).
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
    }

    public class Collider : Component
    {
        public bool enabled = true;   // Collider.enabled, separate from Behaviour.enabled
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
        public float mass = 1f;
        public RigidbodyConstraints constraints;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Force and Acceleration act over one of Unity's fixed steps (0.02 s).
            switch (mode)
            {
                // Velocity changes at once here, and Force and Acceleration always use a 0.02 s
                // step; Unity queues the force and applies it during the next physics step, using
                // Time.fixedDeltaTime.
                case ForceMode.Force: velocity += force * (0.02f / mass); break;
                case ForceMode.Acceleration: velocity += force * 0.02f; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 p = transform.position;
            float dist = Vector3.Distance(p, explosionPosition);
            if (explosionRadius > 0 && dist > explosionRadius) return;
            Vector3 from = explosionPosition;
            from.y -= upwardsModifier;
            float falloff = explosionRadius > 0 ? 1f - dist / explosionRadius : 1f;
            AddForce((p - from).normalized * (explosionForce * falloff), mode);
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;   // points from the other collider towards this one
    }

    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public ContactPoint[] contacts;
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
        public GameObject gameObject { get { return transform.gameObject; } }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// Always the collider's transform here; Unity gives the attached rigidbody's transform
        /// when there is one, and the collider's only otherwise.
        /// </summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    // Layer names come from src/ProjectSettings/layers.txt ("number NAME" a line).
    public struct LayerMask
    {
        static Dictionary<string, int> _layers;

        public static int NameToLayer(string layerName)
        {
            if (_layers == null)
            {
                _layers = new Dictionary<string, int>();
                foreach (string line in File.ReadAllLines(Path.Combine(EngineHost.ProjectRoot, "src", "ProjectSettings", "layers.txt")))
                {
                    string s = line.Trim();
                    int sp = s.IndexOf(' ');
                    if (sp > 0) _layers[s.Substring(sp + 1).Trim()] = int.Parse(s.Substring(0, sp));
                }
            }
            int n;
            return _layers.TryGetValue(layerName, out n) ? n : -1;
        }
    }

    public static class Physics
    {
        static readonly Vector3 Gravity = new Vector3(0, -9.81f, 0);
        const float ContactOffset = 0.01f;   // shapes this close count as touching, as in Unity
        static readonly uint[] _ignore = new uint[32];
        static HashSet<Pair> _touching = new HashSet<Pair>();

        static Physics() { EngineHost.Resetting += () => { System.Array.Clear(_ignore, 0, _ignore.Length); _touching.Clear(); }; }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { _ignore[layer1] |= 1u << layer2; _ignore[layer2] |= 1u << layer1; }
            else { _ignore[layer1] &= ~(1u << layer2); _ignore[layer2] &= ~(1u << layer1); }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = ~4)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Shape s = ShapeOf(c);
                float t; Vector3 n;
                if (s.RayHit(ray, out t, out n) && t <= maxDistance && t < hitInfo.distance)
                    hitInfo = new RaycastHit { point = ray.GetPoint(t), normal = n, distance = t, collider = c };
            }
            return hitInfo.collider != null;
        }

        // Called once a frame by EngineHost: moves the bodies, then reports new contacts.
        internal static void Step(float dt)
        {
            // The bodies move by the frame's dt, once a frame; Unity advances physics in fixed
            // steps of Time.fixedDeltaTime, zero or more times a frame.
            if (dt <= 0) return;
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += Gravity * dt;
                // Only the position freezes are read and rotation is never simulated, so bodies
                // never turn from contacts or torque and the rotation freezes change nothing,
                // unlike Unity.
                RigidbodyConstraints k = rb.constraints;
                if ((k & RigidbodyConstraints.FreezePositionX) != 0) rb.velocity.x = 0;
                if ((k & RigidbodyConstraints.FreezePositionY) != 0) rb.velocity.y = 0;
                if ((k & RigidbodyConstraints.FreezePositionZ) != 0) rb.velocity.z = 0;
                rb.transform.position += rb.velocity * dt;
            }

            var cols = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>()) if (c.enabled) cols.Add(c);
            var bodies = new Rigidbody[cols.Count];
            var shapes = new Shape[cols.Count];
            for (int i = 0; i < cols.Count; i++) { bodies[i] = cols[i].GetComponentInParent<Rigidbody>(); shapes[i] = ShapeOf(cols[i]); }

            var touching = new HashSet<Pair>();
            var events = new List<(Collider, Collider, Rigidbody, Rigidbody, bool, Vector3, Vector3)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if ((_ignore[a.gameObject.layer] & (1u << b.gameObject.layer)) != 0) continue;
                    if (ra != null && ReferenceEquals(ra, rb)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool dynA = ra != null && !ra.isKinematic, dynB = rb != null && !rb.isKinematic;
                    if (trigger ? ra == null && rb == null : !dynA && !dynB) continue;
                    Vector3 point, normal; float depth;   // normal points from b towards a
                    Shape.Contact(shapes[i], shapes[j], out point, out normal, out depth);
                    if (depth < -ContactOffset) continue;
                    var pair = new Pair(a, b);
                    touching.Add(pair);
                    if (!_touching.Contains(pair)) events.Add((a, b, ra, rb, trigger, point, normal));
                    // Two moving bodies are left overlapping and keep their velocities, and no
                    // bounce is applied; Unity's solver separates and deflects them.
                    if (trigger || depth <= 0 || (dynA && dynB)) continue;
                    // a moving body against a fixed one: push it out and stop its motion into the surface
                    Rigidbody body = dynA ? ra : rb;
                    Vector3 n = dynA ? normal : -normal;
                    body.transform.position += n * depth;
                    float into = Vector3.Dot(body.velocity, n);
                    if (into < 0) body.velocity -= n * into;
                }
            _touching = touching;

            // Only the Enter messages are sent; Unity also sends OnTriggerStay, OnTriggerExit,
            // OnCollisionStay and OnCollisionExit, which never arrive here.
            foreach (var (a, b, ra, rb, trigger, point, normal) in events)
            {
                if (trigger)
                {
                    Send(a, ra, "OnTriggerEnter", b);
                    Send(b, rb, "OnTriggerEnter", a);
                }
                else
                {
                    Send(a, ra, "OnCollisionEnter", new Collision { collider = b, rigidbody = rb, contacts = new[] { new ContactPoint { point = point, normal = normal } } });
                    Send(b, rb, "OnCollisionEnter", new Collision { collider = a, rigidbody = ra, contacts = new[] { new ContactPoint { point = point, normal = -normal } } });
                }
            }
        }

        // Unity tells the collider's object and, when the body sits on a parent, the body's object too.
        static void Send(Collider self, Rigidbody body, string message, object arg)
        {
            if (self == null) return;
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static Shape ShapeOf(Collider c)
        {
            Transform t = c.transform;
            Vector3 s = t.lossyScale;
            s = new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z));
            if (c is SphereCollider sc)
                return new Shape { sphere = true, c = t.TransformPoint(sc.center), r = sc.radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)) };
            var bc = (BoxCollider)c;
            Vector3 h = Vector3.Scale(bc.size, s) * 0.5f;
            Quaternion q = t.rotation;   // the world box's extents around the rotated box
            // A rotated box is replaced by the axis-aligned box around it, so contacts and
            // raycasts reach beyond its real faces; Unity works with the rotated box itself.
            return new Shape { c = t.TransformPoint(bc.center), e = Abs(q * Vector3.right) * h.x + Abs(q * Vector3.up) * h.y + Abs(q * Vector3.forward) * h.z };
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(System.Math.Abs(v.x), System.Math.Abs(v.y), System.Math.Abs(v.z)); }

        // A world-space axis-aligned box (centre c, half extents e) or a sphere (centre c, radius r).
        struct Shape
        {
            public bool sphere;
            public Vector3 c, e;
            public float r;

            // The point of this box closest to p.
            Vector3 Clamp(Vector3 p) { return new Vector3(Mathf.Clamp(p.x, c.x - e.x, c.x + e.x), Mathf.Clamp(p.y, c.y - e.y, c.y + e.y), Mathf.Clamp(p.z, c.z - e.z, c.z + e.z)); }

            public static void Contact(Shape a, Shape b, out Vector3 point, out Vector3 normal, out float depth)
            {
                if (a.sphere && b.sphere)
                {
                    Vector3 d = a.c - b.c;
                    float m = d.magnitude;
                    normal = m > 1e-6f ? d / m : Vector3.up;
                    depth = a.r + b.r - m;
                    point = b.c + normal * b.r;
                    return;
                }
                if (a.sphere || b.sphere)
                {
                    Shape s = a.sphere ? a : b, box = a.sphere ? b : a;
                    Vector3 q = box.Clamp(s.c), d = s.c - q;   // from box to sphere
                    float m = d.magnitude;
                    if (m > 1e-6f) { normal = d / m; depth = s.r - m; }
                    else { float inside; BoxAxis(s.c - box.c, box.e, out normal, out inside); depth = s.r + inside; }
                    point = q;
                    if (!a.sphere) normal = -normal;
                    return;
                }
                Vector3 lo = new Vector3(Mathf.Max(a.c.x - a.e.x, b.c.x - b.e.x), Mathf.Max(a.c.y - a.e.y, b.c.y - b.e.y), Mathf.Max(a.c.z - a.e.z, b.c.z - b.e.z));
                Vector3 hi = new Vector3(Mathf.Min(a.c.x + a.e.x, b.c.x + b.e.x), Mathf.Min(a.c.y + a.e.y, b.c.y + b.e.y), Mathf.Min(a.c.z + a.e.z, b.c.z + b.e.z));
                point = (lo + hi) * 0.5f;
                BoxAxis(a.c - b.c, a.e + b.e, out normal, out depth);   // negative depth: the gap on the separating axis
            }

            // For centre offset d and summed half extents e: the axis of least overlap (signed towards d) and that overlap.
            static void BoxAxis(Vector3 d, Vector3 e, out Vector3 normal, out float depth)
            {
                float px = e.x - System.Math.Abs(d.x), py = e.y - System.Math.Abs(d.y), pz = e.z - System.Math.Abs(d.z);
                if (py <= px && py <= pz) { normal = new Vector3(0, d.y < 0 ? -1 : 1, 0); depth = py; }
                else if (px <= pz) { normal = new Vector3(d.x < 0 ? -1 : 1, 0, 0); depth = px; }
                else { normal = new Vector3(0, 0, d.z < 0 ? -1 : 1); depth = pz; }
            }

            public bool RayHit(Ray ray, out float t, out Vector3 n)
            {
                n = Vector3.zero;
                Vector3 o = ray.origin - c, d = ray.direction;
                if (sphere)
                {
                    float bq = Vector3.Dot(o, d), cq = o.sqrMagnitude - r * r, disc = bq * bq - cq;
                    t = -bq - (float)System.Math.Sqrt(System.Math.Max(disc, 0));
                    if (disc < 0 || cq < 0 || t < 0) return false;
                    n = (ray.GetPoint(t) - c).normalized;
                    return true;
                }
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z, ei = i == 0 ? e.x : i == 1 ? e.y : e.z;
                    if (System.Math.Abs(di) < 1e-9f) { if (System.Math.Abs(oi) > ei) { t = 0; return false; } continue; }
                    float t1 = (-ei - oi) / di, t2 = (ei - oi) / di;
                    if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                    if (t1 > tmin)
                    {
                        tmin = t1;
                        n = Vector3.zero;
                        float s = di > 0 ? -1 : 1;
                        if (i == 0) n.x = s; else if (i == 1) n.y = s; else n.z = s;
                    }
                    tmax = Mathf.Min(tmax, t2);
                }
                t = tmin;
                return tmin <= tmax && tmin >= 0;   // a ray starting inside does not hit, as in Unity
            }
        }

        // An unordered pair of colliders.
        readonly struct Pair : System.IEquatable<Pair>
        {
            readonly Collider _a, _b;
            public Pair(Collider a, Collider b) { _a = a; _b = b; }
            public bool Equals(Pair o) { return ReferenceEquals(_a, o._a) && ReferenceEquals(_b, o._b) || ReferenceEquals(_a, o._b) && ReferenceEquals(_b, o._a); }
            public override bool Equals(object o) { return o is Pair p && Equals(p); }
            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(_a) ^ RuntimeHelpers.GetHashCode(_b); }
        }
    }
}
