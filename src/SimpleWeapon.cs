/*
 * Weapon that deals fixed damage to any attacked obstacle and plays its attack effect at the
 * target when one is set.
 */
using UnityEngine;

public class SimpleWeapon : Weapon
{
	public Effect attackEffect;
	public int damage;

	public override void Use(Soldier usingSoldier, Obstacle attackedObstacle)
	{
		attackedObstacle.Damage(damage, usingSoldier);
		if (attackEffect != null)
			attackEffect.Instantiate(attackedObstacle.transform);
	}

	public override string EffectValueText()
	{
		return damage.ToString();
	}
}
