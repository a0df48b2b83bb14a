/*
 * Boots that multiply speed by a fixed factor, shown for example as "1.5x".
 */
using UnityEngine;

public class SimpleBoots : Boots
{
	public float speedMultiplier;

	public override float ComputeSpeedAfterBonus(float speed)
	{
		return speed * speedMultiplier;
	}

	public override string EffectValueText()
	{
		return speedMultiplier.ToString() + "x";
	}
}
