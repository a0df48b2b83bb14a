using UnityEngine;

public class Scrolltext : MonoBehaviour {
	public Vector3 delta = new Vector3(10f,0f,0f);
	private Vector3 origin;
	public bool scrollingEnabled = true;
		// Use this for initialization
	void Start () {
		origin = this.transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		if(scrollingEnabled){
			// Moves against delta at a frame-rate independent speed.
			this.transform.position = this.transform.position - delta * Time.deltaTime;
		}
	}
	/// <summary>
	/// Returns the text to the position captured in Start.
	/// </summary>
	public void Reset() {
		this.transform.position = origin;
	}
}
