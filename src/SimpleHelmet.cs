/*
 * Helmet that subtracts flat protection from damage and clamps at zero, so 5 damage against
 * protection 8 gives 0.
 */
using UnityEngine;

public class SimpleHelmet : Helmet
{
	public int damageProtection;
	
	public override int ComputeDamageAfterProtection(int Damage)
	{
		int dmg = Damage - damageProtection;
		return (dmg < 0) ? 0 : dmg;
	}

	public override string EffectValueText()
	{
		return damageProtection.ToString();
	}
}
