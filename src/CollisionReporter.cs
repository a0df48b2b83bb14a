/*
 * Logs the names of both objects when a 2D collision on this object begins, continues on each
 * physics step, or ends. It changes no state.
 */
using UnityEngine;

public class CollisionReporter : MonoBehaviour
{
    public void OnCollisionEnter2D(Collision2D collision)
    {
        Debug.Log("CollisionEnter between " + this.name + " and " + collision.collider.name);
    }

    public void OnCollisionStay2D(Collision2D collision)
    {
        Debug.Log("CollisionStay between " + this.name + " and " + collision.collider.name);
    }

    public void OnCollisionExit2D(Collision2D collision)
    {
        Debug.Log("CollisionExit between " + this.name + " and " + collision.collider.name);
    }
}
