/*
 * The first click shows the warning windows and later clicks forward to the target button. The
 * static warned flag is shared by all instances of this class only.
 */
using UnityEngine;

public class ShowSinglePlayerWarningButton : SwitchScreenButton
{
    public Window[] warningWindows;
    public Button button;

    private static bool warned = false;

    public override void Click()
    {
        if (!warned)
        {
            warned = true;
            Window.SwitchWindows("ShowSinglePlayerWarning", warningWindows, overrideLastWindows);
        }
        else
        {
            button.Click();
        }
    }
}
