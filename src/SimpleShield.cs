/*
 * Shield that scales damage by a multiplier; 0.75 turns 10 damage into 8 and displays as "25%".
 */
using UnityEngine;

public class SimpleShield : Shield
{
	public float damageMultiplier;

	public override int ComputeDamageAfterProtection(int Damage)
	{
		return Mathf.RoundToInt(Damage * damageMultiplier);
	}

	public override string EffectValueText()
	{
		return Mathf.RoundToInt(100 - (100 * damageMultiplier)).ToString() + "%";
	}
}
