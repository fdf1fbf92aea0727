// Stand-in for Unity's 2D physics: box and circle colliders (with the transform's position, z rotation
// and scale), ray casts and overlap queries filtered by layer, trigger messages, and Rigidbody2D
// integration with gravity (kinematic bodies move by their velocity alone; no collision response).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every collider and body in static lists; Simulate moves the bodies, then compares
    /// trigger overlaps with those of the previous step to send enter and exit messages, while ray
    /// casts and overlap queries test shapes built from each transform.
    /// </summary>
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public enum ForceMode2D { Force, Impulse }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public float fraction;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        protected Collider2D() { Register(); }
        internal void Register() { Physics2D.colliders.Add(this); }
        internal void Unregister() { Physics2D.colliders.Remove(this); }

        internal bool Usable => !destroyed && enabled && gameObject.activeInHierarchy;
        internal Vector2 WorldCenter => transform.TransformPoint(offset);
        internal float Angle => transform.eulerAngles.z * Mathf.Deg2Rad;

        public abstract Bounds bounds { get; }
        internal abstract Shape GetShape();
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            return new Shape
            {
                center = WorldCenter,
                half = new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f),
                angle = Angle
            };
        }

        public override Bounds bounds
        {
            get
            {
                var sh = GetShape();
                float c = Math.Abs(Mathf.Cos(sh.angle)), n = Math.Abs(Mathf.Sin(sh.angle));
                var ext = new Vector3(sh.half.x * c + sh.half.y * n, sh.half.x * n + sh.half.y * c, 0f);
                return new Bounds(new Vector3(sh.center.x, sh.center.y, transform.position.z), ext * 2f);
            }
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            return new Shape { center = WorldCenter, radius = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)), circle = true };
        }

        public override Bounds bounds
        {
            get
            {
                var sh = GetShape();
                return new Bounds(new Vector3(sh.center.x, sh.center.y, transform.position.z), new Vector3(sh.radius, sh.radius, 0f) * 2f);
            }
        }
    }

    // A world-space circle or rotated box.
    internal struct Shape
    {
        public bool circle;
        public Vector2 center;
        public Vector2 half;
        public float radius;
        public float angle;

        Vector2 ToLocal(Vector2 p)
        {
            Vector2 d = p - center;
            float c = Mathf.Cos(-angle), s = Mathf.Sin(-angle);
            return new Vector2(d.x * c - d.y * s, d.x * s + d.y * c);
        }

        Vector2 ToWorldDir(Vector2 d)
        {
            float c = Mathf.Cos(angle), s = Mathf.Sin(angle);
            return new Vector2(d.x * c - d.y * s, d.x * s + d.y * c);
        }

        Vector2[] Corners()
        {
            Vector2 u = ToWorldDir(new Vector2(half.x, 0)), v = ToWorldDir(new Vector2(0, half.y));
            return new[] { center + u + v, center - u + v, center - u - v, center + u - v };
        }

        public bool Overlaps(Shape o)
        {
            if (circle && o.circle) return (center - o.center).magnitude <= radius + o.radius;
            if (circle) return o.Overlaps(this);
            if (o.circle)
            {
                Vector2 l = ToLocal(o.center);
                Vector2 closest = new Vector2(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y));
                return (l - closest).magnitude <= o.radius;
            }
            var a = Corners();
            var b = o.Corners();
            foreach (var axis in new[] { ToWorldDir(Vector2.right), ToWorldDir(Vector2.up), o.ToWorldDir(Vector2.right), o.ToWorldDir(Vector2.up) })
            {
                Project(a, axis, out float amin, out float amax);
                Project(b, axis, out float bmin, out float bmax);
                if (amax < bmin || bmax < amin) return false;
            }
            return true;
        }

        static void Project(Vector2[] pts, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue; max = float.MinValue;
            foreach (var p in pts)
            {
                float d = Vector2.Dot(p, axis);
                min = Math.Min(min, d); max = Math.Max(max, d);
            }
        }

        // Distance along the unit direction to the first contact, with the surface normal there.
        public bool Cast(Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = 0f; normal = -dir;
            if (circle)
            {
                Vector2 m = origin - center;
                float c = Vector2.Dot(m, m) - radius * radius;
                if (c <= 0f) return true;
                float b = Vector2.Dot(m, dir);
                if (b > 0f) return false;
                float disc = b * b - c;
                if (disc < 0f) return false;
                distance = -b - Mathf.Sqrt(disc);
                if (distance > maxDistance) return false;
                normal = (origin + dir * distance - center).normalized;
                return true;
            }
            Vector2 o = ToLocal(origin);
            Vector2 d = ToLocal(center + dir) ;
            if (Math.Abs(o.x) <= half.x && Math.Abs(o.y) <= half.y) return true;
            float tmin = 0f, tmax = maxDistance;
            int axisHit = -1; float sign = 0f;
            for (int i = 0; i < 2; i++)
            {
                float oi = o[i], di = d[i], h = i == 0 ? half.x : half.y;
                if (Math.Abs(di) < 1e-8f)
                {
                    if (oi < -h || oi > h) return false;
                    continue;
                }
                float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                float s = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); s = 1f; }
                if (t1 > tmin) { tmin = t1; axisHit = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axisHit < 0) return false;
            distance = tmin;
            normal = ToWorldDir(axisHit == 0 ? new Vector2(sign, 0) : new Vector2(0, sign));
            return true;
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public bool isKinematic;

        public Rigidbody2D() { Register(); }
        internal void Register() { Physics2D.bodies.Add(this); }
        internal void Unregister() { Physics2D.bodies.Remove(this); }

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        /// <summary>
        /// There is no mass, so forces act as they would on a Unity body of mass 1: Force adds
        /// force times fixedDeltaTime and Impulse adds the force itself, whereas Unity divides both
        /// by the body's mass.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) =>
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset()
        {
            colliders.Clear(); bodies.Clear(); touching.Clear();
            gravity = new Vector2(0f, -9.81f);
        }

        static bool InMask(Collider2D c, int mask) => c.Usable && (mask & (1 << c.gameObject.layer)) != 0;

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) =>
            Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) =>
            Raycast(origin, direction, distance, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero || distance < 0f) return best;
            float bestDistance = float.MaxValue;
            foreach (var c in colliders)
            {
                if (!InMask(c, layerMask)) continue;
                if (!c.GetShape().Cast(origin, dir, distance, out float d, out Vector2 n)) continue;
                if (d >= bestDistance) continue;
                bestDistance = d;
                best = new RaycastHit2D
                {
                    collider = c, distance = d, normal = n, point = origin + dir * d,
                    fraction = float.IsInfinity(distance) ? 0f : d / distance
                };
            }
            return best;
        }

        static List<Collider2D> Overlap(Shape shape, int layerMask)
        {
            var list = new List<Collider2D>();
            foreach (var c in colliders)
                if (InMask(c, layerMask) && c.GetShape().Overlaps(shape)) list.Add(c);
            return list;
        }

        static Shape Circle(Vector2 point, float radius) => new Shape { circle = true, center = point, radius = radius };
        static Shape Box(Vector2 point, Vector2 size, float angle) =>
            new Shape { center = point, half = new Vector2(Math.Abs(size.x), Math.Abs(size.y)) / 2f, angle = angle * Mathf.Deg2Rad };

        public static Collider2D OverlapCircle(Vector2 point, float radius) => OverlapCircle(point, radius, DefaultRaycastLayers);
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            var list = Overlap(Circle(point, radius), layerMask);
            return list.Count > 0 ? list[0] : null;
        }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => OverlapCircleAll(point, radius, DefaultRaycastLayers);
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Overlap(Circle(point, radius), layerMask).ToArray();

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle) => OverlapBox(point, size, angle, DefaultRaycastLayers);
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            var list = Overlap(Box(point, size, angle), layerMask);
            return list.Count > 0 ? list[0] : null;
        }
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle) => OverlapBoxAll(point, size, angle, DefaultRaycastLayers);
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask) =>
            Overlap(Box(point, size, angle), layerMask).ToArray();

        // After FixedUpdate: move the bodies, then tell trigger colliders what they started or stopped touching.
        internal static void Simulate()
        {
            // Trigger messages here need no Rigidbody2D on either object, and there is no
            // OnTriggerStay2D or OnCollisionEnter2D; Unity requires a Rigidbody2D in the pair and
            // also sends stay and collision messages.
            float dt = Time.fixedDeltaTime;
            foreach (var b in bodies.ToArray())
            {
                if (b.destroyed || !b.gameObject.activeInHierarchy) continue;
                if (!b.isKinematic) b.velocity += gravity * b.gravityScale * dt;
                b.transform.position += (Vector3)(b.velocity * dt);
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            var live = colliders.FindAll(c => c.Usable);
            var shapes = live.ConvertAll(c => c.GetShape());
            for (int i = 0; i < live.Count; i++)
            {
                if (!live[i].isTrigger) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    if (i == j || live[i].gameObject == live[j].gameObject) continue;
                    if (live[j].isTrigger && j < i) continue;
                    if (shapes[i].Overlaps(shapes[j])) now.Add((live[i], live[j]));
                }
            }
            var old = touching;
            touching = now;
            foreach (var pair in now)
                if (!old.Contains(pair)) Tell(pair, "OnTriggerEnter2D");
            foreach (var pair in old)
                if (!now.Contains(pair)) Tell(pair, "OnTriggerExit2D");
        }

        static void Tell((Collider2D a, Collider2D b) pair, string message)
        {
            if (!pair.a.destroyed && pair.a.gameObject.activeInHierarchy) Send(pair.a.gameObject, message, pair.b);
            if (!pair.b.destroyed && pair.b.gameObject.activeInHierarchy) Send(pair.b.gameObject, message, pair.a);
        }

        static void Send(GameObject go, string message, Collider2D other)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour) Engine.Call(c, message, other);
        }
    }
}
