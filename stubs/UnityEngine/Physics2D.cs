// Stand-in for the game engine (UnityEngine): 2D physics. Rigid bodies, circle and box colliders, layers,
// queries and collision messages.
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
            angularVelocity += torque / mass * Time.fixedDeltaTime * Mathf.Rad2Deg;
            WakeUp();
        }
        public void Sleep() { sleeping = true; velocity = Vector2.zero; angularVelocity = 0f; }
        public bool IsSleeping() { return sleeping; }
        public bool IsAwake() { return !sleeping; }
        public void WakeUp() { sleeping = false; restTime = 0f; }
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
        public Rigidbody2D rigidbody;
        public Vector2 relativeVelocity;
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public float fraction;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> names = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

        /// <summary>Names a layer (the engine's project settings do this).</summary>
        public static void SetLayerName(int layer, string layerName) { names[layerName] = layer; }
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

        internal static void Reset() { gravity = new Vector2(0f, -9.81f); }
        internal static void Simulate(float dt) { }

        public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider2D)))
            {
                Collider2D c = (Collider2D)o;
                if (c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && c.OverlapPoint(point)) return c;
            }
            return null;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            return best;
        }
    }
}
