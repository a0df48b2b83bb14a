/*
 * Cancels the running matchmaking on the assigned MatchMaker, then switches to this button's
 * configured windows.
 */
using UnityEngine;

public class CancelMatchmakingButton : SwitchScreenButton
{
    public MatchMaker matchmaker;

    public override void Click()
    {
        matchmaker.CancelMatchmaking();
        SwitchWindow("CancelMatchmakingButton 1 " + gameObject.name);
    }
}
