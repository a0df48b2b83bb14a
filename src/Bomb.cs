/*
 * A zero-point SpawnChanceObstacle that outlines a black wire sphere of radius 7 in the editor.
 */
using UnityEngine;

public class Bomb : SpawnChanceObstacle
{
    public override int Points()
    {
        return 0;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.black;
        Gizmos.DrawWireSphere(transform.position, 7.0f);
    }
}
