using System;
using System.Collections.Generic;
using UnityEngine;

public class LobbyWindow : Window
{
    public LobbyButton[] lobbyButtons;
    public bool showDebugLog;

    private int page = 0;
    private int maxPage;
    private static List<LobbyPlayer> shownPlayers;

    protected override void Awake()
    {
        base.Awake();

        // Both sources rebuild the page; OnDestroy removes the handlers again.
        MatchMaker.Instance.OnGotUpdatedGamesList += UpdateButtons;
        Lobby.OnPlayerListUpdate += UpdateButtons;
    }

    private void OnDestroy()
    {
        // MatchMaker may already be destroyed when this window is torn down.
        if (MatchMaker.Instance)
        {
            MatchMaker.Instance.OnGotUpdatedGamesList -= UpdateButtons;
        }
        Lobby.OnPlayerListUpdate -= UpdateButtons;
    }

    public override void Show()
    {
        base.Show();

        // Opening the lobby makes us visible to other players.
        if (!Lobby.GetVisibility())
        {
            Lobby.SetVisiblity(true);
        }

        MatchMaker.Instance.RefreshMatchList();
        // Builds buttons from the current data; RefreshMatchList triggers another update through
        // the event when new matches arrive.
        UpdateButtons();
    }

    public void ShowNextPlayers()
    {
		if (showDebugLog)
			Debug.Log("LobbyWindow.ShowNextPlayers() Show Page" + page + "/" + maxPage);

        if (page < maxPage)
        {
            page++;
            UpdateButtons();
        }
    }

    public void ShowPreviousPlayers()
    {
		if (showDebugLog)
			Debug.Log("LobbyWindow.ShowPreviousPlayers() Show Page" + page + "/" + maxPage);

        if (page > 0)
        {
            page--;
            UpdateButtons();
        }
    }

    public bool MoreEntriesAvailable()
    {
        return page < maxPage;
    }

    public bool PreviousEntriesAvailbale()
    {
        return page > 0;
    }

    // Returns a List of all players, that could shown in lobby (correct page or not)
    // Note: Will only work return valid data if LobbyWindow was shown
    public static List<LobbyPlayer> GetAllShownPlayers()
    {
        return shownPlayers;
    }

    private void UpdateButtons()
    {
        // Event callbacks may arrive while hidden; building buttons then is skipped.
        if (!IsVisible() && !IsBecomingVisible())
        {
			if (showDebugLog)
				Debug.Log("UpdateButtons called while Window not visible");
            return;
        }

        if (showDebugLog)
            Debug.Log("LobbyWindow.UpdateButtons()");

        // Get all the informations what could, should or needs to be shown

        // Online Players in Lobby for the current scene (without Friends and matches)
        List<LobbyPlayer> lobbyPlayersOnline = Lobby.GetPlayerlist();

        // Players that have open matches and it is our turn
        List<LobbyPlayer> yourTurn = new List<LobbyPlayer>();
        // Online Players that are friends and have a match agianst you (your turn or not)
        List<LobbyPlayer> friendsInGame = new List<LobbyPlayer>();
        // Online Players that are friends 
        List<LobbyPlayer> onlineFriends = new List<LobbyPlayer>();
        // Offline Players that are friends and have no open games with you
        List<LobbyPlayer> offlineFriends = new List<LobbyPlayer>();
        // Online Players that are not friends
        List<LobbyPlayer> otherOnline = new List<LobbyPlayer>();
        // Online Players that have a open match against you (your turn or not)
        List<LobbyPlayer> otherInGame = new List<LobbyPlayer>();


        // Get the states of players with matches
        List<SaveableGame> openMatches = MatchMaker.Instance.GetOpenMatches(SceneID.OnlineMultiplayerScene);
        // Descending remaining turn time, so games with the most time left come first.
        openMatches.Sort(
            delegate(SaveableGame g1, SaveableGame g2)
            {
                return -1 * g1.GetRemainingTimeForTurn().CompareTo(g2.GetRemainingTimeForTurn());
            }
        );
        
        foreach (SaveableGame g in openMatches)
        {
            LobbyPlayer enemy = GetEnemyFromGame(g, lobbyPlayersOnline, PlayerIOManager.client.ConnectUserId);

            // Wait until second players data was transferred (check is needed when we are the lobby host and load the game)
            if (!g.IsSecondPlayerDataValid())
            {
                continue;
            }

            bool friend = Friendlist.IsFriend(enemy.playerID);
            // An unfinished game on our turn goes to yourTurn even if the enemy is a friend.
            if (g.PlayersTurn == PlayerIOManager.client.ConnectUserId && !g.IsWinnerValid())
            {
                yourTurn.Add(enemy);
            }
            else if (friend)
            {
                friendsInGame.Add(enemy);
            }
            else
            {
                otherInGame.Add(enemy);
            }
        }

        // Get the state of online players (but not checking matches)
        foreach (LobbyPlayer lp in lobbyPlayersOnline)
        {
            // Each player appears in only one list; match lists take precedence over the plain
            // online lists.
            if (!ContainsListID(yourTurn, lp.playerID) && !ContainsListID(friendsInGame, lp.playerID) && !ContainsListID(otherInGame, lp.playerID))
            {
                    bool friend = Friendlist.IsFriend(lp.playerID);
                    if (friend)
                    {
                        onlineFriends.Add(lp);
                    }
                    else
                    {
                        otherOnline.Add(lp);
                    }
            }
        }

        // Get the states for friends that are not in other lists
        foreach (Friendlist.Friend f in Friendlist.GetFriendlist())
        {
            if (!ContainsListID(yourTurn, f.id) && !ContainsListID(friendsInGame, f.id) && !ContainsListID(otherInGame, f.id) 
                && !ContainsListID(onlineFriends, f.id) && !ContainsListID(otherOnline, f.id))
            {
                // Friends not found online or in a match are shown as invisible, i.e. offline.
                offlineFriends.Add(new LobbyPlayer(f.id, f.name, false));
            }
        }

        // Count the full list of all players, that should appear on the lobby, using data that was created before
        int playerCount = yourTurn.Count + friendsInGame.Count + otherInGame.Count + onlineFriends.Count + otherOnline.Count + offlineFriends.Count;


        // Prepare the list of names (quick&dirty)
        maxPage = Mathf.Max(0, Mathf.CeilToInt((float)playerCount / (float)lobbyButtons.Length) - 1);
        // Clamp when the list shrank so the current page is not empty beyond the end.
        if (page > maxPage) page = maxPage;
        shownPlayers = new List<LobbyPlayer>(playerCount);
        // This order sets the on-screen order across all pages.
        shownPlayers.AddRange(yourTurn);
        shownPlayers.AddRange(friendsInGame);
        shownPlayers.AddRange(onlineFriends);
        shownPlayers.AddRange(offlineFriends);
        shownPlayers.AddRange(otherInGame);
        shownPlayers.AddRange(otherOnline); 
        
        // Actually show all the players as buttons
        for (int i = 0; i < lobbyButtons.Length; i++)
        {
            // Buttons past the end of the list are cleared.
            if (page * lobbyButtons.Length + i < shownPlayers.Count)  //on each page only the players of the list accurate to this page and which are at the buttons allotment, will be shown
            {
                LobbyPlayer player = shownPlayers[page * lobbyButtons.Length + i];
                lobbyButtons[i].SetPlayer(player, MatchMaker.Instance.GetOpenMatchAgainstPlayer(player.playerID, SceneID.OnlineMultiplayerScene));
            }
            else
            {
                lobbyButtons[i].SetPlayer(null, null);
            }
        }
    }

    private LobbyButton GetPlayersButton(string p)
    {
        foreach (LobbyButton button in lobbyButtons)
        {
            if (button.Player != null && button.Player.playerID.Equals(p))
            {
                return button;
            }
        }

        return null;
    }

    private LobbyPlayer GetEnemyFromGame(SaveableGame g, List<LobbyPlayer> onlinePlayers, string userID)
    {
        // The enemy is whichever side of the game is not our user ID.
        string id = (g.Player0ID == userID) ? g.Player1ID : g.Player0ID;

        foreach (LobbyPlayer element in onlinePlayers)
        {
            if (element.playerID == id)
            {
                return element;
            }
        }

        // Enemies not in the lobby list get a new invisible entry named from the saved game.
        return new LobbyPlayer(id, (g.Player0ID == userID) ? g.Player1Name : g.Player0Name, false);
    }


    private bool ContainsListID(List<LobbyPlayer> list, string id)
    {
        foreach (LobbyPlayer element in list)
        {
            if (element.playerID == id)
            {
                return true;
            }
        }

        return false;
    }
}
