/*
 * A pickup that only reacts to soldiers: it runs the base attack, credits gems to the player's or
 * enemy's total depending on whose soldier touched it, then hides.
 */
using UnityEngine;

[AddComponentMenu("Pickups/Coin")]
public class Coin : SpawnChanceObstacle
{
    public int gems;

    public override void Attack(Obstacle other)
    {
        // Obstacles that are not soldiers are ignored entirely, including the base Attack.
        if (other is Soldier)
        {
            base.Attack(other);
            if (GameLogic.Instance.IsSoldierLocalPlayersSoldier(((Soldier)other)))
            {
                GameLogic.PlayerGems += gems;
            }
            else
            {
                GameLogic.EnemyGems += gems;
            }
            Hide();
        }
    }
}
