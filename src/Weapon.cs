/*
 * Abstract item base for weapons, holding an attack animator and the Use hook.
 */
using UnityEngine;

public abstract class Weapon : Item
{
	public Animator attackAnimator;

	public abstract void Use(Soldier usingSoldier, Obstacle attackedObstacle);
}
