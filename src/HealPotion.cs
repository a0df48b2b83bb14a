/*
 * A zero-point pickup that heals an attacking Soldier by healAmount and then hides; other
 * obstacles are ignored.
 */
using UnityEngine;

[AddComponentMenu("Pickups/HealPotion")]
public class HealPotion : SpawnChanceObstacle
{
    public int healAmount;

    public override void Attack(Obstacle other)
    {
        if (other is Soldier)
        {
            base.Attack(other);
            other.Heal(healAmount, this);
            Hide();

        }
    }

    public override int Points()
    {
        return 0;
    }
}
