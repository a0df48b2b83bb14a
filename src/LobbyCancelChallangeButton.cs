/*
 * Cancels the lobby challenge, then calls Window.ShowLastWindows tagged with this object's name.
 */
using UnityEngine;

public class LobbyCancelChallangeButton : Button
{
    public override void Click()
    {
        Lobby.CancelChallenge();
        Window.ShowLastWindows("LobbyCancelChallangeButton " + gameObject.name, false);
    }
}
