using System;
using UnityEngine;

public class LobbyButton : Button
{
    public string noPlayerText = string.Empty;
    public string noTimerText = "-";
    public TextMesh nameTextMesh;
    public TextMesh timer;
    public GameObject friendSymbol;
    public GameObject onlineSymbol;
    public GameObject offlineSymbol;
    public GameObject busySymbol;
    public GameObject myTurnSymbol;
    public GameObject otherTurnSymbol;
    public GameObject lostSymbol;
    public GameObject wonSymbol;

    public Color ghostedColor;
    public Color unghostedColor;

    public LobbyWindow lobby;

    // All symbols that could ever be shown at timerField, sorted by priority
    // IMPORTANT: Keep the same order as in the if-chain of Update()
    private GameObject[] icons;
    
    // Account infos
    public LobbyPlayer Player
    {
        get { return player; }
        private set
        {
            player = value;
            if (value != null)
            {
                nameTextMesh.text = value.name;
            }
            else
            {
                nameTextMesh.text = noPlayerText;
            }
        }
    }
    private LobbyPlayer player;

    // Current opened game that should be shown in this button
    private SaveableGame openGame;

    public override void Start()
    {
        base.Start();

        // Icon order must match the stateToShow values of the second block in Update(): 0 my turn,
        // 1 timer, 2 other turn, 3 won, 4 lost.
        icons = new GameObject[] { myTurnSymbol, timer.gameObject, otherTurnSymbol, wonSymbol, lostSymbol };
    }

    // Challenge the associated Player in a match
    public override void Click()
    {
        Lobby.StartMatchWithPlayer(player);
    }

    public override void Update()
    {
        // Make sure there is a valid player, to prevent Nullpointers
        bool validPlayer = (player != null);

        // Short-circuit keeps IsFriend from dereferencing a null player when the button is empty.
        friendSymbol.SetActive(validPlayer && Friendlist.IsFriend(this.player.playerID));

        // Show the corresponding symbol of the LobbyButton
        int stateToShow = -1;
        // A player we already challenged counts as not available, so he shows the busy symbol
        // instead of online.
        bool onlinePlayerAvailibleForChallenge = validPlayer && !Lobby.GetListOfChallengedPlayers().Contains(player.playerID);
        if (validPlayer && onlinePlayerAvailibleForChallenge && !player.busy && player.visible)
        {
            stateToShow = 1;
        }
        if (validPlayer && (player.busy || !onlinePlayerAvailibleForChallenge) && player.visible)
        {
            stateToShow = 2;
        }
        // Checked last so an invisible player always shows offline, overriding states 1 and 2.
        if (validPlayer && !player.visible)
        {
            stateToShow = 3;
        }
        onlineSymbol.SetActive(stateToShow == 1);
        busySymbol.SetActive(stateToShow == 2);
        offlineSymbol.SetActive(stateToShow == 3);

        // Check if there is a saved open game, so we can see if our turn or other turn or we played other player first (challenge)
        stateToShow = -1;
        if (validPlayer && openGame != null)
        {
            // 0 : my turn symbol
            // 1 : my turn with timer
            // 2 : other turn
            // 3 : won
            // 4 : lost
            if ((openGame.GetRemainingTimeForTurn().TotalSeconds <= 0 && !openGame.Initialize) ||
                (openGame.PlayersTurn.Equals(PlayerIOManager.client.ConnectUserId) && !openGame.IsWinnerValid())) { stateToShow = 0; }
        }
        // Overrides state 0 when it is our turn and no winner exists, so the timer is shown
        // instead of the plain symbol; an expired turn that is not ours stays at 0.
        if (openGame != null && openGame.PlayersTurn.Equals(PlayerIOManager.client.ConnectUserId) && !openGame.IsWinnerValid()) { stateToShow = 1; }

        if (validPlayer && openGame != null && !openGame.PlayersTurn.Equals(PlayerIOManager.client.ConnectUserId)
            && (openGame.GetRemainingTimeForTurn().TotalSeconds > 0 || openGame.Initialize) && !openGame.IsWinnerValid())
        {
            stateToShow = 2;
        }
        // Won and lost are checked last so a finished game overrides every turn state.
        if (validPlayer && openGame != null && openGame.IsWinnerValid() && openGame.Winner.Equals(PlayerIOManager.client.ConnectUserId)) { stateToShow = 3; }
        if (validPlayer && openGame != null && openGame.IsWinnerValid() && !openGame.Winner.Equals(PlayerIOManager.client.ConnectUserId)) { stateToShow = 4; }

        // Exactly one icon is active, or none when stateToShow stays -1.
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i].SetActive((i == stateToShow));
        }

        // Update the remaining time if it is my turn
        if (timer && timer.gameObject.activeSelf)
        {
            // Only reached when the timer icon is active, which requires openGame to be set.
            TimeSpan remainingTime = openGame.GetRemainingTimeForTurn();
            // Days:HH:MM:SS, e.g. 1 day 3 h 5 min 9 s gives "1:03:05:09".
            timer.text = string.Format("{0}:{1:00}:{2:00}:{3:00}", remainingTime.Days, remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
        }
        else
        {
            timer.text = noTimerText;
        }

        // Check if Button should be pressable
        Clickable = Lobby.IsMatchPlayable(player, openGame);

        // check if button should be visually drawn as ghosted
        bool ghosted = !Clickable;
        if (ghosted)
        {
            nameTextMesh.renderer.material.SetColor("_Color", ghostedColor);
        }
        if (!ghosted)
        {
            nameTextMesh.renderer.material.SetColor("_Color", unghostedColor);
        }

        // Runs after Clickable is set so the base button uses the current value.
        base.Update();
    }

    public void ToggleFriendState()
    {
        if (player == null)
        {
            return;
        }

        if (Friendlist.IsFriend(player.playerID))
        {
            Friendlist.RemoveFriend(player.playerID);
        }
        else
        {
            // Adding needs the name as well, since offline friends are rebuilt from the friend
            // list.
            Friendlist.AddFriend(player.playerID, player.name);
        }
    }

    /// <summary>
    /// Pass null for both to clear the button; the name then shows noPlayerText.
    /// </summary>
    public void SetPlayer(LobbyPlayer player, SaveableGame openGameAgainstThatPlayer)
    {
        this.Player = player;
        this.openGame = openGameAgainstThatPlayer;
    }
}
