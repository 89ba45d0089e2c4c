// Stand-in for the Unity engine, written for this project's scripts; not the engine.
// Simple 2D physics: boxes and edges, ray casts and trigger messages; no forces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
    }

    public abstract class Collider2D : Behaviour
    {
        /// <summary>
        /// The world-space box around the shape.
        /// </summary>
        internal abstract Rect Bounds { get; }

        /// <summary>
        /// Distance along the unit direction to the shape, or -1 for none; 0 from inside it.
        /// </summary>
        internal abstract float Cast(Vector2 origin, Vector2 direction, out Vector2 normal);
    }

    /// <summary>
    /// An axis-aligned box of size, centred on its object.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Rect Bounds => new Rect((Vector2)transform.position - size / 2, size);

        internal override float Cast(Vector2 origin, Vector2 direction, out Vector2 normal)
        {
            var box = Bounds;
            normal = -direction;
            if (box.Contains(origin)) return 0;
            float enter = 0, exit = float.MaxValue;
            for (var axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? direction.x : direction.y;
                float min = axis == 0 ? box.xMin : box.yMin, max = axis == 0 ? box.xMax : box.yMax;
                if (Math.Abs(d) < 1e-7f)
                {
                    if (o < min || o > max) return -1;
                    continue;
                }
                float near = ((d > 0 ? min : max) - o) / d, far = ((d > 0 ? max : min) - o) / d;
                if (near > enter)
                {
                    enter = near;
                    normal = axis == 0 ? new Vector2(-Math.Sign(d), 0) : new Vector2(0, -Math.Sign(d));
                }
                exit = Math.Min(exit, far);
            }
            return enter <= exit ? enter : -1;
        }
    }

    /// <summary>
    /// The segments between consecutive points, relative to its object.
    /// </summary>
    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        Vector2 Point(int i) => points[i] + (Vector2)transform.position;

        internal override Rect Bounds
        {
            get
            {
                var all = points.Select((p, i) => Point(i)).ToList();
                var min = new Vector2(all.Min(p => p.x), all.Min(p => p.y));
                return new Rect(min, new Vector2(all.Max(p => p.x), all.Max(p => p.y)) - min);
            }
        }

        internal override float Cast(Vector2 origin, Vector2 direction, out Vector2 normal)
        {
            var best = -1f;
            normal = Vector2.zero;
            for (var i = 0; i + 1 < points.Length; i++)
            {
                Vector2 a = Point(i), edge = Point(i + 1) - a, toA = a - origin;
                var denominator = Cross(direction, edge);
                if (Math.Abs(denominator) < 1e-7f) continue;
                float t = Cross(toA, edge) / denominator, u = Cross(toA, direction) / denominator;
                if (t < 0 || u < 0 || u > 1 || (best >= 0 && t >= best)) continue;
                best = t;
                normal = Vector2.Perpendicular(edge).normalized;
                if (Vector2.Dot(normal, direction) > 0) normal = -normal;
            }
            return best;
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public float fraction;
        public Vector2 point;
        public Vector2 normal;
        public Vector2 centroid;
    }

    public struct Ray2D
    {
        public Vector2 origin;
        public Vector2 direction;
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> Touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// The nearest hit within distance among the colliders on the mask's layers; no hit has a
        /// null collider. A zero direction finds a collider that holds the origin.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            var unit = direction.normalized;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var t = c.Cast(origin, unit, out var normal);
                if (t < 0 || t > distance || (hit.collider != null && t >= hit.distance)) continue;
                var point = origin + unit * t;
                hit = new RaycastHit2D { collider = c, distance = t, fraction = distance > 0 ? t / distance : 0, point = point, normal = normal, centroid = point };
            }
            return hit;
        }

        static List<Collider2D> Colliders() =>
            Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

        /// <summary>
        /// Sends OnTriggerEnter2D to both objects of each pair whose boxes begin to overlap, and
        /// OnTriggerStay2D while they go on overlapping; one of the two needs a Rigidbody2D.
        /// </summary>
        internal static void Step()
        {
            var all = Colliders();
            var bounds = all.Select(c => c.Bounds).ToList();
            var bodies = all.Select(c => c.GetComponent<Rigidbody2D>() != null).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (var i = 0; i < all.Count; i++)
            {
                for (var j = i + 1; j < all.Count; j++)
                {
                    if (all[i].gameObject == all[j].gameObject || !bounds[i].Overlaps(bounds[j])) continue;
                    if (bodies[i] || bodies[j]) now.Add((all[i], all[j]));
                }
            }
            foreach (var (a, b) in now)
            {
                var message = Touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Notify(a, b, message);
                Notify(b, a, message);
            }
            Touching = now;
        }

        static void Notify(Collider2D self, Collider2D other, string message)
        {
            if (self == null || !self.gameObject.activeInHierarchy) return;
            foreach (var m in self.GetComponents<MonoBehaviour>()) m.Send(message, other);
        }
    }
}
