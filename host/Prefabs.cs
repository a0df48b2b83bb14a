// The prefabs (assets) that the game's scenes point at, built in code: the knight with everything Soldier.cs
// reads, and its preview projectile.
//   Prefabs.Soldier(mirrored)  - the knight prefab (a GameObject asset with a Soldier), the same object until the
//                                engine is reset; mirrored = the right side's look (its body turned around).
//   Prefabs.Projectile()       - the preview shot that Soldier.SimulateShot launches while aiming.
//   Prefabs.Blast()            - the bomb's blast: damage and a push to what is near, and a ring of particles.
// Instantiate a prefab to place it (GameObjectManager, KnightRescuedWindow, the shop's displays do).
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds the game's prefab assets in code and caches each by name, so repeated calls hand back
    /// the same object until an engine reset clears the cache. Each builder saves
    /// Engine.CreatingAssets, sets it to true while it creates objects, and then restores the saved
    /// value. Soldier assembles a knight with physics, renderers, animators, named child parts and
    /// effects, and points its simulationProjectilePrefab at Projectile(). Blast starts from
    /// Kit.Effect, adds area damage and a particle ring to it, and caches the result as a
    /// GameObject.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>The layer that AI.AIShot casts its rays on: knights, bases, obstacles and the ground.</summary>
        public static readonly int AIObstacle = LayerMask.NameToLayer(AI.AI_OBSTACLE_LAYER_NAME);

        /// <summary>
        /// Keys are "Knight", "MirroredKnight", "SimulationProjectile" and "BombBlast". Every
        /// caller gets the same cached object, so a change made to a returned prefab shows up for
        /// all later callers.
        /// </summary>
        private static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();

        /// <summary>
        /// Clearing on Engine.Resetting makes the first call after a reset build new objects rather
        /// than return ones made before the reset.
        /// </summary>
        static Prefabs() { Engine.Resetting += cache.Clear; }

        public static GameObject Soldier(bool mirrored = false)
        {
            string name = mirrored ? "MirroredKnight" : "Knight";
            GameObject found;
            if (cache.TryGetValue(name, out found)) return found;
            // The saved value is restored at the end instead of being set to false. Kit.Effect and
            // Projectile, called in between, follow the same pattern, so the flag stays true until
            // this builder is done.
            bool was = Engine.CreatingAssets;
            Engine.CreatingAssets = true;
            GameObject go = new GameObject(name);
            // On the AI obstacle layer, the rays cast by AI.AIShot can hit knights.
            go.layer = AIObstacle;
            go.AddComponent<MeshRenderer>();
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            body.mass = global::Soldier.DEF_SOLDIER_MASS;
            go.AddComponent<CircleCollider2D>().radius = 0.5f;
            go.AddComponent<CollisionList2D>();
            go.AddComponent<EmptyButton>();
            global::Soldier s = go.AddComponent<global::Soldier>();
            s.initialhitpoints = 100;
            s.torque = 100f;

            Transform t = go.transform;
            s.mirroredTransform = Kit.Obj("Body", t).transform;
            // Only the Body child is flipped. The name text, life bar and halo hang from the root,
            // so they keep their normal orientation on the mirrored side.
            if (mirrored) s.mirroredTransform.localScale = new Vector3(-1f, 1f, 1f);
            MeshRenderer bodyLook = s.mirroredTransform.gameObject.AddComponent<MeshRenderer>();
            s.colorableRenderer.Add(bodyLook);
            s.idleAnimation = s.mirroredTransform.gameObject.AddComponent<Animator>();
            s.attackArm = Kit.Obj("AttackArm", s.mirroredTransform, 0.3f, 0f).transform;
            s.attackAnimation = s.attackArm.gameObject.AddComponent<Animator>();
            s.headRenderer = Kit.Add<MeshRenderer>("Head", s.mirroredTransform, 0f, 0.3f);
            s.eyeBlinker = Kit.Obj("Eyes", s.headRenderer.transform);
            s.eyeBlinker.AddComponent<Animator>();
            s.bootsMaster = Kit.Obj("Boots", t, 0f, -0.4f).transform;
            s.stompAnimation = s.bootsMaster.gameObject.AddComponent<Animator>();
            s.nameTextMesh = Kit.Text("Name", s, 0f, 1.3f);
            s.lifeBar = Kit.Add<Bar>("LifeBar", t, 0f, 0.9f);
            s.lifeBar.fill = Kit.Obj("Fill", s.lifeBar.transform).transform;
            s.lifeBarBackground = Kit.Obj("LifeBarBackground", t, 0f, 0.9f);
            s.halo = Kit.Obj("Halo", t);
            s.halo.SetActive(false);

            s.screamEffects = new Effect[] { Kit.Effect("ScreamEffect") };
            s.jumpEffect = Kit.Effect("JumpEffect");
            s.stunEffect = Kit.Effect("StunEffect");
            s.resetEffect = Kit.Effect("ResetEffect");
            s.spawnEffect = Kit.Effect("SpawnEffect");
            s.deathEffect = Kit.Effect("DeathEffect");
            s.damagedEffect = Kit.Effect("DamagedEffect");
            s.damagedBySoldierEffects = new Effect[] { Kit.Effect("HitBySoldierEffect") };
            s.collisionEffect = Kit.Effect("CollisionEffect");
            // Projectile is cached too, so the plain and mirrored knights share one preview
            // projectile object.
            s.simulationProjectilePrefab = Projectile();
            Engine.CreatingAssets = was;
            // The knight is cached only once it is fully built, so a later call never sees a
            // half-built knight.
            cache[name] = go;
            return go;
        }

        public static GameObject Projectile()
        {
            GameObject found;
            if (cache.TryGetValue("SimulationProjectile", out found)) return found;
            bool was = Engine.CreatingAssets;
            Engine.CreatingAssets = true;
            GameObject go = new GameObject("SimulationProjectile");
            // On the Ignore Raycast layer with a trigger collider, the preview shot is skipped by
            // raycasts and pushes nothing it touches.
            go.layer = LayerMask.NameToLayer("Ignore Raycast");
            go.AddComponent<MeshRenderer>();
            go.AddComponent<Rigidbody2D>();
            CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
            circle.radius = 0.2f;
            circle.isTrigger = true;
            go.AddComponent<DestroyOnTriggerEnter>();
            Engine.CreatingAssets = was;
            cache["SimulationProjectile"] = go;
            return go;
        }

        public static Effect Blast()
        {
            GameObject found;
            // Blast is cached as its GameObject, so a cache hit returns that object's Effect
            // component.
            if (cache.TryGetValue("BombBlast", out found)) return found.GetComponent<Effect>();
            // Kit.Effect already gives the object a DestroyAfterTime with a lifetime of 1 second.
            Effect blast = Kit.Effect("BombBlast");
            AreaDamage damage = blast.gameObject.AddComponent<AreaDamage>();
            damage.ExplosionRadius = 5f;
            damage.Damage = 30f;
            damage.ExplosionForce = 3000f;
            blast.gameObject.AddComponent<ParticleSystem>();
            Explosion ring = blast.gameObject.AddComponent<Explosion>();
            ring.autoStart = true;
            ring.resolution = 36;
            ring.speed = 15f;
            // The ring's maxRadius of 5 equals the ExplosionRadius of the AreaDamage above, so the
            // ring reaches exactly as far as the damage does.
            ring.maxRadius = 5f;
            ring.particleSize = 0.5f;
            ring.color = new Color(1f, 0.6f, 0.1f);
            cache["BombBlast"] = blast.gameObject;
            return blast;
        }
    }
}
