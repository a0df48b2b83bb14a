/*
 * Shows the server-not-ready windows when PlayerIOManager is not ready. Otherwise the first click
 * shows the warning windows and later clicks forward to the target button. The warned flag is
 * static, so all instances share it.
 */
using UnityEngine;

public class ShowFriendlyWarningButton : SwitchScreenButton
{
    public Window[] serverNotReadyWindow;
    public Window[] warningWindows;
    public Button button;
    public MatchMaker matchmaker;

    private static bool warned = false;

    public override void Click()
    {
        if (!PlayerIOManager.IsReady())
        {
            Window.SwitchWindows("ShowFriendlyWarningButton", serverNotReadyWindow, overrideLastWindows);

            return;
        }

        if (!warned)
        {
            warned = true;
            Window.SwitchWindows("ShowFriendlyWarningButton", warningWindows, overrideLastWindows);
        }
        else
        {
            button.Click();
        }
    }
}
