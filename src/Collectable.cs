/*
 * Base for pickups a soldier picks up on contact. Start makes the collider solid, runs the
 * subclass Initialize hook and then hides the object unless a random roll passes spawnChance.
 * Attack plays collectEffect, hides the object and hands the soldier to the subclass Collect.
 */
using UnityEngine;

public abstract class Collectable : Obstacle
{
    public Effect collectEffect;
    public abstract void Collect(Soldier collector);

    public float spawnChance = 0.1f;

    public override void Start()
    {
        base.Start();
        collider2D.isTrigger = false;
        Initialize();

        // With spawnChance 0.1, a roll of 0.35 hides the object, so about one in ten collectables
        // stay visible.
        if (Random.Range(0.0f, 1.0f) > spawnChance)
        {
            Hide();
        }
    }

    public override void Attack(Obstacle other)
    {
        base.Attack(other);
        Soldier soldier = other.GetComponent<Soldier>();
        if (soldier != null)
        {
            collectEffect.Instantiate(transform);
            Hide();
            Collect(soldier);
        }
    }

    public bool IsCollected()
    {
        return !IsAlive();
    }

    protected virtual void Initialize() { }

}
