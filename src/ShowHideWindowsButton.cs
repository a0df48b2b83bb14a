/*
 * Hides every window in hideWindows first, then shows every window in showWindows, so a window
 * listed in both ends up shown.
 */
using UnityEngine;

public class ShowHideWindowsButton : Button
{
    public Window[] hideWindows;
    public Window[] showWindows;

    public override void Click()
    {
        // hide all specified windows
        foreach (Window window in hideWindows)
        {
            window.Hide();
        }

        // show other specified windows
        foreach (Window window in showWindows)
        {
            window.Show();
        }
    }
}
