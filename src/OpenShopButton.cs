/*
 * Drops any live PlayerIO connection and flags the title screen to show the rescued-knight menu.
 * It then loads the configured scene.
 */
using UnityEngine;

public class OpenShopButton : LoadSceneButton {

    public override void Click() {
        if (PlayerIOManager.connection != null)
        {
            if (PlayerIOManager.connection.Connected)
            {
                PlayerIOManager.connection.Disconnect();
            }
        }
        TitleScreenWindow.showOnMenu = showOnMenu.rescuedKnight;
        LoadScene();
	}
}
