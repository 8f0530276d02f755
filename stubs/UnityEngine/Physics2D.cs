// Stand-in for UnityEngine's 2D physics (Physics2D, Collider2D, BoxCollider2D, CircleCollider2D, Rigidbody2D,
// RaycastHit2D, Collision2D, ContactPoint2D, ForceMode2D, LayerMask): point/circle/ray/circle-cast queries and
// a fixed-step solver that moves bodies, pushes dynamic ones out of solid colliders they overlap, stops their
// velocity into those they touch (no bounce) and sends OnCollisionEnter2D / OnTriggerEnter2D on new contacts.
// Boxes are handled as rounded boxes of radius 0 and circles as rounded boxes of size 0; box against box is
// tested as world-aligned boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public struct LayerMask
    {
        static readonly string[] names = ("Default,TransparentFX,Ignore Raycast,,Water,UI" + new string(',', 26)).Split(',');
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] : "";
        /// <summary>Host: names a layer (the project's tag and layer settings).</summary>
        public static void SetLayerName(int layer, string name) => names[layer] = name ?? "";
    }

    // A collider's world shape: a box of half extents h on axes ux/uy around c, grown by radius r.
    internal struct Shape
    {
        public Vector2 c, ux, uy, h;
        public float r;
        public Vector2 Local(Vector2 p) { var d = p - c; return new Vector2(Vector2.Dot(d, ux), Vector2.Dot(d, uy)); }
        public Vector2 World(Vector2 l) => c + ux * l.x + uy * l.y;
        public Vector2 Closest(Vector2 p) // nearest point of the core box
        {
            var l = Local(p);
            return World(new Vector2(Math.Clamp(l.x, -h.x, h.x), Math.Clamp(l.y, -h.y, h.y)));
        }
        public float Distance(Vector2 p) // 0 inside, measured on the box's axes (no round trip through world rounding)
        {
            var l = Local(p);
            return MathF.Max(0f, new Vector2(MathF.Max(0f, MathF.Abs(l.x) - h.x), MathF.Max(0f, MathF.Abs(l.y) - h.y)).magnitude - r);
        }
        public Vector2 Extents => new Vector2(MathF.Abs(ux.x) * h.x + MathF.Abs(uy.x) * h.y + r, MathF.Abs(ux.y) * h.x + MathF.Abs(uy.y) * h.y + r);
    }

    public abstract class Collider2D : Behaviour
    {
        static int ids;
        internal readonly int id = ++ids;
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal abstract Shape shape { get; }
        internal Shape Make(Vector2 h, float r) => new Shape
        {
            c = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f)),
            ux = transform.right, uy = transform.up, h = h, r = r
        };
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Shape shape
        {
            get { var s = transform.lossyScale; return Make(new Vector2(size.x * MathF.Abs(s.x), size.y * MathF.Abs(s.y)) * 0.5f, 0f); }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Shape shape
        {
            get { var s = transform.lossyScale; return Make(Vector2.zero, radius * MathF.Max(MathF.Abs(s.x), MathF.Abs(s.y))); }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; } // degrees per second
        public float gravityScale { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float mass { get; set; } = 1f;
        /// <summary>Host: a body moved only by its velocity or MovePosition (no gravity, forces or push-out).</summary>
        public bool isKinematic { get; set; }
        internal Vector2 force;
        internal Vector2? target;

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) velocity += f / mass;
            else force += f;
        }
        public void MovePosition(Vector2 position) => target = position;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Transform transform => collider ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; } // from the other collider toward the receiver
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }      // the other one
        public Collider2D otherCollider { get; internal set; } // the receiver's
        public ContactPoint2D[] contacts { get; internal set; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => rigidbody ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        const float ContactOffset = 0.01f; // solid shapes closer than this count as touching
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static Physics2D()
        {
            Host.onReset += () => { gravity = new Vector2(0f, -9.81f); touching.Clear(); };
        }

        static List<Collider2D> InPlay(int mask)
        {
            var list = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled && (mask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            return list;
        }

        // Queries hit triggers and colliders they start in, as Unity's defaults do.
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = -1) => OverlapCircle(point, 0f, layerMask);

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1)
        {
            foreach (var c in InPlay(layerMask))
                if (c.shape.Distance(point) <= radius) return c;
            return null;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
            => CircleCast(origin, 0f, direction, distance, layerMask);

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            var d = direction.normalized;
            var best = new RaycastHit2D();
            float bestT = float.PositiveInfinity;
            foreach (var c in InPlay(layerMask))
            {
                var s = c.shape;
                float t = Cast(s, radius, origin, d, distance, out var n);
                if (t < 0f || t >= bestT) continue;
                bestT = t;
                best = new RaycastHit2D
                {
                    collider = c, normal = n, distance = t, fraction = distance > 0f ? t / distance : 0f,
                    point = t > 0f ? origin + d * t - n * radius : origin
                };
            }
            return best;
        }

        // Distance along the unit direction d at which a circle of radius R sent from o first touches s
        // (0 if it starts touching), or -1; n is the surface normal there (-d when starting inside).
        static float Cast(Shape s, float R, Vector2 o, Vector2 d, float max, out Vector2 n)
        {
            n = -d;
            float rr = s.r + R;
            if ((o - s.Closest(o)).magnitude <= rr) return 0f;
            if (d.sqrMagnitude < 1e-12f) return -1f;
            Vector2 lo = s.Local(o), ld = new Vector2(Vector2.Dot(d, s.ux), Vector2.Dot(d, s.uy)), ln = Vector2.zero;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                float p = i == 0 ? lo.x : lo.y, v = i == 0 ? ld.x : ld.y, e = (i == 0 ? s.h.x : s.h.y) + rr;
                if (MathF.Abs(v) < 1e-9f) { if (MathF.Abs(p) > e) return -1f; continue; }
                float t1 = (-e - p) / v, t2 = (e - p) / v;
                if (MathF.Min(t1, t2) > enter)
                {
                    enter = MathF.Min(t1, t2);
                    ln = i == 0 ? new Vector2(-MathF.Sign(v), 0f) : new Vector2(0f, -MathF.Sign(v));
                }
                exit = MathF.Min(exit, MathF.Max(t1, t2));
            }
            if (enter > exit || exit < 0f) return -1f;
            // In a corner region of the grown box the surface is the circle around that corner.
            var lp = lo + ld * MathF.Max(enter, 0f);
            if (rr > 0f && MathF.Abs(lp.x) > s.h.x && MathF.Abs(lp.y) > s.h.y)
            {
                var k = new Vector2(MathF.Sign(lp.x) * s.h.x, MathF.Sign(lp.y) * s.h.y);
                var m = lo - k;
                float b = Vector2.Dot(m, ld), disc = b * b - (m.sqrMagnitude - rr * rr);
                if (disc < 0f) return -1f;
                enter = -b - MathF.Sqrt(disc);
                ln = (lo + ld * enter - k) / rr;
            }
            if (enter < 0f || enter > max) return -1f;
            n = s.ux * ln.x + s.uy * ln.y;
            return enter;
        }

        static float Sgn(float x) => x < 0f ? -1f : 1f;

        // How far a overlaps b (negative: the gap), the normal from b toward a and a contact point.
        static void Contact(Shape a, Shape b, out Vector2 n, out float depth, out Vector2 p)
        {
            if (a.r == 0f && b.r == 0f)
            {
                Vector2 ea = a.Extents, eb = b.Extents, d = a.c - b.c;
                float ox = ea.x + eb.x - MathF.Abs(d.x), oy = ea.y + eb.y - MathF.Abs(d.y);
                if (ox < oy) { n = new Vector2(Sgn(d.x), 0f); depth = ox; }
                else { n = new Vector2(0f, Sgn(d.y)); depth = oy; }
                p = new Vector2(
                    (MathF.Max(a.c.x - ea.x, b.c.x - eb.x) + MathF.Min(a.c.x + ea.x, b.c.x + eb.x)) / 2f,
                    (MathF.Max(a.c.y - ea.y, b.c.y - eb.y) + MathF.Min(a.c.y + ea.y, b.c.y + eb.y)) / 2f);
                return;
            }
            if (a.r == 0f) { Contact(b, a, out n, out depth, out p); n = -n; return; }
            // a is a circle
            var q = b.Closest(a.c);
            var delta = a.c - q;
            float dist = delta.magnitude;
            if (dist > 1e-6f)
            {
                n = delta / dist;
                depth = a.r + b.r - dist;
                p = q + n * b.r;
                return;
            }
            // centre inside b's core box: out through the nearest face
            var l = b.Local(a.c);
            float px = b.h.x - MathF.Abs(l.x), py = b.h.y - MathF.Abs(l.y);
            if (px < py) { n = b.ux * Sgn(l.x); depth = a.r + b.r + px; p = b.World(new Vector2(Sgn(l.x) * b.h.x, l.y)); }
            else { n = b.uy * Sgn(l.y); depth = a.r + b.r + py; p = b.World(new Vector2(l.x, Sgn(l.y) * b.h.y)); }
            p += n * b.r;
        }

        /// <summary>One fixed step; the host's frame loop calls it after FixedUpdate.</summary>
        public static bool Simulate(float step)
        {
            if (step <= 0f) return false;
            var bodies = Object.FindObjectsOfType<Rigidbody2D>();
            foreach (var b in bodies)
            {
                if (b.isKinematic) continue;
                b.velocity = (b.velocity + (gravity * b.gravityScale + b.force / b.mass) * step) * (1f / (1f + b.drag * step));
                b.force = Vector2.zero;
                b.angularVelocity *= 1f / (1f + b.angularDrag * step);
            }
            foreach (var b in bodies)
                if (b.angularVelocity != 0f)
                    b.transform.rotation = Quaternion.AngleAxis(b.angularVelocity * step, new Vector3(0f, 0f, 1f)) * b.transform.rotation;

            var all = InPlay(-1);
            int count = all.Count;
            var shapes = new Shape[count];
            var owner = new Rigidbody2D[count];
            for (int i = 0; i < count; i++) { shapes[i] = all[i].shape; owner[i] = all[i].attachedRigidbody; }

            var mine = new List<int>();
            foreach (var b in bodies)
            {
                Vector2 from = b.transform.position;
                var delta = b.target.HasValue ? b.target.Value - from : b.velocity * step;
                b.target = null;
                mine.Clear();
                float size = 1f;
                for (int i = 0; i < count; i++)
                    if (ReferenceEquals(owner[i], b))
                    {
                        mine.Add(i);
                        var s = shapes[i];
                        size = MathF.Min(size, s.r > 0f ? s.r : MathF.Min(s.h.x, s.h.y));
                    }
                // Sub-steps of at most a quarter of the body's smallest size, so fast bodies do not tunnel.
                int steps = Math.Clamp((int)MathF.Ceiling(delta.magnitude / (0.25f * MathF.Max(size, 0.02f))), 1, 200);
                var moved = Vector2.zero;
                for (int k = 0; k < steps; k++)
                {
                    var dv = delta / steps;
                    moved += dv;
                    foreach (int i in mine) shapes[i].c += dv;
                    if (b.isKinematic) continue;
                    foreach (int i in mine)
                    {
                        if (all[i].isTrigger) continue;
                        for (int j = 0; j < count; j++)
                        {
                            if (ReferenceEquals(owner[j], b) || all[j].isTrigger) continue;
                            Contact(shapes[i], shapes[j], out var n, out var depth, out _);
                            if (depth <= 0f) continue;
                            moved += n * depth;
                            foreach (int m in mine) shapes[m].c += n * depth;
                            Stop(b, n);
                        }
                    }
                }
                if (moved.x != 0f || moved.y != 0f)
                    b.transform.position = b.transform.position + new Vector3(moved.x, moved.y, 0f);
            }

            // Touching pairs (at least one side on a body); the new ones get their enter messages.
            var now = new HashSet<(Collider2D, Collider2D)>();
            var events = new List<(Collider2D a, Collider2D b, bool trigger, Vector2 n, Vector2 p)>();
            for (int i = 0; i < count; i++)
            {
                if (owner[i] == null) continue;
                for (int j = 0; j < count; j++)
                {
                    if (ReferenceEquals(owner[j], owner[i]) || (owner[j] != null && j < i)) continue;
                    bool trigger = all[i].isTrigger || all[j].isTrigger;
                    if (!trigger && owner[i].isKinematic && (owner[j] == null || owner[j].isKinematic)) continue;
                    Contact(shapes[i], shapes[j], out var n, out var depth, out var p);
                    if (trigger ? depth <= 0f : depth <= -ContactOffset) continue;
                    var key = all[i].id < all[j].id ? (all[i], all[j]) : (all[j], all[i]);
                    now.Add(key);
                    // As in the engine, the velocity a contact message sees has the collision response.
                    if (!trigger) { Stop(owner[i], n); if (owner[j] != null) Stop(owner[j], -n); }
                    if (!touching.Contains(key)) events.Add((all[i], all[j], trigger, n, p));
                }
            }
            touching = now;
            foreach (var e in events)
            {
                if (e.trigger)
                {
                    Send(e.a, "OnTriggerEnter2D", e.b);
                    Send(e.b, "OnTriggerEnter2D", e.a);
                }
                else
                {
                    Send(e.a, "OnCollisionEnter2D", Hit(e.a, e.b, e.n, e.p));
                    Send(e.b, "OnCollisionEnter2D", Hit(e.b, e.a, -e.n, e.p));
                }
            }
            return true;
        }

        // Takes out the velocity a dynamic body has into a surface whose normal is n.
        static void Stop(Rigidbody2D b, Vector2 n)
        {
            float vn = Vector2.Dot(b.velocity, n);
            if (!b.isKinematic && vn < 0f) b.velocity -= n * vn;
        }

        static Collision2D Hit(Collider2D self, Collider2D other, Vector2 n, Vector2 p) => new Collision2D
        {
            collider = other, otherCollider = self, contacts = new[] { new ContactPoint2D { point = p, normal = n } }
        };

        // To the collider's object and to its body's object when that is another one.
        static void Send(Collider2D self, string message, object arg)
        {
            if (!self) return;
            var go = self.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            var rb = self.attachedRigidbody;
            if (rb && rb.gameObject != go) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
