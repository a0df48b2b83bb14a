/*
 * Scrolls a TextMesh's text as a marquee: Awake captures the mesh's text and starts a repeating
 * CycleText. Each cycle moves the start one character on, wrapping modulo the text length, and
 * shows shownCharacters characters, taking the remainder from the text's beginning when the window
 * runs past the end. Text no longer than shownCharacters is never changed.
 */
using UnityEngine;

public class Scrolltext2 : MonoBehaviour
{
	private string text;
	private TextMesh textMesh;
	private int startIndex = 0;
	public float scrolltime = 0.5f;
	public int shownCharacters = 10;

	private bool scrollingEnabled = true;
	public bool ScrollingEnabled
	{
		get
		{
			return scrollingEnabled;
		}
		set
		{
			scrollingEnabled = value;
			if (value)
			{
				// Repeats every scrolltime seconds after an initial scrolltime delay; a repeat already
				// running is cancelled first, so there is only ever one.
				CancelInvoke("CycleText");
				InvokeRepeating("CycleText", scrolltime, scrolltime);
			}
			else
			{
				CancelInvoke("CycleText");
			}
		}
	}

	private int StartIndex
	{
		get
		{
			return startIndex;
		}
		set
		{
			startIndex = value;
			startIndex %= text.Length;
		}
	}

	private void CycleText()
	{
		if (text.Length > shownCharacters)
		{
			if (shownCharacters > text.Length)
			{
				shownCharacters = text.Length;
			}
			StartIndex++;
			if (StartIndex + shownCharacters <= text.Length)
			{
				textMesh.text = text.Substring(StartIndex, shownCharacters);
			}
			else
			{
				// Example: with text "ABCDEFGHIJKL" (12 characters), shownCharacters 10 and
				// StartIndex 5, the tail is the 7 characters "FGHIJKL" and the head adds the 3
				// characters "ABC".
				string s = string.Empty;
				int tailLength = (text.Length - StartIndex);
				s = text.Substring(StartIndex, tailLength);
				int headLength = shownCharacters - tailLength;
				s += text.Substring(0, headLength);
				textMesh.text = s;
			}
		}
	}

	private void Awake()
	{
		textMesh = GetComponent<TextMesh>();
		if(!textMesh)
			Debug.LogError("Scrolltext2 '" + name + "' has no TextMesh");
		text = textMesh.text;
		ScrollingEnabled = true;
	}
}
