/*
 * Debug overlay that survives scene loads. It shows the stored launch URL and has buttons that log
 * whether SMS is available or whether given app identifiers are installed, using
 * AppInstallationChecker.
 */
using UnityEngine;

public class CustomUrlSchemeAndroidTest : MonoBehaviour {

	void Start()
	{
		DontDestroyOnLoad(gameObject);
	}

	void OnGUI()
	{
		GUI.TextField(new Rect(0, 0, 50, 30), "URL:");
		// Shows an empty field unless IsURLSet reports a stored URL.
		GUI.TextField(new Rect(50, 0, Screen.width-50, 30), CustomUrlSchemeAndroid.IsURLSet () == true ? CustomUrlSchemeAndroid.GetLaunchedUrl() : string.Empty);

		if( GUI.Button(new Rect(0,30, 500,50), "Check SMS") )
		{
			// Results only go to the log, not to the overlay.
			Debug.Log("Sms available: " + AppInstallationChecker.IsSMSAvailable());
		}

		if( GUI.Button(new Rect(0,80, 500,50), "Check Whatsapp") )
		{
			Debug.Log("Whatsapp installed: " + AppInstallationChecker.IsInstalled("net.whatsapp.WhatsApp"));
		}

		if( GUI.Button(new Rect(0,130, 500,50), "Check Knightflight") )
		{
			Debug.Log("Knightflight installed: " + AppInstallationChecker.IsInstalled("com.galdavel.knights"));
		}

		if( GUI.Button(new Rect(0,230, 500,50), "Check Googlemail") )
		{
			Debug.Log("GMail installed: " + AppInstallationChecker.IsInstalled("com.google.Gmail"));
		}
	}

}
