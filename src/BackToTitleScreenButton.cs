using UnityEngine;

public class BackToTitleScreenButton : LoadSceneButton
{
    /// <summary>
    /// Disconnects from the server and load the TitleScene
    /// </summary>
    public override void Click()
    {
        // to prevent NullReferenceException in the Editor
        if (PlayerIOManager.connection != null)
        {
            // if the player is connected to a server
            // --> close the connection
            if (PlayerIOManager.connection.Connected)
            {
                PlayerIOManager.connection.Disconnect();
            }
        }

        // load the specified scene
        LoadScene();
    }
}
