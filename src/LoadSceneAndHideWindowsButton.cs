using UnityEngine;

public class LoadSceneAndHideWindowsButton : LoadSceneButton
{
    public Window[] windowsToHide;
    public Window[] loadingWindow;

    /// <summary>
    /// Only the listed windows are hidden, unlike the base button which hides all of them.
    /// </summary>
    public override void Click()
    {
        // hide all specified windows, e.g. only the menu category overview
        foreach (Window window in windowsToHide)
        {
            window.Hide();
        }

        SceneLoader.Instance.LoadScene(sceneID);
    }
}
