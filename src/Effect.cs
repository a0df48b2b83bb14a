using UnityEngine;

/// <summary>
/// An effect (particles, sound, notification) kept as a template; Instantiate spawns a copy of it at a place.
/// </summary>
public class Effect : MonoBehaviour {

	public GameObject Instantiate(Transform place)
	{
		return Instantiate(place.position, place.rotation);
	}

	public GameObject Instantiate(Vector3 position, Quaternion rotation)
	{
		return (GameObject)Object.Instantiate(gameObject, position, rotation);
	}
}
