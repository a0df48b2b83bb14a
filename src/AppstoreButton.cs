/*
 * Button that opens a web address when clicked. Start stores urlAndroid, so Click opens that
 * field's value whatever the other url fields hold.
 */
using UnityEngine;

public class AppstoreButton : Button {

    public string urlWeb         = "http://";
    public string urlAndroid     = "http://";
    public string urlIOS         = "http://";
    public string urlOSX         = "http://";
    public string urlWin         = "http://";
    public string urlChrome      = "http://";
    public string urlLinux       = "http://";
    
    private string url;

    public override void Start() {
        base.Start();
        url = urlAndroid;
    }

    public override void Click() {
        Application.OpenURL(url);
    }
}
