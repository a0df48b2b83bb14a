/*
 * Abstract shield item whose subclasses compute the damage left after blocking.
 */
using UnityEngine;

public abstract class Shield : Item
{
	public abstract int ComputeDamageAfterProtection(int Damage);
}
