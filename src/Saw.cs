/*
 * Deals its set damage to anything it attacks and never blocks AI.
 */
using UnityEngine;

public class Saw : SpawnChanceObstacle {
	
    public int damage;
	
	public override void Attack(Obstacle other) {
		base.Attack(other);
		other.Damage(this.damage, this);
	}

	public override bool BlockAI() {
		return false;
	}
}
