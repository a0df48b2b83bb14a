/*
 * Quits the application whenever it loses focus, unless AllowOneLoseFocusWithoutQuit was called
 * first, which excuses only the next focus change. After every focus event the allowance resets,
 * except while ButtonRotation.IsFireTV holds, where it stays on. TextField calls the allowance
 * just before opening the on-screen keyboard.
 */
using UnityEngine;

/**
 * quits the App when focus is lost
 */
public class QuitOnLoseFocus : MonoBehaviour
{
	private const bool DISABLE_ON_FIRETV = true;

	public bool showDebugLog = false;

	private void Awake()
	{
		debug = showDebugLog;
		DontDestroyOnLoad(gameObject);
	}

	private static bool allowLoseFocus = false;

	public static bool debug = false;

	public static void AllowOneLoseFocusWithoutQuit()
	{
		if (debug)
		{
			Debug.Log("AllowOneLoseFocusWithoutQuit()");
		}
		allowLoseFocus = true;
	}

	private void OnApplicationFocus(bool visible)
	{
		if (debug)
		{
			Debug.Log("OnApplicationFocus(" + visible + ") allowed:" + allowLoseFocus);
		}
		if (!visible && !allowLoseFocus)
		{
			// Editor won't exit on Quit!
			// https://answers.unity.com/questions/1334765/applicationquit-in-editor-just-stops-play-mode.html
			Application.Quit();
		}
		allowLoseFocus = (false || (DISABLE_ON_FIRETV && ButtonRotation.IsFireTV));
	}
}
