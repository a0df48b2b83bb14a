/*
 * A SwitchScreenButton whose Click only runs the base implementation.
 */
using UnityEngine;

public class LeaveRoomButton : SwitchScreenButton 
{
    public LobbyWindow lobby;

    public override void Click()
    {
        base.Click();
    }

}
