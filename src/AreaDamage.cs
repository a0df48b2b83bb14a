/*
 * On Start, applies a one-time blast to every living obstacle closer than ExplosionRadius. Damage
 * and push force both fall off linearly with distance from this object.
 */
using UnityEngine;

public class AreaDamage : MonoBehaviour
{
    public float ExplosionRadius;
    public float Damage;
    public float ExplosionForce;

	// Use this for initialization
	void Start ()
	{
	    foreach (var obstacle in GameObjectManager.Instance.obstacles)
	    {
            if (obstacle.IsAlive())
            {
                float distance = ((Vector2)this.transform.position - (Vector2)obstacle.transform.position).magnitude;
                if (distance < ExplosionRadius)
                {
                    // Example: with Damage 100, radius 10 and distance 4, this gives 100 - 40 =
                    // 60, and the int cast truncates fractions.
                    int effectiveDamage = (int) (Damage - distance*Damage/ExplosionRadius);
                    obstacle.Damage(effectiveDamage, null);
                    Vector2 direction = obstacle.transform.position - this.transform.position;
                    direction.Normalize();
                    // The force uses the same linear falloff, truncated to an int, and scales the
                    // unit direction away from the blast.
                    direction *= (int) (ExplosionForce - distance*ExplosionForce/ExplosionRadius);
                    obstacle.rigidbody2D.AddForce(direction);
                }
            }
            
	    }
    }
}
