/*
 * Gives a game object hit points, effects, a damage tint and network sync, and lets it be shown or
 * hidden. During a started game, a collision turns the impact speed into damage to the object
 * itself, and the object attacks the other obstacle when `attacking` is set. Damage picks an
 * effect, lowers hit points, refreshes the material and tint, and raises OnDamage; at zero or
 * below it calls Die, which hides the object. Revive shows the object again and restores its full
 * hit points. GetSyncData and ReadSyncData write and read the same six string fields in the same
 * order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class Obstacle : MonoBehaviour {
	
	/// <summary>
	/// Damage effects need damage of at least this value, but the red flash needs damage strictly
	/// above it: 5 damage plays an effect without a flash.
	/// </summary>
	protected const float DAMAGED_EFFECT_MIN_DAMAGE = 5f;
	protected const float DAMAGE_TRESHOLD_VELOCITY = 4;
	/// <summary>
	/// Minimum wall-clock seconds between collision effects, as checked by CanPlayEffect.
	/// </summary>
	private const float TIME_BETWEEN_EFFECTS = 1f;
	private const float COLLISION_EFFECT_VELOCITY_THRESHOLD = 5f;
	/// <summary>
	/// Impact damage is relative speed times this value, truncated: a speed of 10 gives 3, and
	/// speeds under about 3.34 give 0.
	/// </summary>
	protected const float PHYSICAL_DAMAGE_MULTIPLIER = 0.3f;
	
	protected const int LAYER_PHYSIC_ENABLED = 11;
	protected const int LAYER_PHYSIC_DISABLED = 10;
	protected const int LAYER_SOLDIER_ONCLICK = 12;
	
	public Material lowLifeMat;
	public Material fullLifeMat;
	public Material mediumLifeMat;
	public int initialhitpoints;
	public bool isIndestructible;
	public bool attacking;
	
	public string syncID;
	
	public Effect spawnEffect;
	public Effect deathEffect;
	public Effect attackEffect;
	public Effect damagedEffect;
	public Effect[] damagedBySoldierEffects;
	public Effect collisionEffect;
	
	public List<Renderer> colorableRenderer;
	/// <summary>
	/// Only Hide and Show change this value. IsAlive is true only while it is shown.
	/// </summary>
	private Visability visability;
	/// <summary>
	/// Colors saved before tinting, matched by index to colorableRenderer, and put back by
	/// RestoreColor.
	/// </summary>
	private Color[] defaultColors;
	private float timeColoredAfterHit = 0.2f;
	private float timeLeftColoredRed;
	private Color colorDamaged;
	/// <summary>
	/// True while the red tint is applied, which means defaultColors holds the untinted colors.
	/// </summary>
	private bool isColored;
	
	
	public event Action<Obstacle> OnHide;
	public event Action<Obstacle> OnShow;
	public event Action<Obstacle> OnRevive;
	public event Action<Obstacle,Obstacle> OnDie;
	public event Action<Obstacle,Obstacle> OnAttack;
	public event Action<Obstacle,Obstacle,int> OnDamage;
	public event Action<Obstacle,int> OnHeal;
	
	/// <summary>
	/// Kinematic flag as set up in the scene; Show restores it because Hide forces kinematic on.
	/// </summary>
	private bool kin;
	/// <summary>
	/// Set by the other obstacle in the same contact, so only one of the two plays the collision
	/// effect. It is cleared after each collision.
	/// </summary>
	private bool ignoreNextCollision;
	private DateTime lastEffect;
	
	protected int hitpoints;
	
	protected virtual void Awake() {
        if (rigidbody2D) kin = rigidbody2D.isKinematic;
		if (syncID == string.Empty) syncID = name+" at "+transform.position;
		
		hitpoints = initialhitpoints;
        lastEffect = DateTime.Now;
		
		colorDamaged = Color.red;
	}
	
	
	public virtual void Start() {
	}
	
	public virtual void Update() {
		// When the flash runs out, UpdateMaterial restores the saved colors.
		if(timeLeftColoredRed > 0) {
			timeLeftColoredRed -= Time.deltaTime;
			if(timeLeftColoredRed <= 0) UpdateMaterial();
		}
	}
	
	protected virtual void OnCollisionEnter2D(Collision2D collision) {
		if(GameLogic.Instance && GameLogic.Instance.GameStarted()) {
			Obstacle otherObstacle = collision.gameObject.GetComponent<Obstacle>();
			
			bool couldGetMessedUp = false;
			
			// Each side of the contact gets its own callback; the side handled first marks the
			// other to skip its collision effect and resets the other's effect timer.
			if(otherObstacle != null && !otherObstacle.isIndestructible) {
				otherObstacle.IgnoreNextCollision();
	            if (attacking) {
	                Attack(otherObstacle);
	                // When an attack or damage effect may already have played, the collision
	                // effect below is skipped.
	                if (attackEffect) couldGetMessedUp = true;
	            }
	        }
	
	        // The damager is this object, so Damage may play the rate-limited collision effect
	        // itself. That updates lastEffect, so the check below then fails and the effect does
	        // not play twice.
	        int dmg = (int)(collision.relativeVelocity.magnitude * PHYSICAL_DAMAGE_MULTIPLIER);
	        if (dmg > 0) {
	            Damage(dmg, this);
	            if (damagedEffect) couldGetMessedUp = true;
	        }
	
			if(!couldGetMessedUp && collisionEffect && !ignoreNextCollision && CanPlayEffect()) {
	            if (collision.relativeVelocity.magnitude > COLLISION_EFFECT_VELOCITY_THRESHOLD) {
					if(otherObstacle) otherObstacle.IgnoreNextCollision();
	                collisionEffect.Instantiate(transform);
	                lastEffect = DateTime.Now;
	            }
	        }
	
	        // Reset after every collision, so a skip request covers only the next contact.
	        ignoreNextCollision = false;
		}
    }
	
	public virtual int Points() {
		return initialhitpoints;
	}
	
	public bool IsAlive() {
		return visability == Visability.shown;
	}
	
	public virtual void Attack(Obstacle other) {
        if (attackEffect != null) {
            attackEffect.Instantiate(transform);
        }
		if(OnAttack != null) OnAttack(this, other);
    }
	
	public virtual bool BlockAI() {
		return isIndestructible;
	}
	
	/// <summary>
	/// A Soldier's shield reduces the damage first. Zero damage or an indestructible target returns
	/// before any effect, event or change to hit points.
	/// </summary>
	public void Damage(int dam, Obstacle damager) {
		if(this is Soldier) {
			dam = ((Soldier)this).Shield.ComputeDamageAfterProtection(dam);
		}
		
		if(dam == 0 || isIndestructible) return;
		
		// Effects are chosen here only when the damager is missing or has no attackEffect, because
		// an attacker plays its own effect.
		if(!damager || !damager.attackEffect) {
			if(damager == this && collisionEffect) {
				if(CanPlayEffect()) {
					collisionEffect.Instantiate(transform);
					lastEffect = DateTime.Now;
				}
			} else {
				bool effectPlayed = false;
				// A Soldier damager that has soldier-specific effects skips the generic damaged
				// effect and uses one of them instead.
				if(!(damager is Soldier) || damagedBySoldierEffects.Length == 0) {
					if(damagedEffect && dam >= DAMAGED_EFFECT_MIN_DAMAGE) {
						damagedEffect.Instantiate(transform);
						effectPlayed = true;
					}
				}
				if(!effectPlayed && damagedBySoldierEffects.Length > 0 && dam >= DAMAGED_EFFECT_MIN_DAMAGE) {
					// The integer Random.Range excludes its upper bound, so any array index can be
					// chosen.
					damagedBySoldierEffects[UnityEngine.Random.Range(0, damagedBySoldierEffects.Length)].Instantiate(transform);
				}
			}
		}
		
		// Hit points may drop below zero here; Die then sets them to zero.
		hitpoints -= dam;
		if(dam > DAMAGED_EFFECT_MIN_DAMAGE) timeLeftColoredRed = timeColoredAfterHit;
		
		UpdateMaterial();
		if(OnDamage != null) OnDamage(this, damager, hitpoints);

        if (hitpoints <= 0) Die(damager);
	}

    public void Heal(int amount, Obstacle healer) {
        // Healing is capped at the maximum: with a maximum of 10, 8 hit points healed by 5 gives
        // 10.
        if (hitpoints + amount > initialhitpoints) hitpoints = initialhitpoints;
        else hitpoints += amount;

        UpdateMaterial();
		if(OnHeal != null) OnHeal(this, hitpoints);
    }

	public void Die(Obstacle damager) {
        hitpoints = 0;
        if (deathEffect != null) {
            deathEffect.Instantiate(transform);
        }
        Hide();
		// OnDie fires after Hide, so listeners already see the object as not alive.
		if(OnDie != null) OnDie(this, damager);
    }
	
	public void Revive() {
        Show();
        // Show refreshes the material with the old hit points; it is refreshed again here after
        // the reset.
        hitpoints = initialhitpoints;
        UpdateMaterial();
        if (spawnEffect != null) {
            spawnEffect.Instantiate(transform);
        }
		if(OnRevive != null) OnRevive(this);
    }
	
	public void Revive(Vector3 position) {
        transform.position = position;
        Revive();
    }

    public void Revive(Vector3 position, Quaternion rotation) {
        transform.rotation = rotation;
        Revive(position);
    }
	
	public void Hide() {
		visability = Visability.hidden;
        if (rigidbody2D) rigidbody2D.isKinematic = true;
		 if (collider2D) collider2D.enabled = false;
        if (collider) collider.enabled = false;
        // Pushes the object to z 1000, away from the play plane; Show brings it back to z 0.
        transform.position = new Vector3(transform.position.x, transform.position.y, 1000);
		if(OnHide != null) OnHide(this);
    }

    public void Show() {
		visability = Visability.shown;
        transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        if (collider2D) collider2D.enabled = true;
        if (collider) collider.enabled = true;
        if (rigidbody2D) rigidbody2D.isKinematic = kin;
        UpdateMaterial();
		if(OnShow != null) OnShow(this);
    }
	
	/// <summary>
	/// Order is visibility, hit points, x, y, z rotation, sync id; ReadSyncData reads the same six
	/// fields in this order. Numbers are written and read in the invariant culture, the same on every device.
	/// </summary>
	public virtual List<string> GetSyncData() {
        List<string> ret = new List<string>();

        ret.Add(Enum.GetName(typeof(Visability), visability));
        ret.Add(hitpoints.ToString());
        ret.Add(transform.position.x.ToString(CultureInfo.InvariantCulture));
        ret.Add(transform.position.y.ToString(CultureInfo.InvariantCulture));
        ret.Add(transform.rotation.eulerAngles.z.ToString(CultureInfo.InvariantCulture));
		ret.Add(syncID);
		
		return ret;
	}
	
	/// <summary>
	/// Returns the index just past this obstacle's six fields, so the caller can read the next
	/// obstacle from the same list. A malformed field makes the parse calls throw.
	/// </summary>
	public virtual int ReadSyncData(List<string> data, int index) {
        // An obstacle sent as "invalid" keeps its state, and its six fields are skipped.
        if (data[index].Equals("invalid")) {
            Debug.LogError("Object " + name + " received \"invalid\" instead of visability");
            return index+6;
        }

        Visability vis = (Visability)Enum.Parse(typeof(Visability), data[index]);
        hitpoints = int.Parse(data[index + 1]);
        // Position is read as x and y only; the local z is kept, since z shows whether the object
        // is hidden.
        transform.position = new Vector3(float.Parse(data[index + 2], CultureInfo.InvariantCulture), float.Parse(data[index + 3], CultureInfo.InvariantCulture), transform.position.z);
        transform.rotation = Quaternion.Euler(0, 0, float.Parse(data[index + 4], CultureInfo.InvariantCulture));

        UpdateMaterial();

        // Show or Hide is called only on a change of state, so their events fire only on real
        // transitions.
        if (vis == Visability.shown && visability == Visability.hidden) { Show(); }
        if (vis == Visability.hidden && visability == Visability.shown) { Hide(); }

        GameObjectManager.SetAsleep(gameObject);

        // A mismatched id is only logged, and the received state has already been applied.
        if (!syncID.Equals(data[index + 5])) {
            Debug.LogError("Syncing with wrong item! id1=" + syncID + " origin-syncID=" + data[index + 5]);
        }

        return index + 6;
	}

	/// <summary>
	/// Sets the layer on the object and every descendant, depth first. A null object does nothing.
	/// </summary>
	public static void SetLayerRecursively(GameObject obj, int newLayer)
	{
	    if (null == obj)
	    {
	        return;
	    }
	    
	    obj.layer = newLayer;
	    
	    foreach (Transform child in obj.transform)
	    {
	        if (null == child)
	        {
	            continue;
	        }
	        SetLayerRecursively(child.gameObject, newLayer);
	    }
	}
	
	private bool CanPlayEffect() {
		return (DateTime.Now - lastEffect).TotalSeconds >= TIME_BETWEEN_EFFECTS;
    }
	
	private void IgnoreNextCollision() {
        lastEffect = DateTime.Now;
        ignoreNextCollision = true;
    }
	
	private void RestoreColor() {
		if(defaultColors != null) {
			for(int i=0; i<defaultColors.Length; i++)
				colorableRenderer[i].material.color = defaultColors[i];
		}
		isColored = false;
	}
	
	private void SetColor(Color newColor) {
		// Original colors are saved only on the first tint, so repeated tinting does not save red
		// as the original.
		if(!isColored) {
			defaultColors = new Color[colorableRenderer.Count];
			for(int i=0; i<colorableRenderer.Count; i++)
				defaultColors[i] = colorableRenderer[i].material.color;
		}
		for(int i=0; i<colorableRenderer.Count; i++)
			colorableRenderer[i].material.color = newColor;
		isColored = true;
	}
	
	private void UpdateMaterial() {
        // Objects with a maximum of 1 hit point or less keep their material. With a maximum of 10,
        // 9 hit points gives full, 8 or 5 gives medium, and 4 gives low.
        if (initialhitpoints > 1) {
            float percentage = 100*(float)hitpoints/(float)initialhitpoints;
            Material newMat;
			if (percentage > 80) {
                newMat = fullLifeMat;
            } else if (percentage > 40) {
                newMat = mediumLifeMat;
            } else {
                newMat = lowLifeMat;
            }
            if (newMat != null) {
                renderer.material = newMat;
                // GetComponentsInChildren also returns the root's own renderer.
                foreach (Renderer meshRend in GetComponentsInChildren<Renderer>()) {
                    meshRend.material = newMat;
                }
                // The new material has no tint yet; a flash still running is put on it below.
                isColored = false;
            }
        }
		
		// The tint follows the timer: a new material gets the red tint again, and an expired timer
		// restores the saved colors.
		if(timeLeftColoredRed > 0 && !isColored) SetColor(colorDamaged);
		else if(timeLeftColoredRed <= 0 && isColored) RestoreColor();
	}
}
