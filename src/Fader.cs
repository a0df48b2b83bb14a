/*
 * Fades a full-screen GUITexture to black or to clear. Black and Clear set the target state and
 * re-enable the component so that Update runs. Update disables the component again once the fade
 * passes its alpha threshold, or at once for the resting states.
 */
using UnityEngine;

public class Fader : MonoBehaviour {
	
	public FaderState state;
	
	public bool setStateAtBeginning = false;
	
	public float showSpeed = 1f;
	public float hideSpeed = 1f;
	
	void Awake()
	{
		// Sized to the screen as it is at Awake, so later resolution changes are not followed.
		guiTexture.pixelInset = new Rect(0,0,Screen.width,Screen.height);
		guiTexture.color = Color.black;
		
		if(setStateAtBeginning)
		{
		// Without setStateAtBeginning the overlay starts black whatever the state is.
		switch(state)
			{
			case FaderState.hide:
				guiTexture.color = Color.clear;
				break;
			case FaderState.show:
				guiTexture.color = Color.black;
				break;
			case FaderState.visible:
				guiTexture.color = Color.black;
				break;
			case FaderState.invisible:
				guiTexture.color = Color.clear;
				break;
			}
		}
	}
	
	public void Black()
	{ 
		state = FaderState.show;
		enabled = true;
	}
	
	public void Clear()
	{
		state = FaderState.hide;
		enabled = true;
	}
	
	void Update()
	{
		switch(state)
		{
		case FaderState.hide:
			// Lerping by speed times deltaTime closes a fraction of the remaining gap each frame.
			// Example: speed 1 at 60 fps closes about 1.7% per frame, so alpha slows as it nears 0
			// and stops at 0.05.
			guiTexture.color = Color.Lerp(guiTexture.color, Color.clear, hideSpeed * Time.deltaTime);
			if(guiTexture.color.a <= 0.05f)
			{
				state = FaderState.visible;
				enabled = false;
				// A hide fade ends in state visible with the texture turned off, and a show fade
				// ends in state invisible with the texture still showing black.
				guiTexture.enabled = false;
			}
			break;
		case FaderState.show:
			guiTexture.enabled = true;
			guiTexture.color = Color.Lerp(guiTexture.color, Color.black, showSpeed * Time.deltaTime);
			if(guiTexture.color.a >= 0.95f)
			{
				state = FaderState.invisible;
				enabled = false;
			}
			break;
			
		case FaderState.visible:
			enabled = false;
			break;
			
		case FaderState.invisible:
			guiTexture.enabled = false;
			enabled = false;
			break;
		}
	}
}
