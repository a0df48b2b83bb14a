/*
 * Abstract item type whose subclasses turn an input speed into a bonus-adjusted speed.
 */
using UnityEngine;

public abstract class Boots : Item
{
	public abstract float ComputeSpeedAfterBonus(float speed);
}
