/*
 * A breakable obstacle that, when it dies, either explodes or scatters its hidden gems. The choice
 * is made once at Start, with probability explosionChance of exploding. The choice is appended to
 * the obstacle's sync data and read back, so a synced copy behaves the same. It inherits the
 * random spawn check and awards no points.
 */
using UnityEngine;
using System.Collections.Generic;

public class Vase : SpawnChanceObstacle {

    public Coin[] gems;
    public Effect explosion;
    public float explosionChance;

    bool explode;

    public override void Start() {
        base.Start();

        explode = (Random.Range(0f, 1f) < explosionChance);

        foreach (Coin gem in gems) {
            gem.Hide();
        }

        OnDie += Trigger;
    }

    /// <summary>
    /// Reads the base fields first, then this class's single flag at the returned index, and
    /// returns the next index. The order must match GetSyncData.
    /// </summary>
    public override int ReadSyncData(List<string> data, int index) {
        index = base.ReadSyncData(data, index);

        explode = bool.Parse(data[index]);

        if (!explode) {
            foreach (Coin gem in gems) {
                gem.Hide();
            }
        }

        return index + 1;
    }

    public override List<string> GetSyncData() {
        List<string> data = base.GetSyncData();

        data.Add(explode.ToString());

        return data;
    }

    public override int Points() {
        return 0;
    }
    
    void Trigger(Obstacle damaged, Obstacle damager) {
        if (explode) {
            explosion.Instantiate(transform);
        } else {
            foreach (Coin gem in gems) {
                // Each gem lands at a random point within one unit of the vase. Casting through
                // Vector2 drops z to 0.
                gem.transform.position = (Vector3)((Vector2)transform.position + Random.insideUnitCircle);
                gem.Show();
            }
        }
    }

    void OnDrawGizmos() {
        Gizmos.DrawWireSphere(transform.position, 1);
    }
}
