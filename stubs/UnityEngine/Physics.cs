// Stand-in for Unity's physics: box and sphere colliders as world axis-aligned bounds, ray, sphere
// and box casts, bodies that move by their velocities, trigger and collision messages, and particles
// that report the first solid collider ahead. Unity can't run here; there is no gravity and no
// collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t; t = t.parent) { var b = t.GetComponent<Rigidbody>(); if (b) return b; } return null; }
        }
        internal virtual Bounds WorldBounds => new Bounds(transform.position, Vector3.zero);
        internal virtual bool IsSphere => false;
        public Vector3 ClosestPointOnBounds(Vector3 p)
        {
            var b = WorldBounds;
            return Vector3.Min(Vector3.Max(p, b.min), b.max);
        }
        internal bool Usable => !destroyed && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds WorldBounds
        {
            // A rotated box keeps its size along the world axes here, while in Unity the box turns
            // with the transform.
            get { var s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x * size.x), Math.Abs(s.y * size.y), Math.Abs(s.z * size.z))); }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        internal override Bounds WorldBounds => new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2);
        internal override bool IsSphere => true;
    }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8 }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1;
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;
        public RigidbodyConstraints constraints;
        public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
        /// <summary>
        /// Unity divides torque by the body's inertia tensor, but here it is divided by mass.
        /// </summary>
        public void AddTorque(Vector3 torque) { angularVelocity += torque / mass * Time.fixedDeltaTime; }
        public void AddForceAtPosition(Vector3 force, Vector3 point)
        {
            AddForce(force);
            AddTorque(Vector3.Cross(point - transform.position, force));
        }
    }

    public class HingeJoint : Component
    {
        public Vector3 axis = Vector3.up;
        internal Vector3 worldAxis => transform.TransformDirection(axis).normalized;
        /// <summary>The body's angular speed about the hinge axis, in degrees a second.</summary>
        public float velocity
        {
            get { var b = GetComponent<Rigidbody>(); return b ? Vector3.Dot(b.angularVelocity, worldAxis) * Mathf.Rad2Deg : 0; }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
        public Transform transform => rigidbody ? rigidbody.transform : collider ? collider.transform : null;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        internal static void Reset() { touching.Clear(); }

        static IEnumerable<Collider> Colliders(int mask) =>
            Engine.AllObjects().Where(g => g.activeInHierarchy && (mask & (1 << g.layer)) != 0)
                .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);

        // A ray against an axis-aligned box grown by `grow` (or a sphere grown by it); hits only
        // from outside, as Unity's casts ignore what they start inside, unless startOverlaps.
        static bool Cast(Collider c, Vector3 o, Vector3 d, float max, float grow, bool startOverlaps, out RaycastHit hit)
        {
            hit = default;
            var b = c.WorldBounds;
            if (c.IsSphere)
            {
                float r = ((SphereCollider)c).WorldRadius + grow;
                var oc = o - b.center;
                if (oc.sqrMagnitude <= r * r) { if (!startOverlaps) return false; hit = new RaycastHit { collider = c, point = o, normal = -d, distance = 0 }; return true; }
                float bq = Vector3.Dot(oc, d), cq = oc.sqrMagnitude - r * r, disc = bq * bq - cq;
                if (d.sqrMagnitude < 1e-10f || disc < 0) return false;
                float t = -bq - (float)Math.Sqrt(disc);
                if (t < 0 || t > max) return false;
                var n = (o + d * t - b.center).normalized;
                hit = new RaycastHit { collider = c, distance = t, normal = n, point = o + d * t - n * grow };
                return true;
            }
            // For a sphere cast this grows the box by the radius on every side, so its corners
            // stay square. A sphere passing near an edge can therefore hit where Unity's rounded
            // sweep would miss.
            var min = b.min - Vector3.one * grow; var mx = b.max + Vector3.one * grow;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < min[i] || o[i] > mx[i]) return false; continue; }
                float t1 = (min[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Math.Min(tmax, t2);
            }
            if (tmin > tmax || tmax < 0) return false;
            if (tmin < 0 || axis < 0)
            {
                if (!startOverlaps) return false;
                hit = new RaycastHit { collider = c, point = o, normal = -d, distance = 0 };
                return true;
            }
            if (tmin > max) return false;
            var normal = Vector3.zero; normal[axis] = -Math.Sign(d[axis]);
            hit = new RaycastHit { collider = c, distance = tmin, normal = normal, point = o + d * tmin - normal * grow };
            return true;
        }

        static RaycastHit[] CastAll(Vector3 o, Vector3 d, float max, float grow, bool startOverlaps, int mask)
        {
            d = d.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders(mask).ToList())
                if (Cast(c, o, d, max, grow, startOverlaps, out var h)) hits.Add(h);
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hit = CastAll(origin, direction, maxDistance, 0, false, layerMask).FirstOrDefault();
            return hit.collider;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hit = CastAll(origin, direction, maxDistance, radius, false, layerMask).FirstOrDefault();
            return hit.collider;
        }
        /// <summary>The nearest solid collider on the ray, leaving out those given.</summary>
        internal static bool ParticleCast(Vector3 origin, Vector3 direction, float maxDistance, Collider[] passed, out RaycastHit hit)
        {
            hit = CastAll(origin, direction, maxDistance, 0, false, ~0).FirstOrDefault(h => !h.collider.isTrigger && !passed.Contains(h.collider));
            return hit.collider;
        }

        /// <summary>The box's half extents grow each collider's bounds; what overlaps at the start is hit at distance 0.</summary>
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // The orientation is ignored, and every hit reports distance 0, the cast's centre as
            // its point and a zero normal. Unity instead reports where along the sweep each
            // collider is met.
            var hits = new List<RaycastHit>();
            var e = new Vector3(Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z));
            foreach (var c in Colliders(layerMask).ToList())
            {
                var b = c.WorldBounds;
                if (Overlap(b.min - e, b.max + e, center, 0) || (direction.sqrMagnitude > 0 && Cast(new Grown(c, e), center, direction.normalized, maxDistance, 0, true, out _)))
                    hits.Add(new RaycastHit { collider = c, point = center, distance = 0 });
            }
            return hits.ToArray();
        }
        /// <summary>
        /// Colliders are tested by their axis-aligned bounds, so a sphere collider counts as its
        /// bounding cube.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) =>
            Colliders(layerMask).Where(c => { var b = c.WorldBounds; return Overlap(b.min, b.max, position, radius); }).ToArray();

        static bool Overlap(Vector3 min, Vector3 max, Vector3 p, float r) => (Vector3.Min(Vector3.Max(p, min), max) - p).sqrMagnitude <= r * r;

        // A collider's bounds grown on each side, for the box cast.
        class Grown : Collider
        {
            readonly Bounds b;
            public Grown(Collider c, Vector3 e) { var cb = c.WorldBounds; b = new Bounds(cb.center, cb.size + e * 2); }
            internal override Bounds WorldBounds => b;
        }

        static bool Touch(Collider a, Collider b)
        {
            Bounds x = a.WorldBounds, y = b.WorldBounds;
            if (a.IsSphere && b.IsSphere) return (x.center - y.center).magnitude <= ((SphereCollider)a).WorldRadius + ((SphereCollider)b).WorldRadius;
            if (a.IsSphere) return Overlap(y.min, y.max, x.center, ((SphereCollider)a).WorldRadius);
            if (b.IsSphere) return Overlap(x.min, x.max, y.center, ((SphereCollider)b).WorldRadius);
            return x.min.x <= y.max.x && x.max.x >= y.min.x && x.min.y <= y.max.y && x.max.y >= y.min.y && x.min.z <= y.max.z && x.max.z >= y.min.z;
        }

        // Messages go to the collider's object and to its body's object, as in Unity.
        static void Send(Collider to, string message, object arg)
        {
            var targets = new List<GameObject> { to.gameObject };
            var body = to.attachedRigidbody;
            if (body && body.gameObject != to.gameObject) targets.Add(body.gameObject);
            foreach (var g in targets) foreach (var mb in g.GetComponents<MonoBehaviour>()) Engine.Call(mb, message, arg);
        }

        /// <summary>Particles played before this physics step fly.</summary>
        internal static void FlyParticles()
        {
            foreach (var p in Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<ParticleSystem>()).Where(p => p.startedIn != null).ToList())
                p.Fly();
        }

        /// <summary>One physics step: bodies move, then trigger and collision messages go out.</summary>
        internal static void Simulate(float dt)
        {
            foreach (var b in Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToList())
            {
                if (b.isKinematic) continue;
                // A hinge with no connected body holds its body to the world at its anchor: it may only turn about its axis.
                var hinge = b.GetComponent<HingeJoint>();
                if (hinge)
                {
                    b.velocity = Vector3.zero;
                    b.angularVelocity = hinge.worldAxis * Vector3.Dot(b.angularVelocity, hinge.worldAxis);
                }
                for (int axis = 0; axis < 3; axis++) if (((int)b.constraints & (2 << axis)) != 0) b.velocity[axis] = 0;
                b.transform.position += b.velocity * dt;
                if (b.angularVelocity.sqrMagnitude > 0)
                    b.transform.rotation = Quaternion.AngleAxis(b.angularVelocity.magnitude * dt * Mathf.Rad2Deg, b.angularVelocity) * b.transform.rotation;
            }
            var all = Colliders(~0).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], c = all[j];
                    Rigidbody ba = a.attachedRigidbody, bc = c.attachedRigidbody;
                    if ((!ba && !bc) || (ba && ba == bc) || !Touch(a, c)) continue;
                    now.Add((a, c));
                }
            foreach (var (a, c) in now.ToList())
            {
                bool trigger = a.isTrigger || c.isTrigger, was = touching.Contains((a, c));
                if (trigger)
                {
                    if (!a.Usable || !c.Usable) continue;
                    Send(a, was ? "OnTriggerStay" : "OnTriggerEnter", c);
                    if (a.Usable && c.Usable) Send(c, was ? "OnTriggerStay" : "OnTriggerEnter", a);
                }
                else if (!was)
                {
                    // Only OnCollisionEnter is sent, with no OnCollisionStay or OnCollisionExit.
                    // Unlike in Unity, a kinematic body meeting a static or kinematic collider
                    // also gets it.
                    Vector3 va = a.attachedRigidbody ? a.attachedRigidbody.velocity : Vector3.zero, vc = c.attachedRigidbody ? c.attachedRigidbody.velocity : Vector3.zero;
                    Send(a, "OnCollisionEnter", new Collision { gameObject = c.gameObject, relativeVelocity = vc - va });
                    Send(c, "OnCollisionEnter", new Collision { gameObject = a.gameObject, relativeVelocity = va - vc });
                }
            }
            foreach (var (a, c) in touching)
                if (!now.Contains((a, c)) && (a.isTrigger || c.isTrigger) && !a.destroyed && !c.destroyed)
                {
                    if (a.gameObject.activeInHierarchy) Send(a, "OnTriggerExit", c);
                    if (c.gameObject.activeInHierarchy) Send(c, "OnTriggerExit", a);
                }
            touching = now;
        }
    }
}
