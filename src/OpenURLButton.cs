/*
 * Each click opens the configured url through Application.OpenURL.
 */
using UnityEngine;

public class OpenURLButton : Button
{
	public string url;
	
	public override void Click()
	{
		Application.OpenURL(url);
	}
}
