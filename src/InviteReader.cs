using UnityEngine;

public class InviteReader : MonoBehaviour
{
    public Window showFriendAddedWindowOnlyIfThisWindowIsStillVisible;
    public TextWindow notificationWindow;
    public string text = string.Empty;
    public bool showDebugLog = true;

    private bool friendAddedWindowShown = false;

    private void Awake()
    {
        // listen to new urls
        CustomUrlSchemeAndroid.OnSchemeUpdated += HandleNewURL;
    }

    private void OnDestroy()
    {
        CustomUrlSchemeAndroid.OnSchemeUpdated -= HandleNewURL;
    }

    private void Start()
    {
        HandleNewURL();
    }

    /// <summary>
    /// Reads an invite from the launch URL and adds the inviting player as a friend if he is not one yet.
    /// </summary>
    private void HandleNewURL()
    {
        if (showDebugLog)
            Debug.Log("HandleNewURL()");

        // Check if the start URL is set
        if (CustomUrlSchemeAndroid.IsURLSet())
        {
            string query = CustomUrlSchemeAndroid.GetLaunchedUrlQuery();
            if (string.IsNullOrEmpty(query))
                return;

            if (showDebugLog)
                Debug.Log("Started with query \"" + query + "\"");

            query = AESEncryptor.Decrypt(query);

            if (showDebugLog)
                Debug.Log("Decrypted to \"" + query + "\"");

            if (string.IsNullOrEmpty(query))
                return;

            // Parse actual parameters
            int index = query.IndexOf("id=");
            if (index < 0)
            {
                Debug.LogError("ID parameter in URL is not available");
                return;
            }
            // Skips the three characters of "id=", so the query now starts at the id value.
            query = query.Substring(index + 3);
            // Everything before ";name=" is the id and everything after it is the name, so a name
            // containing ";name=" keeps only the part after the first match.
            index = query.IndexOf(";name=");
            if (index < 0)
            {
                Debug.LogError("Name parameter in URL is not available");
                return;
            }
            string id = query.Substring(0, index);
            // Adds 6, the length of ";name=", to start the name after the separator.
            string name = query.Substring(index + 6);

            if (showDebugLog)
                Debug.Log("Name=\"" + name + "\", ID=\"" + id + "\"");

            // Check if the parameters are available
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogError("Name parameter in URL is not available");
                return;
            }
            if (string.IsNullOrEmpty(id))
            {
                Debug.LogError("ID parameter in URL is not available");
                return;
            }

            // Skips known friends and the local player's own "simple"-prefixed id, so opening
            // one's own invite adds nothing.
            if (Friendlist.IsFriend(id) == false && id.Equals("simple" + LocalPlayer.ID) == false)
            {
                Friendlist.AddFriend(id, name);
                // Loads every game shared with the inviter; the callback runs later, after the
                // notification below is shown.
                SaveableGame.LoadAllGamesWithPlayers(PlayerIOManager.client, PlayerIOManager.client.ConnectUserId, id, delegate(System.Collections.Generic.List<SaveableGame> result)
                {
                    // make all results friends just to be sure (should usually be not necessary)
                    foreach (SaveableGame game in result)
                    {
                        game.SetFriends();
                    }

                    // create a new game for a friendly match if no other game is shared with the other person
                    if (result.Count == 0)
                        SaveableGame.CreateInvite(PlayerIOManager.client, LocalPlayer.Name, PlayerIOManager.client.ConnectUserId, name, id, Soldier.GetDataOfAllSoldiersAsString(), SceneID.OnlineMultiplayerScene, true);
                });

                // Set before the async match scan so AnalyseMatchesForNewFriends does not open a
                // second notification.
                friendAddedWindowShown = true;
                Window.SwitchWindows("InviteReader 2 " + gameObject.name, new Window[1] { notificationWindow }, true);
                notificationWindow.SetText(text.Replace("/name", name));
            }
        }

        // Runs on every URL update and on Start, whether or not an invite was read.
        if (PlayerIOManager.IsReady())
        {
            AnalyseMatchesForNewFriends();
        }
        else
        {
            // Subscribes without ever unsubscribing, so each call made while the client is not
            // ready adds another handler.
            PlayerIOManager.OnClientConnected += AnalyseMatchesForNewFriends;
        }
    }

    /// <summary>
    /// Determines wether the Match and other player is a friend and adds him to the list if not.
    /// </summary>
    private void AnalyseMatchesForNewFriends()
    {
        bool friendAdded = false;
        // Only the name of the last friend added in the loop reaches the notification text.
        string otherName = "ERROR";

        SaveableGame.LoadAllGamesWithPlayer(PlayerIOManager.client, PlayerIOManager.client.ConnectUserId, 300, delegate(System.Collections.Generic.List<SaveableGame> games)
        {
            foreach (SaveableGame game in games)
            {
                if (game.Friends)
                {
                    // get other player from match
                    string otherID;
                    if (game.Player0ID == PlayerIOManager.client.ConnectUserId)
                        otherID = game.Player1ID;
                    else
                        otherID = game.Player0ID;

                    // add to friendlist if not yet in it
                    if (Friendlist.IsFriend(otherID) == false)
                    {
                        // don't add friends from multiplayer games
                        if (game.Player0ID == PlayerIOManager.client.ConnectUserId && game.IsSecondPlayerDataValid() == false)
                            continue;

                        if (game.Player0ID == PlayerIOManager.client.ConnectUserId)
                            otherName = game.Player1Name;
                        else
                            otherName = game.Player0Name;

                        Friendlist.AddFriend(otherID, otherName);
                        friendAdded = true;
                    }
                }
            }

            // Shows at most one notification per component, and only while the watched window is
            // still visible, or while no window is up yet (the scan of the scene's start).
            if (friendAdded && friendAddedWindowShown == false && (showFriendAddedWindowOnlyIfThisWindowIsStillVisible.IsVisible() || Window.ShownWindows.Length == 0))
            {
                friendAddedWindowShown = true;
                Window.SwitchWindows("InviteReader 1 " + gameObject.name, new Window[1] { notificationWindow }, false);
                notificationWindow.SetText(text.Replace("/name", otherName));
            }

            // Refreshes the match list after the scan, even when no friend was added.
            MatchMaker.Instance.RefreshMatchList();
        });
    }
}
