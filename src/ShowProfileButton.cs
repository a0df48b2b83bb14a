/*
 * Switches to this button's windows when the Social local user exists and is authenticated, and
 * otherwise to the error windows.
 */
using UnityEngine;

public class ShowProfileButton : SwitchScreenButton
{
    public Window[] errorWindows;

    public override void Click()
    {
        if ((Social.localUser != null) && Social.localUser.authenticated)
        {
            SwitchWindow("ShowProfileButton 1 " + gameObject.name);
        } 
        else
        {
            Window.SwitchWindows("ShowProfileButton 2 " + gameObject.name, errorWindows, overrideLastWindows);
        }
    }
}
