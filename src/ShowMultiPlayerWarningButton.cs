/*
 * The first click shows the warning windows and later clicks forward to the target button. The
 * warned flag is static, so all instances share it.
 */
using UnityEngine;

public class ShowMultiPlayerWarningButton : SwitchScreenButton
{
    public Window[] warningWindows;
    public Button button;

    private static bool warned = false;

    public override void Click()
    {
        if (!warned)
        {
            warned = true;
            Window.SwitchWindows("ShowMultiplayerWarningButton", warningWindows, overrideLastWindows);
        }
        else
        {
            button.Click();
        }
    }
}
