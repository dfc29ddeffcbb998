// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies, physics queries and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Answers raycasts, sphere casts and overlap queries by testing every live collider's world
    /// box or sphere. Once per frame, StepTriggers turns overlapping trigger pairs into enter and
    /// exit messages. No forces, contacts or collision responses are simulated.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;
        public bool enabled { get => m_Enabled; set { m_Enabled = value; if (!value) Physics.Forget(this); } }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public Bounds bounds { get { Shape(out var lo, out var hi, out _); return new Bounds((lo + hi) * 0.5f, hi - lo); } }
        public Vector3 ClosestPointOnBounds(Vector3 p) { Shape(out var lo, out var hi, out _); return Physics.Clamp(p, lo, hi); }
        // World axis-aligned box lo..hi; r >= 0 marks a sphere of radius r centred in that box.
        internal abstract void Shape(out Vector3 lo, out Vector3 hi, out float r);
        internal bool Live => this != null && m_Enabled && gameObject.activeInHierarchy;
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override void Shape(out Vector3 lo, out Vector3 hi, out float r)
        {
            // Only the centre goes through the rotation. The extents come from lossyScale alone,
            // so a rotated BoxCollider acts as an unrotated world-aligned box, unlike Unity's,
            // which turns with its transform.
            var c = transform.TransformPoint(center); var l = transform.lossyScale; var e = Abs(new Vector3(size.x * l.x, size.y * l.y, size.z * l.z)) * 0.5f;
            lo = c - e; hi = c + e; r = -1;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override void Shape(out Vector3 lo, out Vector3 hi, out float r)
        {
            var s = Abs(transform.lossyScale); var c = transform.TransformPoint(center);
            r = radius * Math.Max(s.x, Math.Max(s.y, s.z)); lo = c - Vector3.one * r; hi = c + Vector3.one * r;
        }
    }

    /// <summary>
    /// Holds only isKinematic; it has none of Unity's velocity, mass, gravity or forces.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public struct ContactPoint { public Vector3 point, normal; }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = -1;
        const float Inf = float.PositiveInfinity;
        static readonly HashSet<(Collider, Collider)> s_Ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(origin, direction, out _, maxDistance, layerMask, q);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => First(Cast(origin, direction, 0, maxDistance, layerMask, q), out hitInfo);
        public static bool Raycast(Ray ray, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask, q);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, q);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0, maxDistance, layerMask, q).ToArray();
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => First(Cast(origin, direction, radius, maxDistance, layerMask, q), out hitInfo);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Query(layerMask, q).Where(c =>
            {
                c.Shape(out var lo, out var hi, out var r);
                return r >= 0 ? Vector3.Distance((lo + hi) * 0.5f, position) <= r + radius
                              : Vector3.Distance(Clamp(position, lo, hi), position) <= radius;
            }).ToArray();

        // Unity drops an ignored pair when either collider is disabled or deactivated.
        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore) { s_Ignored.Add((a, b)); s_Ignored.Add((b, a)); }
            else { s_Ignored.Remove((a, b)); s_Ignored.Remove((b, a)); }
        }

        internal static void Forget(Collider c) => s_Ignored.RemoveWhere(p => p.Item1 == (object)c || p.Item2 == (object)c);

        static IEnumerable<Collider> Query(int mask, QueryTriggerInteraction q)
            => Object.FindObjectsOfType<Collider>().Where(c => c.Live && (mask & 1 << c.gameObject.layer) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore));

        static bool First(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Count > 0;
        }

        // Sweeps a sphere of radius R (0 for a ray); colliders that already hold the start point are not hit, as in Unity.
        static List<RaycastHit> Cast(Vector3 o, Vector3 dir, float R, float max, int mask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            var d = dir.normalized;
            if (d == Vector3.zero) return hits;
            foreach (var c in Query(mask, q))
            {
                c.Shape(out var lo, out var hi, out var r);
                float t; Vector3 n;
                bool hit = r >= 0 ? CastSphere(o, d, (lo + hi) * 0.5f, r + R, out t, out n)
                                  : CastBox(o, d, lo - Vector3.one * R, hi + Vector3.one * R, out t, out n);
                if (!hit || t > max) continue;
                var p = o + d * t;
                hits.Add(new RaycastHit { point = r >= 0 ? p - n * R : Clamp(p, lo, hi), normal = n, distance = t, collider = c });
            }
            return hits;
        }

        static bool CastSphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 n)
        {
            var oc = o - c; float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - r * r, disc = b * b - cc;
            t = cc > 0 && disc >= 0 ? -b - MathF.Sqrt(disc) : -1;
            n = t >= 0 ? (o + d * t - c) / r : Vector3.zero;
            return t >= 0;
        }

        internal static Vector3 Clamp(Vector3 p, Vector3 lo, Vector3 hi)
            => new Vector3(Math.Clamp(p.x, lo.x, hi.x), Math.Clamp(p.y, lo.y, hi.y), Math.Clamp(p.z, lo.z, hi.z));
        static float At(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        static bool CastBox(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float t, out Vector3 n)
        {
            float enter = float.NegativeInfinity, exit = Inf; int axis = 0;
            t = -1; n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float oi = At(o, i), di = At(d, i), l = At(lo, i), h = At(hi, i);
                if (Math.Abs(di) < 1e-8f) { if (oi < l || oi > h) return false; continue; }
                float a = (l - oi) / di, b = (h - oi) / di;
                if (a > b) (a, b) = (b, a);
                if (a > enter) { enter = a; axis = i; }
                exit = Math.Min(exit, b);
            }
            if (enter > exit || enter < 0) return false;
            float s = At(d, axis) > 0 ? -1 : 1;
            t = enter; n = new Vector3(axis == 0 ? s : 0, axis == 1 ? s : 0, axis == 2 ? s : 0);
            return true;
        }

        static bool Overlap(Collider a, Collider b)
        {
            a.Shape(out var alo, out var ahi, out var ar); b.Shape(out var blo, out var bhi, out var br);
            if (ar >= 0 && br >= 0) return Vector3.Distance((alo + ahi) * 0.5f, (blo + bhi) * 0.5f) <= ar + br;
            if (ar >= 0 || br >= 0)
            {
                if (ar < 0) { (alo, ahi, ar, blo, bhi) = (blo, bhi, br, alo, ahi); }
                var c = (alo + ahi) * 0.5f;
                return Vector3.Distance(Clamp(c, blo, bhi), c) <= ar;
            }
            return alo.x <= bhi.x && blo.x <= ahi.x && alo.y <= bhi.y && blo.y <= ahi.y && alo.z <= bhi.z && blo.z <= ahi.z;
        }

        // Each frame: pairs with a trigger that start touching get OnTriggerEnter on both sides, pairs that stop
        // (moved apart, disabled, deactivated or destroyed) get OnTriggerExit on each side still alive.
        internal static void StepTriggers()
        {
            s_Ignored.RemoveWhere(p => !p.Item1.Live || !p.Item2.Live);
            var cs = Object.FindObjectsOfType<Collider>().Where(c => c.Live).OrderBy(c => c.GetInstanceID()).ToArray();
            var rbs = cs.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cs.Length; i++)
                for (int j = i + 1; j < cs.Length; j++)
                {
                    Collider a = cs[i], b = cs[j];
                    // Pairs qualify without any Rigidbody here, while Unity sends trigger messages
                    // only when at least one side has a Rigidbody or CharacterController.
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || (rbs[i] != null && rbs[i] == rbs[j]) || s_Ignored.Contains((a, b))) continue;
                    if (Overlap(a, b)) now.Add((a, b));
                }
            var ended = s_Touching.Where(p => !now.Contains(p)).ToList();
            var started = now.Where(p => !s_Touching.Contains(p)).ToList();
            s_Touching = now;
            foreach (var (a, b) in ended) { Send(a, b, "OnTriggerExit"); Send(b, a, "OnTriggerExit"); }
            // Only OnTriggerEnter and OnTriggerExit are sent. Unity also sends OnTriggerStay every
            // physics step, plus OnCollision messages for solid pairs, which this stub never
            // sends.
            foreach (var (a, b) in started) { Send(a, b, "OnTriggerEnter"); Send(b, a, "OnTriggerEnter"); }
        }

        static void Send(Collider self, Collider other, string msg) => SafeCall.Run(() =>
        {
            if (self == null) return;
            self.SendMessage(msg, other, SendMessageOptions.DontRequireReceiver);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) rb.SendMessage(msg, other, SendMessageOptions.DontRequireReceiver);
        });
    }
}
