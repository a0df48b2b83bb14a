/*
 * Denies the lobby challenge, then calls Window.ShowLastWindows tagged with this object's name.
 */
using UnityEngine;

public class LobbyDenieChallangeButton : Button {

    public override void Click()
    {
        Lobby.DenieChallenge();
        Window.ShowLastWindows("LobbyDenieChallangeButton " + gameObject.name, false);
    }

}
