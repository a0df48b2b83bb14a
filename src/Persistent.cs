/*
 * A base behaviour whose object survives scene loads; because Awake is virtual, an override must
 * call base to keep this.
 */
using UnityEngine;

public class Persistent : MonoBehaviour {

	public virtual void Awake()
    {
		DontDestroyOnLoad(gameObject);
	}
}
