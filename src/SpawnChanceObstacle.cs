/*
 * Stays with probability spawnChance. At the default 0.1 it hides about nine times in ten.
 */
using UnityEngine;

public class SpawnChanceObstacle : Obstacle {
    
    public float spawnChance = 0.1f;

    protected override void Awake() {
        base.Awake();

        if (Random.Range(0f, 1f) > spawnChance) {
            Hide();
        }
    }
}
