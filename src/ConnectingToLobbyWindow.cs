/*
 * Turns lobby events into window switches for the connection, chat, challenge and match flow.
 * Awake subscribes one handler per lobby event and OnDestroy removes them. Show starts a
 * connection only from the disconnected state; in the other states it waits for a handler to run
 * or calls one directly. Each handler skips its switch when its window array is not assigned,
 * except the challenge-canceled one, which returns to the last windows.
 */
using PlayerIOClient;
using System;
using UnityEngine;

public class ConnectingToLobbyWindow : Window 
{
    public Window[] matchStartedWindows;
    public Window[] connectionFailedWindows;
    public Window[] chatWindows;
    public Window[] disconnectWindows;
    public Window[] challangedWindows;
    public TextWindow challangeWindow;
    public Window[] challangingWindows;
    public TextWindow inviteInfoWindow;
    public Window[] waitForServerWindows;

    /// <summary>
    /// Subscriptions live from Awake to OnDestroy, whether or not this window is shown.
    /// </summary>
    protected override void Awake()
    {
        Lobby.OnChallengedSuccessfull += ShowChallengedSuccessfullWindows;
        Lobby.OnChallangeCanceled += ShowChallengeCanceledWindows;
        Lobby.OnConnected += ShowChatWindows;
        Lobby.OnSendInvite += ShowInvitedPlayerWindows;
        Lobby.OnStartMatch += ShowStartedMatchWindows;
        Lobby.OnDisconnect += ShowDisconnectWindows;
        Lobby.OnConnectionFailed += ShowConnectionFailedWindows;
        Lobby.OnReceiveChallenge += ShowReceivedChallengeWindows;
        Lobby.OnWaitForServer += OnWaitForServer;
        base.Awake();
    }

    private void OnDestroy()
    {
        Lobby.OnChallengedSuccessfull -= ShowChallengedSuccessfullWindows;
        Lobby.OnChallangeCanceled -= ShowChallengeCanceledWindows;
        Lobby.OnConnected -= ShowChatWindows;
        Lobby.OnSendInvite -= ShowInvitedPlayerWindows;
        Lobby.OnStartMatch -= ShowStartedMatchWindows;
        Lobby.OnDisconnect -= ShowDisconnectWindows;
        Lobby.OnConnectionFailed -= ShowConnectionFailedWindows;
        Lobby.OnReceiveChallenge -= ShowReceivedChallengeWindows;
        Lobby.OnWaitForServer -= OnWaitForServer;
    }

    public override void Show()
    {
        base.Show();

        // Only connect to lobby if not already connected with this device or connecting atm.
        switch (Lobby.GetConnectionState())
        {
            // Only the disconnected state starts a connection; OnConnected later calls
            // ShowChatWindows.
            case ConnectionState.disconnected:
                Lobby.Connect();
                break;

            // A connection attempt is already running, so nothing is done here and the switch is
            // left to the OnConnected handler.
            case ConnectionState.connecting:
                break;

            // Already connected, so the chat windows are shown directly instead of waiting for
            // OnConnected.
            case ConnectionState.connected:
                ShowChatWindows();
                break;

            case ConnectionState.disconnecting:
                ShowDisconnectWindows("Disconnecting, try again later.");
                break;
        }
    }

    /// <summary>
    /// Adds the same nine handlers as Awake; delegates stack, so calling this while they are
    /// subscribed makes each event run its handler once more, and OnDestroy removes only one
    /// subscription each.
    /// </summary>
    public void SetDelegates()
    {
        Lobby.OnChallengedSuccessfull += ShowChallengedSuccessfullWindows;
        Lobby.OnChallangeCanceled += ShowChallengeCanceledWindows;
        Lobby.OnConnected += ShowChatWindows;
        Lobby.OnSendInvite += ShowInvitedPlayerWindows;
        Lobby.OnStartMatch += ShowStartedMatchWindows;
        Lobby.OnDisconnect += ShowDisconnectWindows;
        Lobby.OnConnectionFailed += ShowConnectionFailedWindows;
        Lobby.OnReceiveChallenge += ShowReceivedChallengeWindows;
        Lobby.OnWaitForServer += OnWaitForServer;
    }

    private void OnWaitForServer()
    {
        if (waitForServerWindows != null)
            Window.SwitchWindows("connectinToLobbyWindow.OntWaitForServer() ", waitForServerWindows, false);
    }
    
    private void ShowConnectionFailedWindows()
    {
        if (connectionFailedWindows != null)
            Window.SwitchWindows("ConnectingToLobbyWindow.ShowConnectionFailedWindows 1 " + gameObject.name, connectionFailedWindows, false);
    }

    private void ShowDisconnectWindows(string reason)
    {
        if (disconnectWindows != null)
        {
            Window.SwitchWindows("ConnectingToLobbyWindow.ShowDisconnectWindows 1 " + gameObject.name, disconnectWindows, false);
        }
    }

    private void ShowChallengedSuccessfullWindows(LobbyPlayer enemy)
    {
        if (challangingWindows != null)
            Window.SwitchWindows("ConnectingToLobbyWindow.ShowChallengedSuccessfullWindows 1 " + gameObject.name, challangingWindows, true);
    }

    private void ShowReceivedChallengeWindows(LobbyPlayer enemy)
    {
        // Both the text window and the array must be set; the text names the challenger before the
        // switch.
        if (challangeWindow != null && challangedWindows != null)
        {
            challangeWindow.SetText(enemy.name + " challenges you");
            Window.SwitchWindows("ConnectingToLobbyWindow.ShowReceivedChallengeWindows 1 " + gameObject.name, challangedWindows, true);
        }
    }

    private void ShowChatWindows()
    {
        if (chatWindows != null)
            SwitchWindows("ConnectingToLobbyWindow.ShowChatWindows 1 " + gameObject.name, chatWindows, false);
    }

    private void ShowChallengeCanceledWindows()
    {
        // Returns to the previously shown windows, with no array to check.
        ShowLastWindows("ConnectingToLobbyWindow.ShowChallengeCanceledWindows " + gameObject.name, false);
    }

    private void ShowInvitedPlayerWindows(LobbyPlayer invited, bool success)
    {
        if (inviteInfoWindow != null)
        {
            // The message depends on whether the invite succeeded, and the text window alone
            // becomes the switch target.
            if (success)
                inviteInfoWindow.SetText("You sent a challenge to " + Environment.NewLine + invited.name);
            else
                inviteInfoWindow.SetText("try again later");

            Window.SwitchWindows("ConnectingToLobbyWindow.ShowInvitedPlayerWindows 1 " + gameObject.name, new Window[1] { inviteInfoWindow }, false);
        }
    }

    private void ShowStartedMatchWindows()
    {
        // Exceptions from the switch are caught and logged here instead of propagating back into
        // the lobby event that raised it.
        try
        {        
            if (matchStartedWindows != null)
                Window.SwitchWindows("ConnectingToLobbyWindow.ShowStartedMatchWindows 1 " + gameObject.name, matchStartedWindows, false);
        }
        catch(Exception e)
        {
            Debug.LogError(e);
            
            // Unity's overloaded comparison reports a destroyed object as null, so this log shows
            // the handler ran on a destroyed window.
            if (gameObject == null)
                Debug.LogError("gameObject is null");
            
            if (matchStartedWindows == null)
                Debug.LogError("matchStartedWindows is null");
        }
    }
}
