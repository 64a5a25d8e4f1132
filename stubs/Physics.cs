// Stand-in for the Unity engine's physics: colliders (box and mesh bounds), Physics.Raycast against the
// enabled colliders of live objects, and OnTriggerEnter when an overlap with a trigger begins.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal virtual Bounds Local => new Bounds(Vector3.zero, Vector3.one);
        /// <summary>World-space box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds l = Local; Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    var p = transform.TransformPoint(l.center + Vector3.Scale(l.size / 2f, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1)));
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) / 2f, max - min);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Bounds Local => new Bounds(Vector3.zero, size);
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Bounds Local => sharedMesh == null ? new Bounds() : sharedMesh.bounds;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
    }

    public static class Physics
    {
        static HashSet<string> overlaps = new HashSet<string>();

        static IEnumerable<Collider> Colliders() => Engine.Live().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.comps.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit);

        /// <summary>Nearest hit within maxDistance; a ray that starts inside a collider does not hit it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
        {
            hit = new RaycastHit();
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            foreach (var c in Colliders())
            {
                // The hit test is against the collider's local box, so a MeshCollider is hit on
                // its mesh's bounding box rather than on its triangles as in Unity.
                Bounds b = c.Local;
                Vector3 o = c.transform.InverseTransformPoint(origin), d = c.transform.InverseTransformPoint(origin + dir) - o;
                Vector3 min = b.min, max = b.max;
                float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
                bool miss = false;
                for (int i = 0; i < 3; i++)
                {
                    float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                    float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                    if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) miss = true; continue; }
                    float a = (lo - oi) / di, e = (hi - oi) / di;
                    t0 = Math.Max(t0, Math.Min(a, e)); t1 = Math.Min(t1, Math.Max(a, e));
                }
                if (miss || t0 > t1 || t0 < 0 || t0 > best) continue;
                best = t0;
                hit = new RaycastHit { collider = c, point = origin + dir * t0 };
            }
            return hit.collider != null;
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            const float e = 1e-3f;
            return a.min.x < b.max.x - e && b.min.x < a.max.x - e && a.min.y < b.max.y - e && b.min.y < a.max.y - e
                && a.min.z < b.max.z - e && b.min.z < a.max.z - e;
        }

        internal static void Reset() => overlaps.Clear();

        /// <summary>Sends OnTriggerEnter to both sides of each overlap with a trigger that began this frame.</summary>
        internal static void Step()
        {
            var cs = Colliders().ToArray();
            var bounds = cs.Select(c => c.bounds).ToArray();
            var now = new HashSet<string>();
            var begun = new List<Collider[]>();
            for (int i = 0; i < cs.Length; i++)
                for (int j = i + 1; j < cs.Length; j++)
                {
                    // No Rigidbody is needed here for a trigger to fire, unlike Unity, where one
                    // of the pair must have one.
                    if (!cs[i].isTrigger && !cs[j].isTrigger || cs[i].gameObject == cs[j].gameObject) continue;
                    // Overlap is judged on the world-space axis-aligned boxes, so a rotated box or
                    // a mesh counts as overlapping wherever its enclosing box does.
                    if (!Overlap(bounds[i], bounds[j])) continue;
                    string key = Math.Min(cs[i].id, cs[j].id) + ":" + Math.Max(cs[i].id, cs[j].id);
                    now.Add(key);
                    if (!overlaps.Contains(key)) begun.Add(new[] { cs[i], cs[j] });
                }
            overlaps = now;
            foreach (var p in begun)
                for (int k = 0; k < 2; k++)
                    if (!p[k].destroyed && p[k].enabled && p[1 - k].enabled)
                        foreach (var b in p[k].gameObject.comps.OfType<MonoBehaviour>().ToList())
                            if (b.onEnabled) Engine.Send(b, "OnTriggerEnter", p[1 - k]);
        }
    }
}
