/*
 * Holds one online match and mirrors it to the "Matches" BigDB table. Instances come from
 * CreateInvite or from loaded rows, since the constructor is private. Mutating methods change
 * fields and then call Save, which derives a key on the first save and writes every field into the
 * row. Save also asks the opponent to refresh their match list. Static loaders query indexes, turn
 * rows into instances through ReadGamesFromDatabaseObjects, and call back with an empty list on
 * error. INVALID_VALUE marks every unset string field, including the key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using PlayerIOClient;

/// <summary>
/// the data we want to save before receiving the load is complete!
/// (set default values for the case that game hangs up and initialize value as early as you can!)
/// </summary>
public class SaveableGame
{
    //
    // ATTRIBUTES
    //
    private const string MATCH_TABLE = "Matches";
    /// <summary>
    /// Index names passed to LoadRange; each query supplies its values as the fixed index path.
    /// </summary>
    private const string ORDER_BY_PLAYERS_TURN = "byPlayersTurn";
    private const string ORDER_BY_PLAYER_IDS = "byPlayers";
    private const string ORDER_BY_PLAYER0ID = "byPlayerZeroID";
    private const string ORDER_BY_PLAYER1ID = "byPlayerOneID";
    private const string INVALID_KEY = "invalid";
    /// <summary>
    /// Sentinel for "not set". The IsXValid methods and the key check compare against it.
    /// </summary>
    private const string INVALID_VALUE = "invalid";
    //the things that will be visibly saved and which we may want to use
    private const string PLAYER0_ID = "PLAYER0_ID";
    private const string PLAYER0_NAME = "PLAYER0_NAME";
    private const string PLAYER1_ID = "PLAYER1_ID";
    private const string PLAYER1_NAME = "PLAYER1_NAME";
    /// <summary>
    /// Column names for the stored row; Save and ReadGamesFromDatabaseObjects must use the same
    /// set.
    /// </summary>
    private const string PLAYERS_TURN = "PLAYERS_TURN";
    private const string KNIGHTS_OF_PLAYER0 = "KNIGHTS_OF_PLAYER0"; //knightsOfTerra etc., not the knights
    private const string KNIGHTS_OF_PLAYER1 = "KINGHTS_OF_PLAYER1"; //knightsOfTerra etc., not the knights
    private const string INITITIAL_SITUATION = "INITIAL_SITUATION";
    private const string SHOT = "SHOT";
    private const string FINAL_SITUATION = "FINAL_SITUATION";
    private const string LAST_ACTION = "LAST_ACTION";
    private const string IS_INVITE = "IS_INVITE";
    private const string NUM_SOLDIERS = "NUM_SOLDIERS";
    private const string KEY = "KEY";
    private const string SCENE_ID = "SCENE_ID";
    private const string LAST_CHAT_MESSAGE = "LAST_CHAT_MESSAGE";
    private const string LAST_SAVEDATE = "LAST_SAVE";
    private const string WINNER = "WINNER";
    private const string PLAYER0_SAW_END = "PLAYER1_SAW_END";
    private const string PLAYER1_SAW_END = "PLAYER2_SAW_END";
    private const string FRIENDS = "FRIENDS";
    /// <summary>
    /// A turn counts as expired this many hours after LastSave; see GetRemainingTimeForTurn.
    /// </summary>
    private const int HOURS_BEFORE_MATCH_TIMEOUT = 72;
    /// <summary>
    /// Used by Save, Delete and MarkSecondPlayerSawGameEnd. It is set by CreateInvite or by the
    /// loader, so every instance shown here has one.
    /// </summary>
    private Client client;

    private string player0ID = INVALID_VALUE;
    private string player0Name = INVALID_VALUE;
    private string player1ID = INVALID_VALUE;
    private string player1Name = INVALID_VALUE;
    private string playersTurn = INVALID_VALUE;
    private string knightsOfPlayer0 = INVALID_VALUE;
    private string knightsOfPlayer1 = INVALID_VALUE;
    private string initialSituation = INVALID_VALUE;
    private string shot = INVALID_VALUE;
    private string finalSituation = INVALID_VALUE;
    private string lastChatMessage = INVALID_VALUE;
    private string winner = INVALID_VALUE;
    /// <summary>
    /// True during the invite and setup phase and stored as the IS_INVITE column. Update clears it,
    /// and ResetForReplay sets it again.
    /// </summary>
    private bool initialize = true;
    private bool player0SawEnd = false;
    private bool player1SawEnd = false;
    private bool friends = false;
    private SceneID scene = SceneID.OnlineMultiplayerScene;
    private Action lastAction = Action.none;
    /// <summary>
    /// Defaults to construction time; loaded rows replace it with the stored value.
    /// </summary>
    private DateTime lastSave = DateTime.UtcNow;
    private int numSoldiersPerTeam = 6;

    //key is used to identify the match on the server, not visible
    private string key = INVALID_VALUE;

    /// <summary>
    /// Private, so outside code can only obtain instances through CreateInvite or the static
    /// loaders.
    /// </summary>
    private SaveableGame()
    {
    }

    //
    // PROPERTIES
    //
    public string Player0ID
    {
        get { return player0ID; }

        private set { player0ID = value; }
    }

    public string Player0Name
    {
        get { return player0Name; }

        private set { player0Name = value; }
    }

    public string Player1ID
    {
        get { return player1ID; }

        private set { player1ID = value; }
    }

    public string Player1Name
    {
        get { return player1Name; }

        private set { player1Name = value; }
    }

    public string PlayersTurn
    {
        get { return playersTurn; }

        private set { playersTurn = value; }
    }

    public string KnightsOfPlayer0
    {
        get { return knightsOfPlayer0; }

        private set { knightsOfPlayer0 = value; }
    }

    public string KnightsOfPlayer1
    {
        get { return knightsOfPlayer1; }

        private set { knightsOfPlayer1 = value; }
    }

    public string InitialSituation
    {
        get { return initialSituation; }

        private set { initialSituation = value; }
    }

    public string Shot
    {
        get { return shot; }

        private set { shot = value; }
    }

    public string FinalSituation
    {
        get { return finalSituation; }

        private set { finalSituation = value; }
    }

    public string LastChatMessage
    {
        get { return lastChatMessage; }

        private set { lastChatMessage = value; }
    }

    public string Winner
    {
        get { return winner; }

        private set { winner = value; }
    }

    public bool Initialize
    {
        get { return initialize; }

        private set { initialize = value; }
    }

    public bool Player0SawEnd
    {
        get { return player0SawEnd; }

        private set { player0SawEnd = value; }
    }

    public bool Player1SawEnd
    {
        get { return player1SawEnd; }

        private set { player1SawEnd = value; }
    }

    public bool Friends
    {
        get { return friends; }

        private set { friends = value; }
    }

    public SceneID Scene
    {
        get { return scene; }

        private set { scene = value; }
    }

    public Action LastAction
    {
        get { return lastAction; }

        private set { lastAction = value; }
    }

    /// <summary>
    /// The only property with a public setter.
    /// </summary>
    public DateTime LastSave {
        get {
            return lastSave;
        } set {
            lastSave = value;
        }
    }

    public int NumSoldiersPerTeam
    {
        get { return numSoldiersPerTeam; }

        private set { numSoldiersPerTeam = value; }
    }

    /// <summary>
    /// Even when invalid, the sentinel is still returned after the error is logged.
    /// </summary>
    public string GetKey()
    {
        if (! IsKeyValid())
        {
            Debug.LogError("Invalid key of game was asked, initialize=" + Initialize);
        }
        return key;
    }

    public bool IsKeyValid()
    {
        return !key.Equals(INVALID_VALUE);
    }

    /// <summary>
    /// Clears the round data, hands the turn to the other player and clears the key, without
    /// saving. The key depends only on scene and IDs, so the next Save derives the same key and
    /// overwrites the same row.
    /// </summary>
    public void ResetForReplay()
    {
        InitialSituation = INVALID_VALUE;
        Shot = INVALID_VALUE;
        FinalSituation = INVALID_VALUE;
        LastChatMessage = INVALID_VALUE;
        Initialize = true;
        Player0SawEnd = false;
        Player1SawEnd = false;
        
        // The turn swaps between the two IDs; if PlayersTurn matches neither, it stays unchanged.
        if (PlayersTurn.Equals(Player1ID))
        {
            PlayersTurn = Player0ID;
        }
        else if (PlayersTurn.Equals(Player0ID))
        {
            PlayersTurn = Player1ID;
        }
        
        LastAction = Action.none;
        NumSoldiersPerTeam = 6;
        Winner = INVALID_VALUE;
        key = INVALID_VALUE;
        LastSave = DateTime.UtcNow;
    }

    /// <summary>
    /// Example: saved 10 hours ago, it returns about 62 hours; after 72 hours, it returns zero
    /// instead of a negative span.
    /// </summary>
    public TimeSpan GetRemainingTimeForTurn()
    {
        DateTime timeOut = LastSave.AddHours(HOURS_BEFORE_MATCH_TIMEOUT);
        TimeSpan remainingTime = timeOut - DateTime.UtcNow;
        if (remainingTime.TotalMinutes > 0)
        {
            return remainingTime;
        }
        return new TimeSpan(0);
    }

    public bool IsSecondPlayerDataValid()
    {
        // A name of "<pending>" also counts as missing.
        return !Player1Name.Equals(INVALID_VALUE) && !Player1Name.Equals("<pending>") && (KnightsOfPlayer1 != INVALID_VALUE);
    }

    public bool IsWinnerValid()
    {
        return !Winner.Equals(INVALID_VALUE);
    }

    public bool IsInitialSituationValid()
    {
        return !InitialSituation.Equals(INVALID_VALUE);
    }

    public bool IsFinalSituationValid()
    {
        return !FinalSituation.Equals(INVALID_VALUE);
    }

    public bool IsLastChatMessageValid()
    {
        return !LastChatMessage.Equals(INVALID_VALUE);
    }


    /// <summary>
    /// Sets up skeleton with all known data and saves to cloud
    /// </summary>
    /// <param name="client"></param>
    /// <param name="invitorName"></param>
    /// <param name="invitorID"></param>
    /// <param name="invitedName"></param>
    /// <param name="invitedID"></param>
    /// <param name="invitorKnights"></param>
    /// <param name="scene"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public static SaveableGame CreateInvite(Client client, string invitorName, string invitorID, string invitedName, string invitedID, string invitorKnights, SceneID scene, bool friends = false, System.Action<bool> callback = null)
    {
        // Both IDs get a "simple" prefix unless they already start with it; "abc" becomes
        // "simpleabc", while "simple42" is kept.
        SaveableGame result = new SaveableGame();

        if(invitorID.Length < 6 || invitorID.Substring(0, 6) != "simple")
        {
            invitorID = "simple" + invitorID;
        }
        if (invitedID.Length < 6 || invitedID.Substring(0, 6) != "simple")
        {
            invitedID = "simple" + invitedID;
        }

        result.client = client;
        result.Player0Name = invitorName;
        result.Player0ID = invitorID;
        result.Player1Name = invitedName;
        result.Player1ID = invitedID;
        result.Initialize = true;
        result.KnightsOfPlayer0 = invitorKnights;
        // The invited player moves first.
        result.PlayersTurn = invitedID; //invited player creates initial situation
        result.Scene = scene;
        result.Friends = friends;
        // The save is asynchronous, so the object returns before it finishes; the outcome arrives
        // through callback.
        result.Save(callback);
        
        
        return result;
    }

    /// <summary>
    /// With no key, nothing is deleted and the callback is never invoked.
    /// </summary>
    public void Delete(System.Action<bool> callback = null)
    {
        if(! key.Equals(INVALID_VALUE))
            client.BigDB.DeleteKeys(
                MATCH_TABLE,
                        new string[] { key },
                        () =>
                        {
                            if (callback != null)
                            {
                                callback.Invoke(true);
                            }
                        },
                        (PlayerIOError result) => { Debug.LogError("Could not delete match from DB, key=" + key); Debug.LogException(result); if (callback != null) { callback.Invoke(false); } }
            );
    }

    public void SetInvitedData(string invitedPlayersName, string knightsOfInvitedPlayer, System.Action<bool> callback)
    {
        // Filling these makes IsSecondPlayerDataValid true, unless the name is "<pending>".
        Player1Name = invitedPlayersName;
        KnightsOfPlayer1 = knightsOfInvitedPlayer;
        Save(callback);
    }

    public void Update(string playersTurn, int player0Points, int player1Points, int player0Gems, int player1Gems, string initialSituation, string shot, string finalSituation, Action lastAction, string lastChatMessage, System.Action<bool> callback)
    {
        // Ends the invite phase, so the saved IS_INVITE becomes false.
        Initialize = false;
        InitialSituation = initialSituation;
        Shot = shot;
        FinalSituation = finalSituation;
        PlayersTurn = playersTurn;
        LastAction = lastAction;
        LastChatMessage = lastChatMessage;
        Save(callback);
    }

    /// <summary>
    /// Saves without a callback, so the caller gets no success or failure signal.
    /// </summary>
    public void SetFriends()
    {
        friends = true;
        Save();
    }

    /// <summary>
    /// Copies values received from elsewhere into memory only; nothing is saved.
    /// </summary>
    public void ReadSync(string playersTurn, bool initialize, Action lastAction, string knightsOfPlayer0, string knightsOfPlayer1, string initialSituation, string finalSituation, string shot, int numSoldiersPerTeam, string lastChat)
    {
        PlayersTurn = playersTurn;
        Initialize = initialize;
        LastAction = lastAction;
        LastChatMessage = lastChat;
        KnightsOfPlayer0 = knightsOfPlayer0;
        KnightsOfPlayer1 = knightsOfPlayer1;
        InitialSituation = initialSituation;
        FinalSituation = finalSituation;
        Shot = shot;
        NumSoldiersPerTeam = numSoldiersPerTeam;
    }

    public void SaveFinishedGame(string winner, bool player0SawEnd, bool player1SawEnd, System.Action<bool> callback)
    {
        Winner = winner;
        // Each flag is OR-ed with its current value, so once set it stays true.
        Player0SawEnd = player0SawEnd || Player0SawEnd;
        Player1SawEnd = player1SawEnd || Player1SawEnd;
        Save(callback);
    }

    public void MarkSecondPlayerSawGameEnd(System.Action<bool> callback)
    {
        // Only the flag of the connected user is set. If that user is neither player, an error is
        // logged, nothing is saved and callback is not called.
        if (client.ConnectUserId == Player0ID)
        {
            Player0SawEnd = true;
            Save(callback);
        }
        else if (client.ConnectUserId == Player1ID)
        {
            Player1SawEnd = true;
            Save(callback);
        }
        else
        {
            Debug.LogError("LocalPlayer with id\"" + client.ConnectUserId + "\" is neither player0 with id\"" + Player0ID + "\"  nor player1 with id\"" + Player1ID + "\" ");
        }
    }

    /// <summary>
    /// saves current values to db
    /// </summary>
    private void Save(System.Action<bool> callback = null)
    {
        if (!IsKeyValid())
        {
            // The scene's enum number, as text, prefixes the key.
            string sceneIDRepresentation = ((int)Scene).ToString();
            // Example: scene 3 and IDs of 10 and 12 characters give min(48, 10, 12) = 10 ID
            // characters, so the key is 11 long.
            int amountOfPLayerIDSign = Mathf.Min(new int[]{ 49 - sceneIDRepresentation.Length , Player0ID.Length, Player1ID.Length });
            // Each key character is the smaller of the two IDs' characters at that position. For
            // example, "simpleAB" and "simpleBA" give "simpleAA", so both players derive the same
            // key whichever side they are on.
            char[] playerSign = new char[amountOfPLayerIDSign];
            for (int i = 0; i < amountOfPLayerIDSign; i++)
            {
                playerSign[i] = Player0ID[i] < Player1ID[i] ? Player0ID[i] : Player1ID[i];
            }
            key = sceneIDRepresentation + new String(playerSign); 
        }

        // Loads the row, or creates it, then overwrites every column and saves it. callback gets
        // true only after that second step succeeds, and false if either step fails.
        client.BigDB.LoadOrCreate(
            MATCH_TABLE,
            key,
            delegate(DatabaseObject result)
            {
                result.Set(PLAYER0_ID, Player0ID);
                result.Set(PLAYER0_NAME, Player0Name);
                result.Set(PLAYER1_ID, Player1ID);
                result.Set(PLAYER1_NAME, Player1Name);
                result.Set(PLAYERS_TURN, PlayersTurn);
                result.Set(KNIGHTS_OF_PLAYER0, KnightsOfPlayer0);
                result.Set(KNIGHTS_OF_PLAYER1, KnightsOfPlayer1);
                result.Set(INITITIAL_SITUATION, InitialSituation);
                result.Set(SHOT, Shot);
                result.Set(FINAL_SITUATION, FinalSituation);
                // Enums are stored by name and read back with Enum.Parse in
                // ReadGamesFromDatabaseObjects.
                result.Set(LAST_ACTION, (Enum.GetName(typeof(Action), LastAction)));
                result.Set(IS_INVITE, Initialize);
                result.Set(PLAYER0_SAW_END, Player0SawEnd);
                result.Set(PLAYER1_SAW_END, Player1SawEnd);
                result.Set(FRIENDS, Friends);
                result.Set(KEY, key);
                result.Set(NUM_SOLDIERS, NumSoldiersPerTeam);
                result.Set(LAST_CHAT_MESSAGE, LastChatMessage);
                result.Set(SCENE_ID, Enum.GetName(typeof(SceneID), Scene));
                // Written with the de-DE culture, and the loader parses with the same culture so
                // the text round-trips.
                result.Set(LAST_SAVEDATE, LastSave.ToString(new CultureInfo("de-DE")));
                result.Set(WINNER, Winner);
                result.Save(() =>
                {
                    if(callback != null)
                    {
                        callback.Invoke(true);
                    }
                }, (PlayerIOError error) => { Debug.LogError(error); if(callback != null) { callback.Invoke(false); } });
            },
            delegate(PlayerIOError error)
            {
                Debug.LogError("Could not save game, exception:");
                Debug.LogError(error);
                if (callback != null)
                {
                    callback.Invoke(false);
                }
            }
        );

        // Runs as soon as the save is requested, without waiting for either callback. It notifies
        // whichever listed player is not the connected user.
        if (PlayerIOManager.IsReady() && Lobby.GetConnectionState() == ConnectionState.connected)
        {
            if (Player0ID == PlayerIOManager.client.ConnectUserId)
            {
                Lobby.TellPlayerToUpdateMatchlist(Player1ID);
            }
            else if (Player1ID == PlayerIOManager.client.ConnectUserId)
            {
                Lobby.TellPlayerToUpdateMatchlist(Player0ID);
            }
        }
    }

    /// <summary>
    /// Loads at most limit matches found under playerID in the byPlayersTurn index.
    /// </summary>
    public static void LoadGamesForPlayer(Client client, string playerID, int limit, Action<List<SaveableGame>> callback)
    {
        client.BigDB.LoadRange(
            MATCH_TABLE, 
            ORDER_BY_PLAYERS_TURN, 
            new object[] { playerID },
            null,
            null,
            limit, 
            delegate(DatabaseObject[] result) { HandleLoadedGames(result, callback, client); },
            delegate(PlayerIOError result) { HandleLoadingGamesError(result, callback); }
        );
    }

    /// <summary>
    /// Runs two queries in sequence, player0 index then player1 index, and returns both sets
    /// together, so up to twice limit. If either query fails, the callback gets an empty list, even
    /// when the first query succeeded.
    /// </summary>
    public static void LoadAllGamesWithPlayer(Client client, string playerID, int limit, Action<List<SaveableGame>> callback)
    {
        client.BigDB.LoadRange(
            MATCH_TABLE,
            ORDER_BY_PLAYER0ID,
            new object[] { playerID },
            null,
            null,
            limit,
            delegate(DatabaseObject[] result) {
                // The second query starts only from inside the first one's success callback.
                client.BigDB.LoadRange(
                MATCH_TABLE,
                ORDER_BY_PLAYER1ID,
                new object[] { playerID },
                null,
                null,
                limit,
                delegate(DatabaseObject[] result2)
                {
                    List<SaveableGame> results = new List<SaveableGame>();
                    results.AddRange(ReadGamesFromDatabaseObjects(client, result));
                    results.AddRange(ReadGamesFromDatabaseObjects(client, result2));
                    callback.Invoke(results);
                },
                delegate(PlayerIOError result2) { HandleLoadingGamesError(result2, callback); }); },
            delegate(PlayerIOError result) { HandleLoadingGamesError(result, callback); }
        );
    }

    /// <summary>
    /// Queries both orderings of the two IDs, at most three each, so up to six matches are
    /// returned.
    /// </summary>
    public static void LoadAllGamesWithPlayers(Client client, string playerID, string otherPlayerID, System.Action<List<SaveableGame>> callback)
    {
        client.BigDB.LoadRange(
            MATCH_TABLE,
            ORDER_BY_PLAYER_IDS, 
            new object[] { playerID, otherPlayerID },
            null,
            null,
            3,
            delegate(DatabaseObject[] result) {
                List<SaveableGame> games = ReadGamesFromDatabaseObjects(client, result);
                client.BigDB.LoadRange(
                    MATCH_TABLE,
                    ORDER_BY_PLAYER_IDS,
                    new object[] { otherPlayerID, playerID },
                    null,
                    null,
                    3,
                    delegate(DatabaseObject[] result2)
                    {
                        List<SaveableGame> moreGames = ReadGamesFromDatabaseObjects(client, result2);
                        games.AddRange(moreGames);
                        callback.Invoke(games);
                    },
                    delegate(PlayerIOError results) { HandleLoadingGamesError(results, callback); }
                );
            },
            delegate(PlayerIOError result) { HandleLoadingGamesError(result, callback); }
        );
    }

    public static void LoadGameWithKey(Client client, string key, Action<List<SaveableGame>> callback)
    {
        // A null row becomes an empty list, so callers always receive a list.
        client.BigDB.Load(
            MATCH_TABLE, 
            key,
            delegate(DatabaseObject result) { HandleLoadedGames(result == null ? new DatabaseObject[0] : new DatabaseObject[] {result}, callback, client); },
            delegate(PlayerIOError result) { HandleLoadingGamesError(result, callback); }
        );
    }

    private static void HandleLoadedGames(DatabaseObject[] result, System.Action<List<SaveableGame>> callback, Client client)
    {
        callback.Invoke(ReadGamesFromDatabaseObjects(client, result));
    }

    /// <summary>
    /// Callers get an empty list, which looks the same as having no matches; the error is only
    /// logged.
    /// </summary>
    private static void HandleLoadingGamesError(PlayerIOError error, System.Action<List<SaveableGame>> callback)
    {
        Debug.LogError("Could not load games, exception:");
        Debug.LogError(error);
        callback.Invoke(new List<SaveableGame>());
    }

    /// <summary>
    /// Rebuilds each row field by field into a new instance. Enum.Parse and DateTime.Parse throw if
    /// a stored value is not in the expected form.
    /// </summary>
    private static List<SaveableGame> ReadGamesFromDatabaseObjects(Client client, DatabaseObject[] result)
    {
        List<SaveableGame> toReturn = new List<SaveableGame>();

        foreach (DatabaseObject row in result)
        {
            SaveableGame game = new SaveableGame();

            game.Player0ID = row.GetString(PLAYER0_ID);
            game.Player1ID = row.GetString(PLAYER1_ID);
            game.Player0Name = row.GetString(PLAYER0_NAME);
            game.Player1Name = row.GetString(PLAYER1_NAME);
            game.Player0SawEnd = row.GetBool(PLAYER0_SAW_END);
            game.Player1SawEnd = row.GetBool(PLAYER1_SAW_END);
            game.Friends = row.GetBool(FRIENDS);
            game.KnightsOfPlayer0 = row.GetString(KNIGHTS_OF_PLAYER0);
            game.KnightsOfPlayer1 = row.GetString(KNIGHTS_OF_PLAYER1);
            game.LastChatMessage = row.GetString(LAST_CHAT_MESSAGE);
            game.PlayersTurn = row.GetString(PLAYERS_TURN);
            game.Winner = row.GetString(WINNER);
            game.LastSave = DateTime.Parse(row.GetString(LAST_SAVEDATE), new CultureInfo("de-DE"));

            game.InitialSituation = row.GetString(INITITIAL_SITUATION);

            string loadedAction = row.GetString(LAST_ACTION);
            game.LastAction = (Action) Enum.Parse(typeof (Action), loadedAction);

            game.Shot = row.GetString(SHOT);
            game.FinalSituation = row.GetString(FINAL_SITUATION);
            game.Initialize = row.GetBool(IS_INVITE);

            game.NumSoldiersPerTeam = row.GetInt(NUM_SOLDIERS);

            // Restoring the key and client lets Save and Delete on a loaded game act on the same
            // row.
            game.key = row.GetString(KEY);
            game.client = client;

            string loadedSceneID = row.GetString(SCENE_ID);
            game.Scene = (SceneID) Enum.Parse(typeof (SceneID), loadedSceneID);

            toReturn.Add(game);
        }

        return toReturn;
    }
}
