/*
 * Forwards clicks to the linked LobbyButton, which toggles its player's friend status.
 */
using UnityEngine;

public class ToggleFriendStateButton : Button
{
    public LobbyButton lobbyButton;

    public override void Click()
    {
        lobbyButton.ToggleFriendState();
    }
}
