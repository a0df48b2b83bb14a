/*
 * Collects a line of text from the on-screen touch keyboard. ProcessTouchKeyboardInput must be run
 * as a coroutine: it opens the keyboard, trims input to maxLineLength each frame, and when the
 * user is done stores the text, shows it on the TextMesh and raises InputCompleted. IsValid and
 * GetValue then read the stored text.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class InputField : MonoBehaviour {

	public AudioClip typeSound;
	public AudioClip denySound;
	public AudioClip confirmSound;
	public TextMesh textMesh;
	
	public int minLineLength;
	public int maxLineLength;

	public float cursorBlinkTime = 0.5f;
	public string[] cursors;

	public delegate void InputCompletedHandler(InputField inf, string text);
	
	public static event InputCompletedHandler InputCompleted;
	
	/// <summary>
	/// Static, so every field shares one keyboard, and opening it from any field first deactivates
	/// the previous one.
	/// </summary>
	static TouchScreenKeyboard _touchKeyboard = null;

	StringBuilder stringBuilder = new StringBuilder();
	float elapsedTime = 0;
	int cursorIndex = 0;
	
	public System.Collections.IEnumerator ProcessTouchKeyboardInput()
	{
		if(_touchKeyboard != null)
		{
			_touchKeyboard.active = false;
		}

		// let system keyboard appear without quitting
		QuitOnLoseFocus.AllowOneLoseFocusWithoutQuit();
		_touchKeyboard = TouchScreenKeyboard.Open(string.Empty);
		
		bool done = false;
		
		while (!done)
		{
			if (_touchKeyboard.text.Length > maxLineLength)
			{
				// Example: with maxLineLength 10, a 12-character entry is cut to its first 10
				// characters and the deny sound plays.
				_touchKeyboard.text = _touchKeyboard.text.Substring(0, maxLineLength);

				if (denySound)
				{
					AudioSource.PlayClipAtPoint (denySound, Vector3.zero);
				}
			}


			if (_touchKeyboard.done)
			{
				string text           = _touchKeyboard.text;

                // Empty input does not raise the event but still replaces the stored text below.
                if (text.Length > 0 && InputCompleted != null){
					InputCompleted(this, text);
				}
				// Update display string with TouchScreenKeyboard result.
				stringBuilder.Remove(0, stringBuilder.Length);
				stringBuilder.Append(text);
				textMesh.text = text;
				done                  = true;
			}
			
			yield return null;
		}
	}

	public bool IsValid()
	{
		// Both bounds are inclusive, so with min 3 and max 10, lengths from 3 to 10 pass.
		return (stringBuilder.Length >= minLineLength && stringBuilder.Length <= maxLineLength);
	}

	public string GetValue()
	{
		return stringBuilder.ToString ();
	}
}
