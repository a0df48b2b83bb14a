/*
 * A hazard that deals its damage value to every obstacle it attacks and reports false from
 * BlockAI.
 */
using UnityEngine;

[AddComponentMenu("Hazards/Fire")]
public class Fire : Obstacle
{
    public int damage;

    public override void Attack(Obstacle other)
    {
        base.Attack(other);
        other.Damage(damage, this);
    }

    public override bool BlockAI()
    {
        return false;
    }

}
