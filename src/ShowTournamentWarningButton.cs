/*
 * Gates the target button behind two server checks and a one-time warning. If PlayerIOManager is
 * not ready, or the MatchMaker says online matchmaking is impossible, the server-not-ready windows
 * appear. Otherwise the first passing click shows the warning windows and later clicks forward to
 * the button.
 */
using UnityEngine;

public class ShowTournamentWarningButton : SwitchScreenButton
{
    public Window[] serverNotReadyWindow;
    public Window[] warningWindows;
    public Button button;
    public MatchMaker matchmaker;

    private static bool warned = false;

    public override void Click()
    {
        if (!PlayerIOManager.IsReady())
        {
            Window.SwitchWindows("ShowTournamentWarningButton1", serverNotReadyWindow, overrideLastWindows);

            return;
        }

        if (matchmaker.IsOnlineMatchMakingPossible())
        {
            if (!warned)
            {
                // Static, so the warning appears once for all instances.
                warned = true;
                Window.SwitchWindows("ShowTournamentWarningButton2", warningWindows, overrideLastWindows);
            }
            else
            {
                button.Click();
            }
        }
        else
        {
            Window.SwitchWindows("ShowTournamentWarningButton3", serverNotReadyWindow, overrideLastWindows);
        }
    }
}
