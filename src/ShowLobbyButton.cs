/*
 * Switches to the lobby windows when the MatchMaker reports that online matchmaking is possible,
 * and otherwise to the server-not-ready windows. Both switches use overrideLastWindows.
 */
using UnityEngine;

public class ShowLobbyButton : SwitchScreenButton
{
    public Window[] serverNotReadyWindow;
    public Window[] lobbyWindows;
    public MatchMaker matchmaker;

    public override void Click()
    {
        if (matchmaker.IsOnlineMatchMakingPossible())
        {
            Window.SwitchWindows("ShowLobbyButton " + gameObject.name, lobbyWindows, overrideLastWindows);
        }
        else
        {
            Window.SwitchWindows("ShowLobbyButton " + gameObject.name, serverNotReadyWindow, overrideLastWindows);
        }
    }
}
