/*
 * Mirrors the lobby's chat messages into a fixed set of text lines and shows a player count.
 * Callbacks are registered in Awake and removed in OnDestroy, so the lines stay current even while
 * the window is hidden. Show refreshes both directly and resets the lobby's challenged players.
 */
using UnityEngine;

public class ChatLobbyWindow : Window
{
    public TextMesh[] lines;
    public TextMesh numConnectedPlayers;
    public string noText = string.Empty;

    protected override void Awake()
    {
        base.Awake();
        RegisterCallbacks();
    }

    private void OnDestroy()
    {
        UnregisterCallbacks();
    }

    public override void Show()
    {
        base.Show();
        
        Lobby.ResetChallengedPlayers();
        UpdateLines();
        UpdateNumPlayers();
    }

    private void RegisterCallbacks()
    {
        Lobby.OnMessagelistUpdate += UpdateLines;
        Lobby.OnPlayerListUpdate += UpdateNumPlayers;
    }

    private void UnregisterCallbacks()
    {
        Lobby.OnMessagelistUpdate -= UpdateLines;
        Lobby.OnPlayerListUpdate -= UpdateNumPlayers;
    }

    /// <summary>
    /// Updates the players that are online.
    /// </summary>
    private void UpdateNumPlayers()
    {
        if (Lobby.GetConnectionState() == ConnectionState.connected)
        {

            int num = 0;
            foreach (LobbyPlayer player in Lobby.GetPlayerlist())
                if (player.visible)
                    num++;

            // Adds one to the visible player count, so three visible players display as 4; any
            // state other than connected shows 0.
            numConnectedPlayers.text = (num + 1).ToString();
        }
        else
            numConnectedPlayers.text = "0";
    }

    /// <summary>
    /// Updates the chat text palyers can control.
    /// </summary>
    private void UpdateLines()
    {
        int c = 0;
        foreach (string msg in Lobby.GetMessages())
        {
            if (c >= lines.Length)
                break;
            lines[c].text = msg;
            c++;
        }
        
        // fill remaining lines
        for (; c < lines.Length; c++)
        {
            lines[c].text = noText;
        }
    }
}
