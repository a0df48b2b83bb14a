/*
 * Single component that starts the Android plugin on its first Start and starts it again whenever
 * the app regains focus. The launch URL and its parts are read from PlayerPrefs through static
 * getters. The OnSchemeUpdated event fires when a URL is stored or found. Static helpers build
 * share URLs for mail, SMS and messaging apps by joining strings.
 */
using UnityEngine;
using System.Text;

public class CustomUrlSchemeAndroid : MonoBehaviour {

	public bool isInDev = false;
	/// <summary>
	/// The first instance to run Start becomes Instance, and later ones only log an error.
	/// </summary>
	private static CustomUrlSchemeAndroid Instance = null;
	public static event System.Action OnSchemeUpdated = null;
	private static AndroidJavaClass _pluginClass;

	public string projectId = "com.company.product";
	public bool dontDestroyOnLoad = true;

	void Start()
	{
		if(Instance == null)
		{
			Instance = this;
			initialize(projectId, isInDev);
		} else
		{
			Debug.LogError("CustomUrlSchemeAndroid: Error, two instances active!");
		}

		if(dontDestroyOnLoad)
		{
			// This also runs for a duplicate instance that did not become Instance.
			DontDestroyOnLoad(this);
		}
	}

	void OnDestroy()
	{
		if(Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Static, so the plugin is started at most once through initialize, even if Instance is
	/// cleared and replaced.
	/// </summary>
	private static bool isInitialized = false;

	private static void initialize(string ProjectId, bool isInDev)
	{

		if(!isInitialized)
		{
		AndroidJavaClass   unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		_pluginClass = new AndroidJavaClass("com.galdavel.CustomURLScheme");
		_pluginClass.CallStatic ("initialize", activity);

		// The event fires here only if handlers subscribed before Start and a URL is already
		// stored.
		if (OnSchemeUpdated != null && IsURLSet ()) {
			OnSchemeUpdated();
		}

		isInitialized = true;
		}

	}

	void OnApplicationFocus(bool focused)
	{
		// Unlike initialize, this path has no guard, so each focus gain calls the plugin again and
		// may fire the event again for the same stored URL.
		if(focused)
		{
			AndroidJavaClass   unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			_pluginClass = new AndroidJavaClass("com.galdavel.CustomURLScheme");
			_pluginClass.CallStatic ("initialize", activity);

			if (OnSchemeUpdated != null && IsURLSet ()) {
				OnSchemeUpdated();
			}

		}
	}

	// EMAIL URL-Scheme
	public static string GetMailURL(string body, string subject)
	{
		// Arguments are joined as they are, with no URL encoding.
		return "mailto:?subject="+subject+"&body="+body;
	}

	// Whatsapp URL-Scheme
	public static string GetWhatsAppURL(string text)
	{
		return "whatsapp://send?text=" + text;
	}

	// FBMessanger URL-Scheme
	public static string GetFacebookMessengerURL(string text)
	{
		return "fb-messenger://publish/?text=" + text;
	}

	// Skype URL-Scheme
	public static string GetSkypeURL(string text)
	{
		return "skype:<>?chat[&text=" + text+ "]";
	}
	
	// SMS URL-Scheme
	public static string GetSMSURL(string message)
	{
		StringBuilder builder = new StringBuilder ();
		builder.Append ("sms:?body=");
		builder.Append (message);
		return builder.ToString ();
	}

	// Gets the start url. You can set a path you want to redirect the users to
	public static string GetStartURL(string path)
	{
		// Needs a live Instance. Example: projectId "com.company.product" and path "home" give
		// "com.company.product:home".
		return Instance.projectId + ":" + path;
	}

	// Sets the call parameters
	private void SetRequestParameters(string parametersString)
	{
		PlayerPrefs.SetString("UrlStr", parametersString);

		// Example: "app:open?x=1" stores "x=1" as the query. Only the text between the first and
		// second '?' is kept.
		string[] urlParameters = parametersString.Split('?');
		if (urlParameters.Length > 1 &&  !string.IsNullOrEmpty(urlParameters[1]))
		{
			PlayerPrefs.SetString("UrlQuery", urlParameters[1]);
		}

		if (OnSchemeUpdated != null && IsURLSet ())
		{
			OnSchemeUpdated();
		}

		isInitialized = true;
	}

	private static string GetPlayerPrefString(string key)
	{
		// A missing key gives null instead of an empty string, which IsURLSet relies on.
		if (PlayerPrefs.HasKey(key) == true)
		{
			return PlayerPrefs.GetString(key);
		}
		
		return null;
	}
	
	public static bool IsURLSet()
	{
		string url = GetLaunchedUrl ();
		// A missing value and this marker string both count as no URL.
		return url != null && !url.Equals ("NoURLAvailable ");
	}

	public static string GetLaunchedUrl()
	{
		return GetPlayerPrefString("UrlStr");
	}

	public static string GetLaunchedUrlScheme()
	{
		return GetPlayerPrefString("UrlScheme");
	}

	public static string GetLaunchedUrlHost()
	{
		return GetPlayerPrefString("UrlHost");
	}

	public static string GetLaunchedUrlPath()
	{
		return GetPlayerPrefString("UrlPath");
	}

	public static string GetLaunchedUrlQuery()
	{
		return GetPlayerPrefString("UrlQuery");
	}

}
