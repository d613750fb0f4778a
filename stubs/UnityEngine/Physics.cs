// Stand-in for Unity's physics (colliders, rigidbodies, raycasts): plain overlap tests, no forces or solver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;
        public Vector3 center;
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }
    }

    public class SphereCollider : Collider { public float radius = 0.5f; }

    public class CapsuleCollider : Collider { public float height = 2, radius = 0.5f; }

    public class BoxCollider : Collider { public Vector3 size = new Vector3(1, 1, 1); }

    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true;
        public Vector3 velocity;
        /// <summary>
        /// The mode is ignored and the force goes straight into velocity; Unity divides by mass,
        /// multiplies by the step time, or both, for every mode except VelocityChange.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += force; }
    }

    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public Vector3 impulse, relativeVelocity;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

        // A collider's world shape this step: a sphere (lo = centre, r) or a box (lo..hi).
        class Shape { public Collider c; public Rigidbody body; public bool box; public Vector3 lo, hi; public float r; }

        static List<Shape> Live() =>
            Engine.Objects.Where(g => g != null && g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>())
                .Where(c => c != null && c.enabled).Select(Measure).ToList();

        static Shape Measure(Collider c)
        {
            var t = c.transform;
            var sh = new Shape { c = c, body = c.attachedRigidbody, box = c is BoxCollider };
            // A box becomes the axis-aligned box around its eight transformed corners, so a
            // rotated box covers more space here than Unity's oriented box.
            if (c is BoxCollider bc)
            {
                sh.lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                sh.hi = -sh.lo;
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
                    var w = t.TransformPoint(c.center + Vector3.Scale(corner, bc.size));
                    sh.lo = Min(sh.lo, w); sh.hi = Max(sh.hi, w);
                }
                return sh;
            }
            var s = t.lossyScale;
            float k = MathF.Max(MathF.Abs(s.x), MathF.Max(MathF.Abs(s.y), MathF.Abs(s.z)));
            sh.lo = t.TransformPoint(c.center);
            // A capsule is treated as a sphere of radius max(height / 2, radius), unlike Unity's
            // true capsule; any other non-box collider type gets radius 0.
            sh.r = k * (c is CapsuleCollider cap ? MathF.Max(cap.height / 2, cap.radius) : c is SphereCollider sp ? sp.radius : 0);
            return sh;
        }

        static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z));
        static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z));
        static Vector3 Clamp(Vector3 p, Vector3 min, Vector3 max) => Min(Max(p, min), max);

        static bool Overlap(Shape a, Shape b)
        {
            if (a.box && b.box)
                return a.lo.x <= b.hi.x && b.lo.x <= a.hi.x && a.lo.y <= b.hi.y && b.lo.y <= a.hi.y && a.lo.z <= b.hi.z && b.lo.z <= a.hi.z;
            if (a.box) (a, b) = (b, a);
            if (b.box) return (Clamp(a.lo, b.lo, b.hi) - a.lo).sqrMagnitude <= a.r * a.r;
            return (a.lo - b.lo).sqrMagnitude <= (a.r + b.r) * (a.r + b.r);
        }

        internal static void Step()
        {
            var shapes = Live();
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < shapes.Count; i++)
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Collider a = shapes[i].c, b = shapes[j].c;
                    Rigidbody ra = shapes[i].body, rb = shapes[j].body;
                    if (ra == null && rb == null || ra != null && ra == rb) continue;
                    bool trig = a.isTrigger || b.isTrigger;
                    // As in Unity, a collision (not a trigger) needs a non-kinematic body on one side.
                    if (!trig && !(ra != null && !ra.isKinematic || rb != null && !rb.isKinematic)) continue;
                    if (!Overlap(shapes[i], shapes[j])) continue;
                    now[a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a)] = trig;
                }
            var old = touching;
            touching = now;
            foreach (var kv in old)
                if (!now.ContainsKey(kv.Key)) Both(kv.Key, kv.Value ? "OnTriggerExit" : "OnCollisionExit", kv.Value);
            foreach (var kv in now)
            {
                if (!old.ContainsKey(kv.Key)) Both(kv.Key, kv.Value ? "OnTriggerEnter" : "OnCollisionEnter", kv.Value);
                else if (kv.Value) Both(kv.Key, "OnTriggerStay", true);
            }
        }

        static void Both((Collider, Collider) p, string msg, bool trig) { Send(p.Item1, p.Item2, msg, trig); Send(p.Item2, p.Item1, msg, trig); }

        static void Send(Collider self, Collider other, string msg, bool trig)
        {
            if (self == null || self.gameObject == null || !self.gameObject.activeInHierarchy) return;
            object arg = other;
            var body = self.attachedRigidbody;
            if (!trig)
            {
                var ob = other != null ? other.attachedRigidbody : null;
                arg = new Collision
                {
                    collider = other, rigidbody = ob, impulse = Vector3.zero,
                    relativeVelocity = (ob != null ? ob.velocity : Vector3.zero) - (body != null ? body.velocity : Vector3.zero)
                };
            }
            var go = self.gameObject;
            go.SendMessage(msg, arg);
            if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy) body.gameObject.SendMessage(msg, arg);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hit = new RaycastHit();
            var d = direction.normalized;
            float best = maxDistance;
            foreach (var sh in Live())
            {
                if ((layerMask & (1 << sh.c.gameObject.layer)) == 0) continue;
                float t; Vector3 n;
                if (sh.box)
                {
                    if ((Clamp(origin, sh.lo, sh.hi) - origin).sqrMagnitude == 0 || !Slab(origin, d, sh.lo, sh.hi, out t, out n)) continue;
                }
                else
                {
                    var oc = origin - sh.lo;
                    float bq = Vector3.Dot(oc, d), cq = oc.sqrMagnitude - sh.r * sh.r, disc = bq * bq - cq;
                    if (cq <= 0 || disc < 0) continue;
                    t = -bq - MathF.Sqrt(disc);
                    if (t < 0) continue;
                    n = (origin + d * t - sh.lo).normalized;
                }
                if (t > best) continue;
                best = t;
                hit = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = sh.c };
            }
            return hit.collider != null;
        }

        static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 n)
        {
            float[] O = { o.x, o.y, o.z }, D = { d.x, d.y, d.z }, A = { min.x, min.y, min.z }, B = { max.x, max.y, max.z };
            float tmin = 0, tmax = float.PositiveInfinity;
            int axis = 0;
            t = 0; n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(D[i]) < 1e-9f) { if (O[i] < A[i] || O[i] > B[i]) return false; continue; }
                float t1 = (A[i] - O[i]) / D[i], t2 = (B[i] - O[i]) / D[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = MathF.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            float s = D[axis] > 0 ? -1 : 1;
            n = axis == 0 ? new Vector3(s, 0, 0) : axis == 1 ? new Vector3(0, s, 0) : new Vector3(0, 0, s);
            t = tmin;
            return true;
        }
    }
}
