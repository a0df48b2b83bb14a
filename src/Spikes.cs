/*
 * Attacking deals damage to the other obstacle, and BlockAI always returns true.
 */
using UnityEngine;

public class Spikes : Obstacle {

    public int damage;
    
	public override void Attack(Obstacle other) {
		base.Attack(other);

        other.Damage(damage, this);
	}

    public override bool BlockAI() {
        return true;
    }
}
