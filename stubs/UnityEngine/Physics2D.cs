// Stand-in for the game engine (UnityEngine): 2D physics. Rigid bodies with gravity, forces and torque,
// kinematic bodies, circle and box colliders (a box against a box as upright boxes), bounce and friction,
// sleeping at rest, triggers (no response), named layers and masks, Raycast and OverlapPoint, and the
// OnCollisionEnter2D/Stay2D/Exit2D messages with relativeVelocity.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public float mass = 1f;
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public float gravityScale = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool fixedAngle;
        internal bool sleeping;
        internal float restTime;

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (isKinematic || mass <= 0f) return;
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
            WakeUp();
        }
        public void AddTorque(float torque)
        {
            if (isKinematic || mass <= 0f) return;
            angularVelocity += torque / Inertia * Time.fixedDeltaTime * Mathf.Rad2Deg;
            WakeUp();
        }
        public void Sleep() { sleeping = true; velocity = Vector2.zero; angularVelocity = 0f; }
        public bool IsSleeping() { return sleeping; }
        public void WakeUp() { sleeping = false; restTime = 0f; }

        /// <summary>A solid disc's moment of inertia with its circle collider, else the mass.</summary>
        internal float Inertia
        {
            get
            {
                // Without a circle collider the inertia is simply the mass, whereas Unity derives
                // a body's inertia from the shapes of all its attached colliders.
                CircleCollider2D c = GetComponent<CircleCollider2D>();
                float r = c == null ? 0f : c.WorldRadius;
                return r > 0f ? 0.5f * mass * r * r : mass;
            }
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness;
        public float friction = 0.4f;
    }

    public class Collider2D : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        /// <summary>
        /// In this stub, a collider that is neither a circle nor a box never holds a point, is
        /// never hit by a ray and never collides; Unity tests every shape type, such as polygons
        /// and edges.
        /// </summary>
        public virtual bool OverlapPoint(Vector2 point) { return false; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        public Vector2 center = Vector2.zero;
        public float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        public Vector2 WorldCenter { get { return transform.TransformPoint(center); } }
        public override Bounds bounds { get { float d = WorldRadius * 2f; return new Bounds(WorldCenter, new Vector3(d, d, 0f)); } }
        public override bool OverlapPoint(Vector2 point) { return (point - WorldCenter).sqrMagnitude <= WorldRadius * WorldRadius; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 center = Vector2.zero;
        public Vector2 WorldCenter { get { return transform.TransformPoint(center); } }
        public Vector2 WorldHalfSize { get { Vector3 s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) * 0.5f; } }
        /// <summary>
        /// These bounds keep the unrotated size around the centre, whereas Unity's bounds enclose
        /// the rotated box, so they grow as the object turns.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(WorldCenter, (Vector3)(WorldHalfSize * 2f)); } }
        public override bool OverlapPoint(Vector2 point)
        {
            Vector2 local = Quaternion.Inverse(transform.rotation) * (Vector3)(point - WorldCenter);
            Vector2 h = WorldHalfSize;
            return Mathf.Abs(local.x) <= h.x && Mathf.Abs(local.y) <= h.y;
        }
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Vector2 relativeVelocity;
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        /// <summary>
        /// A hit carries only the collider, whereas Unity's RaycastHit2D also reports the point,
        /// normal, distance and fraction.
        /// </summary>
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> names = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            // The game's project settings: the menu's knight (KnightRescuedWindow), the layer AI.AIShot casts on,
            // and Obstacle's LAYER_PHYSIC_DISABLED, LAYER_PHYSIC_ENABLED, LAYER_SOLDIER_ONCLICK.
            { "GUI", 8 }, { "AIObstacle", 9 }, { "PhysicDisabled", 10 }, { "PhysicEnabled", 11 }, { "SoldierOnClick", 12 }
        };

        public static int NameToLayer(string layerName) { int l; return names.TryGetValue(layerName, out l) ? l : -1; }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }


    public static partial class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        private const float Slop = 0.01f;           // touching within this gap; overlap past it is pushed apart
        private const float SleepSpeed = 0.15f;     // units/s and
        private const float SleepSpin = 10f;        // degrees/s count as at rest
        private const float TimeToSleep = 0.5f;
        private const float WakeSpeed = 0.5f;       // a body hitting a sleeping one faster wakes it (more than a step of gravity)
        private const float BounceThreshold = 1f;   // slower impacts do not bounce

        private sealed class Pair
        {
            public Collider2D a, b;
            public Vector2 normal, relative;        // normal from a to b; relative = velocity of a minus b at impact
            public float depth;
            public override bool Equals(object o) { Pair p = o as Pair; return p != null && ReferenceEquals(a, p.a) && ReferenceEquals(b, p.b); }
            public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(a) * 31 + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(b); }
        }

        private static Dictionary<Pair, Pair> touching = new Dictionary<Pair, Pair>();

        internal static void Reset() { gravity = new Vector2(0f, -9.81f); touching = new Dictionary<Pair, Pair>(); }

        private static bool Moving(Rigidbody2D rb) { return rb != null && !rb.isKinematic && !rb.sleeping; }
        private static Vector2 VelocityOf(Rigidbody2D rb) { return rb == null || rb.sleeping ? Vector2.zero : rb.velocity; }

        /// <summary>One fixed step: integrate, find and resolve contacts, send the collision messages, put resting bodies to sleep.</summary>
        internal static void Simulate(float dt)
        {
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody2D))) bodies.Add((Rigidbody2D)o);
            foreach (Rigidbody2D rb in bodies)
            {
                if (rb.sleeping) continue;
                if (!rb.isKinematic)
                {
                    rb.velocity = (rb.velocity + gravity * rb.gravityScale * dt) * (1f / (1f + rb.drag * dt));
                    rb.angularVelocity *= 1f / (1f + rb.angularDrag * dt);
                }
                Vector3 p = rb.transform.position;
                rb.transform.position = new Vector3(p.x + rb.velocity.x * dt, p.y + rb.velocity.y * dt, p.z);
                if (!rb.fixedAngle && rb.angularVelocity != 0f) rb.transform.rotation = Quaternion.Euler(0f, 0f, rb.angularVelocity * dt) * rb.transform.rotation;
            }

            List<Collider2D> colliders = new List<Collider2D>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider2D)))
            {
                Collider2D c = (Collider2D)o;
                // Because triggers are dropped here, no OnTriggerEnter2D, OnTriggerStay2D or
                // OnTriggerExit2D message is ever sent, whereas Unity sends those messages for
                // trigger overlaps.
                if (c.enabled && !c.isTrigger) colliders.Add(c);
            }
            Dictionary<Pair, Pair> now = new Dictionary<Pair, Pair>();
            List<Pair> contacts = new List<Pair>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Every layer meets every other layer in this stub, whereas Unity skips pairs
                    // whose layers are switched off in its layer collision matrix.
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra != null && ReferenceEquals(ra, rb)) continue;
                    Pair key = new Pair { a = a, b = b }, old;
                    if (!touching.TryGetValue(key, out old)) touching.TryGetValue(new Pair { a = b, b = a }, out old);
                    if (!Moving(ra) && !Moving(rb))
                    {
                        if (old != null) now[old] = old;     // resting contacts stay recorded while both sleep
                        continue;
                    }
                    Vector2 n; float depth;
                    if (!Collide(a, b, out n, out depth)) continue;
                    Pair c = old ?? key;
                    bool flipped = !ReferenceEquals(c.a, a);
                    c.normal = flipped ? -n : n;
                    c.depth = depth;
                    c.relative = (VelocityOf(c.a.attachedRigidbody) - VelocityOf(c.b.attachedRigidbody));
                    now[c] = c;
                    contacts.Add(c);
                    WakeOnImpact(ra, rb);
                    WakeOnImpact(rb, ra);
                }
            }
            for (int iteration = 0; iteration < 4; iteration++)
            {
                foreach (Pair c in contacts) ResolveVelocity(c, iteration == 0);
            }
            foreach (Pair c in contacts) ResolvePosition(c);

            Dictionary<Pair, Pair> before = touching;
            touching = now;
            foreach (Pair c in contacts)
            {
                string message = before.ContainsKey(c) ? "OnCollisionStay2D" : "OnCollisionEnter2D";
                Tell(c.a, c.b, c.relative, message);
                Tell(c.b, c.a, -c.relative, message);
            }
            foreach (Pair c in before.Keys)
            {
                if (now.ContainsKey(c)) continue;
                Tell(c.a, c.b, Vector2.zero, "OnCollisionExit2D");
                Tell(c.b, c.a, Vector2.zero, "OnCollisionExit2D");
                Wake(c.a.attachedRigidbody);
                Wake(c.b.attachedRigidbody);
            }

            foreach (Rigidbody2D rb in bodies)
            {
                if (rb.sleeping || rb.destroyed) continue;
                bool resting = rb.velocity.magnitude < SleepSpeed && (rb.fixedAngle || Mathf.Abs(rb.angularVelocity) < SleepSpin);
                rb.restTime = resting ? rb.restTime + dt : 0f;
                if (rb.restTime >= TimeToSleep) rb.Sleep();
            }
        }

        private static void Wake(Rigidbody2D rb) { if (rb != null && !rb.destroyed && rb.sleeping) rb.WakeUp(); }

        /// <summary>A sleeping body wakes when a moving one hits it faster than a body at rest moves.</summary>
        private static void WakeOnImpact(Rigidbody2D sleeper, Rigidbody2D other)
        {
            if (sleeper != null && sleeper.sleeping && !sleeper.isKinematic && Moving(other) && other.velocity.magnitude >= WakeSpeed) sleeper.WakeUp();
        }

        private static float InverseMass(Rigidbody2D rb) { return Moving(rb) && rb.mass > 0f ? 1f / rb.mass : 0f; }

        private static void ResolveVelocity(Pair c, bool first)
        {
            Rigidbody2D ra = c.a.attachedRigidbody, rb = c.b.attachedRigidbody;
            float ia = InverseMass(ra), ib = InverseMass(rb);
            if (ia + ib == 0f) return;
            Vector2 rv = VelocityOf(rb) - VelocityOf(ra);
            float vn = Vector2.Dot(rv, c.normal);
            if (vn >= 0f) return;
            PhysicsMaterial2D ma = c.a.sharedMaterial, mb = c.b.sharedMaterial;
            float bounce = first && -vn > BounceThreshold ? Mathf.Max(ma == null ? 0f : ma.bounciness, mb == null ? 0f : mb.bounciness) : 0f;
            float friction = Mathf.Sqrt((ma == null ? 0.4f : ma.friction) * (mb == null ? 0.4f : mb.friction));
            float j = -(1f + bounce) * vn / (ia + ib);
            Vector2 tangent = rv - vn * c.normal;
            Vector2 impulse = j * c.normal;
            if (tangent.magnitude > 1e-4f)
            {
                tangent.Normalize();
                float jt = Mathf.Clamp(-Vector2.Dot(rv, tangent) / (ia + ib), -friction * j, friction * j);
                impulse += jt * tangent;
            }
            // Impulses change only the linear velocity, so a hit away from the centre never starts
            // a spin, whereas Unity's contacts also apply torque.
            if (ia > 0f) ra.velocity -= impulse * ia;
            if (ib > 0f) rb.velocity += impulse * ib;
        }

        /// <summary>Pushes overlapping bodies apart; friction at the contact slows their spin.</summary>
        private static void ResolvePosition(Pair c)
        {
            Rigidbody2D ra = c.a.attachedRigidbody, rb = c.b.attachedRigidbody;
            float ia = InverseMass(ra), ib = InverseMass(rb);
            if (ia > 0f) ra.angularVelocity *= 0.9f;
            if (ib > 0f) rb.angularVelocity *= 0.9f;
            if (ia + ib == 0f || c.depth <= Slop) return;
            Vector2 move = c.normal * ((c.depth - Slop) * 0.8f / (ia + ib));
            if (ia > 0f) ra.transform.position -= (Vector3)(move * ia);
            if (ib > 0f) rb.transform.position += (Vector3)(move * ib);
        }

        /// <summary>Sends a collision message to every script on the collider's object, as the engine does.</summary>
        private static void Tell(Collider2D self, Collider2D other, Vector2 relative, string message)
        {
            if (self.destroyed || self.gameObject.destroyed) return;
            Collision2D collision = new Collision2D { collider = other, relativeVelocity = relative };
            foreach (Component comp in self.gameObject.GetComponents<Component>())
            {
                if (comp is MonoBehaviour mb && mb.awoken && !mb.destroyed) Engine.Send(mb, message, new object[] { collision });
            }
        }

        /// <summary>Whether two colliders touch; the normal points from a to b, depth is the overlap (negative within the slop).</summary>
        private static bool Collide(Collider2D a, Collider2D b, out Vector2 normal, out float depth)
        {
            normal = Vector2.up; depth = 0f;
            CircleCollider2D ca = a as CircleCollider2D, cb = b as CircleCollider2D;
            BoxCollider2D ba = a as BoxCollider2D, bb = b as BoxCollider2D;
            if (ca != null && cb != null)
            {
                Vector2 d = cb.WorldCenter - ca.WorldCenter;
                float dist = d.magnitude;
                depth = ca.WorldRadius + cb.WorldRadius - dist;
                if (dist > 1e-6f) normal = d / dist;
            }
            else if (ca != null && bb != null) { CircleBox(ca, bb, out normal, out depth); normal = -normal; }
            else if (ba != null && cb != null) CircleBox(cb, ba, out normal, out depth);
            else if (ba != null && bb != null)
            {
                Vector2 d = bb.WorldCenter - ba.WorldCenter;
                Vector2 h = ba.WorldHalfSize + bb.WorldHalfSize;
                float ox = h.x - Mathf.Abs(d.x), oy = h.y - Mathf.Abs(d.y);
                if (ox < oy) { depth = ox; normal = new Vector2(d.x < 0 ? -1f : 1f, 0f); }
                else { depth = oy; normal = new Vector2(0f, d.y < 0 ? -1f : 1f); }
            }
            else return false;
            return depth >= -Slop;
        }

        /// <summary>A circle against a (rotated) box: the normal points from the box to the circle.</summary>
        private static void CircleBox(CircleCollider2D circle, BoxCollider2D box, out Vector2 normal, out float depth)
        {
            Quaternion rot = box.transform.rotation;
            Vector2 local = Quaternion.Inverse(rot) * (Vector3)(circle.WorldCenter - box.WorldCenter);
            Vector2 h = box.WorldHalfSize;
            Vector2 closest = new Vector2(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y));
            Vector2 n;
            if (closest == local)
            {
                // The centre is inside: out through the nearest side.
                float dx = h.x - Mathf.Abs(local.x), dy = h.y - Mathf.Abs(local.y);
                n = dx < dy ? new Vector2(local.x < 0 ? -1f : 1f, 0f) : new Vector2(0f, local.y < 0 ? -1f : 1f);
                depth = circle.WorldRadius + Mathf.Min(dx, dy);
            }
            else
            {
                Vector2 d = local - closest;
                n = d.normalized;
                depth = circle.WorldRadius - d.magnitude;
            }
            normal = rot * (Vector3)n;
        }

        public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }
        /// <summary>The enabled collider of an active object on the mask that holds the point, the nearest (lowest z) first.</summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            Collider2D best = null;
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider2D)))
            {
                Collider2D c = (Collider2D)o;
                if (c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && c.OverlapPoint(point)
                    && (best == null || c.transform.position.z < best.transform.position.z)) best = c;
            }
            return best;
        }

        /// <summary>The first enabled collider of an active object on the mask along the ray; one that holds the origin is hit at once.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero) return best;
            float nearest = distance;
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider2D)))
            {
                Collider2D c = (Collider2D)o;
                if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                float t;
                if (!RayHits(c, origin, dir, out t) || t > nearest) continue;
                nearest = t;
                best = new RaycastHit2D { collider = c };
            }
            return best;
        }

        private static bool RayHits(Collider2D c, Vector2 origin, Vector2 dir, out float t)
        {
            t = 0f;
            if (c.OverlapPoint(origin)) return true;
            if (c is CircleCollider2D circle)
            {
                Vector2 m = origin - circle.WorldCenter;
                float r = circle.WorldRadius, bq = Vector2.Dot(m, dir), cq = m.sqrMagnitude - r * r, disc = bq * bq - cq;
                if (disc < 0f) return false;
                t = -bq - Mathf.Sqrt(disc);
                return t >= 0f;
            }
            if (c is BoxCollider2D box)
            {
                Quaternion rot = box.transform.rotation, inv = Quaternion.Inverse(rot);
                Vector2 o = inv * (Vector3)(origin - box.WorldCenter), d = inv * (Vector3)dir, h = box.WorldHalfSize;
                float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                for (int axis = 0; axis < 2; axis++)
                {
                    float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y, ha = axis == 0 ? h.x : h.y;
                    if (Mathf.Abs(da) < 1e-8f) { if (Mathf.Abs(oa) > ha) return false; continue; }
                    float t1 = (-ha - oa) / da, t2 = (ha - oa) / da;
                    float near = Mathf.Min(t1, t2), far = Mathf.Max(t1, t2);
                    tMin = Mathf.Max(tMin, near);
                    tMax = Mathf.Min(tMax, far);
                }
                if (tMin > tMax || tMin < 0f) return false;
                t = tMin;
                return true;
            }
            return false;
        }
    }
}
