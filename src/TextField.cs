/*
 * A text input fed by the platform's on-screen keyboard. Setting Inserting to true clears or seeds
 * the buffer, lets one focus loss pass without quitting, and opens the keyboard. Each Update then
 * rebuilds the buffer from the keyboard's text, filtered by allowed characters and maxChar, and
 * redraws it with a blinking cursor. The keyboard reporting done, a newline, or Inserting set to
 * false ends input and raises onInputCompleted, while a keyboard cancel raises onInputChanceled
 * instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class TextField : MonoBehaviour
{
	public string allowedChars;
	public string[] cursors;
	public string[] forbiddenNames;
	public string startString = string.Empty;
	public bool clearOnStartInput = true;
	public bool showCursor = true;
	public int minChar = 3;
	public int maxChar = 12;
	public float cursorBlinkTime = 0.5f;

	public AudioClip typeSound;
	public AudioClip denySound;
	public AudioClip confirmSound;

	public TextMesh textMesh;

	/// <summary>
	/// Both events pass the raising field and its buffer text at that moment.
	/// </summary>
	public delegate void InputCompletedHandler(TextField inf, string text);
	public event InputCompletedHandler onInputCompleted;
	public event InputCompletedHandler onInputChanceled;

	private bool inserting;
	public bool Inserting
	{
		get{ return inserting; }
		set {
			inserting = value;
			if (inserting)
			{
				if (clearOnStartInput)
				{
					builder.Remove(0, builder.Length);
				}
				else
				{
					textMesh.text = startString;
					builder = new StringBuilder(startString);
				}
				// Opening the keyboard can take focus from the app; without this call
				// QuitOnLoseFocus would quit it.
				QuitOnLoseFocus.AllowOneLoseFocusWithoutQuit();
				keyboard = TouchScreenKeyboard.Open(startString);
			}
			else
			{
				// Setting this to false always raises onInputCompleted, including from a toggle
				// click and not only when the keyboard reports done.
				textMesh.text = builder.ToString();
				if (onInputCompleted != null)
				{
					onInputCompleted(this, builder.ToString());
				}
			}
		}
	}

	private List<char> listOfAllowedChars;
	private List<string> listOfForbiddenNames;

	public void StartInput()
	{
		Inserting = true;
	}

	public void EndInput()
	{
		Inserting = false;
	}

	public string GetValue()
	{
		return builder.ToString();
	}

	public bool IsValueValid()
	{
		// With minChar 3 and maxChar 12, "ab" fails on length, while "abc" passes unless it equals
		// startString or is a forbidden name.
		return (builder.ToString() != startString && builder.Length >= minChar && builder.Length <= maxChar && !listOfForbiddenNames.Contains(builder.ToString()));
	}

	public void DeleteText()
	{
		builder.Remove(0, builder.Length);
		textMesh.text = string.Empty;

		if(keyboard != null)
			keyboard.text = string.Empty;
	}

	private StringBuilder builder = new StringBuilder();
	private float elapsedTime = 0;
	private int cursorIndex = 0;

	private void Awake()
	{
		listOfAllowedChars = new List<char>();
		for (int i = 0; i < allowedChars.Length; i++)
		{
			listOfAllowedChars.Add(allowedChars[i]);
		}
		listOfForbiddenNames = new List<string>();
		for (int i = 0; i < forbiddenNames.Length; i++)
		{
			listOfForbiddenNames.Add(forbiddenNames[i]);
		}
	}

	private TouchScreenKeyboard keyboard;

	private void Update()
	{
		if (Inserting)
		{
			string txt = keyboard.text;
			// Unchanged text (the start string, nothing kept yet) only checks for done or cancel;
			// cancel writes the field directly so completion is not raised.
			if(txt.Equals(startString) && builder.Length == 0)
			{
				if (keyboard.done) {
					keyboard = null;
					Inserting = false;
				} else if (keyboard.wasCanceled) {
					keyboard = null;
					inserting = false;
					if (onInputChanceled != null) {
						onInputChanceled(this, builder.ToString());
					}
				}
				return;
			}

			// The buffer is rebuilt from the full keyboard text each frame, so rejected characters
			// never enter it; the keyboard text is overwritten with the buffer further down.
			builder.Remove(0, builder.Length);
			foreach (char c in txt)
			{
				if (c == "\b"[0]) // backspace
				{
					if (builder.Length > 0)
					{
						builder.Remove(builder.Length - 1, 1);
						if (typeSound)
						{
							AudioSource.PlayClipAtPoint(typeSound, Vector3.zero);
						}
					}
					else
					{
						if (denySound)
						{
							AudioSource.PlayClipAtPoint(denySound, Vector3.zero);
						}
					}
				}
				else if (c == "\n"[0] || c == "\r"[0]) // submit
				{
					// A newline submits right away and closes the keyboard; later characters are dropped.
					keyboard.active = false;
					keyboard = null;
					Inserting = false;
					if (confirmSound)
					{
						AudioSource.PlayClipAtPoint(confirmSound, Vector3.zero);
					}
					return;
				}
				else if (builder.Length < maxChar || maxChar < 1)
				{
					// An empty allowed list accepts every character, and the enclosing check
					// treats a maxChar below 1 as no length limit.
					if (listOfAllowedChars.Contains(c) || listOfAllowedChars.Count == 0)
					{
						builder.Append(c);
					}
					else
					{
						if (denySound)
						{
							AudioSource.PlayClipAtPoint(denySound, Vector3.zero);
						}
					}
				}
				else
				{
					if (denySound)
					{
						AudioSource.PlayClipAtPoint(denySound, Vector3.zero);
					}
				}
			}

			if (showCursor)
			{
				elapsedTime += Time.deltaTime;
				if (elapsedTime > cursorBlinkTime)
				{
					elapsedTime = 0;
					cursorIndex++;
					// Cursor frames cycle 0, 1, 0 and so on with 2 frames, advancing once elapsed
					// time passes cursorBlinkTime.
					if (cursorIndex > cursors.Length - 1)
					{
						cursorIndex = 0;
					}
				}
				textMesh.text = builder.ToString() + cursors[cursorIndex];
			}
			else
			{
				textMesh.text = builder.ToString();
			}
		}
		if (keyboard != null)
		{
			if (keyboard.done)
			{
				keyboard = null;
				Inserting = false;
			}
			else if (keyboard.wasCanceled)
			{
				keyboard = null;
				inserting = false;
				if (onInputChanceled != null)
				{
					onInputChanceled(this, builder.ToString());
				}
			}
			else
			{
				// While inserting, the text and its cursor were written above.
				if (!inserting)
					textMesh.text = builder.ToString();
				// Writing the filtered buffer back keeps the keyboard's text in step with what was
				// accepted.
				keyboard.text = builder.ToString();
			}
		}
	}
}
