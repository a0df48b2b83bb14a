using UnityEngine;

public class LoadSceneButton : Button
{
    public SceneID sceneID;

    public override void Click()
    {
        LoadScene();
    }

    /// <summary>
    /// Every window is hidden before the scene starts loading.
    /// </summary>
    public void LoadScene()
    {
        // hide all windows
        Window.HideAll();

        // start loading the scene
        SceneLoader.Instance.LoadScene(sceneID);
    }
}
