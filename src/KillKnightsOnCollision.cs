/*
 * Destroys each colliding object that carries a Soldier component.
 */
using UnityEngine;

public class KillKnightsOnCollision : MonoBehaviour 
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.GetComponent<Soldier>())
            Destroy(collision.gameObject);
    }
}
