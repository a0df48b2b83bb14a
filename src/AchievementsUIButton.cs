using UnityEngine;

public class AchievementsUIButton : SwitchScreenButton
{
    public Window[] userNotAuthenticatedWindows;

    /// <summary>
    /// Shows the ingame UI for achievements
    /// </summary>
    public override void Click()
    {
        // to prevent NullReferenceException in the Editor
        if ((Social.localUser != null) && Social.localUser.authenticated)
        {
            SwitchWindow("AchievementsUIButton.Click() " + gameObject.name);
        }
        else
        {
            Window.SwitchWindows("AchievementsUIButton.Click() NotAuthenticatedWindows " + gameObject.name, userNotAuthenticatedWindows, true);
        }
    }
}
