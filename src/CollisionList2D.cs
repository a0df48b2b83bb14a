/*
 * Keeps a list of the GameObjects whose colliders are touching this object's 2D collider. It adds
 * on collision enter, removes on exit, and reports membership, a count and a snapshot array.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollisionList2D : MonoBehaviour {

	// checks wheter the platform collides with a specific physical object
	
	private List<GameObject> colliding = new List<GameObject>();
	
	public bool IsCollidingWith(GameObject g)
	{
		return colliding.Contains(g);
	}
	
	public bool Contains(GameObject g)
	{
		return colliding.Contains(g);
	}
	
	public int CountCollisions()
	{
		return colliding.Count;
	}
	
	public GameObject[] GetCollidingObjects()
	{
		return colliding.ToArray();
	}
	
	void OnCollisionEnter2D(Collision2D col) 
	{
		
		// Duplicates are kept: an object touching through two colliders is listed twice, and each
		// exit removes one entry.
		colliding.Add(col.collider.gameObject);
	}
	
	void OnCollisionExit2D(Collision2D col)
	{
		
		colliding.Remove(col.collider.gameObject);
	}
	
}
