/*
 * Moves this object so that its screen position sits against the left, right, top or bottom edge
 * of the camera's view, or stays where it is, plus a pixel offset. It aligns once at Start and
 * again every frame while interactiveMode is set.
 */
using UnityEngine;

public class Aligner : MonoBehaviour {
	
	public enum XA {None, Left, Right};
	public enum YA {None, Top, Bottom};
	
	public Camera cam;
	public float XOffset, YOffset;  
	public XA XAlign;
	public YA YAlign;

	public bool interactiveMode = false;
	
	void Start()
	{
		Align();
	}
	
	void Update()
	{
		if (interactiveMode)
		{
			Align();
		}
	}
	
	private void Align()
	{
		if(!cam.orthographic)
		{
			Debug.LogWarning("Align.Start() WARNING -- Camera is not orthogonal");
		}
		
		// Offsets are in screen pixels. The z of screenPos keeps the depth from the camera, so the
		// conversion back below keeps the same distance.
		Vector3 screenPos = cam.WorldToScreenPoint(transform.localPosition);
		
		switch(XAlign)
		{
		case XA.None:
			// With None the offset is added to the current screen position, so in interactive mode
			// a nonzero offset moves the object a little further on every frame.
			screenPos.x = screenPos.x + XOffset;
			break;
		case XA.Left:
			screenPos.x = 0 + XOffset;
			break;
		case XA.Right:
			// Example: Right with XOffset -20 on an 800-pixel-wide screen gives x = 780.
			screenPos.x = Screen.width + XOffset;
			break;
		}
		
		switch(YAlign)
		{
		case YA.None:
			screenPos.y = screenPos.y + YOffset;
			break;
		case YA.Bottom:
			screenPos.y = 0 + YOffset;
			break;
		case YA.Top:
			screenPos.y = Screen.height + YOffset;
			break;
		}
		
		transform.localPosition = cam.ScreenToWorldPoint(screenPos);
	}
}
