/*
 * Weapon that heals only soldier targets by healAmount, spawning its heal effect at the weapon's
 * own transform.
 */
using UnityEngine;

public class HealWeapon : Weapon
{
	public int healAmount;
	public Effect healEffect;

	public override void Use(Soldier usingSoldier, Obstacle otherObstacle)
	{
		if (otherObstacle is Soldier)
		{
			otherObstacle.Heal(healAmount, usingSoldier);
			healEffect.Instantiate(this.transform);
		}
	}

	public override string EffectValueText()
	{
		return "-" + healAmount.ToString();
	}
}
