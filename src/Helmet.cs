/*
 * Abstract helmet item with a position offset and a damage-reduction hook.
 */
using UnityEngine;

public abstract class Helmet : Item
{
	public Vector3 offset;
	public abstract int ComputeDamageAfterProtection(int Damage);
}
