/*
 * Starts random online matchmaking when PlayerIOManager is ready, switching to the configured
 * windows and setting the searching text. Otherwise it shows the not-connected windows. The button
 * is clickable only while the lobby player list is non-empty. This is rechecked at Start and
 * whenever the MatchMaker games list or the lobby player list updates.
 */
using UnityEngine;

public class MatchmakingButton : SwitchScreenButton
{
    public MatchMaker matchmaker;

    public Window[] photonNotConnectedWindows;

    public TextWindow searchingMatchWindow;

    public bool checkIfSocialIsAvailable;
    public int numberOfKnights;

    public string searchMatchText = "Seeking Opponent... please wait";
    
    protected override void Awake()
    {
        base.Awake();
        // Needs MatchMaker.Instance to exist when Awake runs; both handlers are removed in
        // OnDestroy.
        MatchMaker.Instance.OnGotUpdatedGamesList += UpdateClickablestate;
        Lobby.OnPlayerListUpdate += UpdateClickablestate;
    }

    public override void Start()
    {
        base.Start();
        UpdateClickablestate();
    }

    void OnDestroy()
    {
        // Checked because the MatchMaker may already be gone when this object is destroyed.
        if (MatchMaker.Instance)
        {
            MatchMaker.Instance.OnGotUpdatedGamesList -= UpdateClickablestate;
        }
        Lobby.OnPlayerListUpdate -= UpdateClickablestate;
    }

    public override void Click()
    {
        if (PlayerIOManager.IsReady())  // connected to server
        {
            // show gui for searching match
            Window.SwitchWindows("MatchMakingButton.Click() " + gameObject.name, windows, false);

            searchingMatchWindow.SetText(searchMatchText);

            // start matchmaking
            MatchMaker.Instance.StartRandomMatchmaking();
        }
        else
        {
            Window.SwitchWindows("MatchMakingButton.Click() NotConnectedWindows " + gameObject.name, photonNotConnectedWindows, overrideLastWindows);
        }
    }

    public void UpdateClickablestate()
    {
        // Runs this button's Update before recomputing Clickable; e.g. 0 players leaves it
        // unclickable.
        Update();
        Clickable = Lobby.GetPlayerlist().Count > 0;
    }
}
