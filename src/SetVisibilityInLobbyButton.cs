/*
 * On click, sets lobby visibility to the configured value, but only while connected and when it
 * differs.
 */
using UnityEngine;

public class SetVisibilityInLobbyButton : Button {
    
    public bool visible = false;

    public override void Click()
    {
        if( Lobby.GetConnectionState() == ConnectionState.connected && Lobby.GetVisibility() != visible )
        {
            Lobby.SetVisiblity(visible);
        }
    }
}
