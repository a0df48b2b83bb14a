/*
 * Holds the match rules and match state shared by every game mode. Subclasses implement shooting,
 * turn changes, surrender and game-over handling. This base keeps the player and enemy indices,
 * names, points, gems, surrender flags and last result in static fields, so they outlive the
 * component and a scene reload. SetupGame fills names and indices before a match, and Reset clears
 * the flags, result, points and gems. ComputeGameResult turns base and soldier state from
 * GameObjectManager into a result, and ComputeBonusPoints reads the stored lastResult. Awake and
 * OnDestroy keep Instance pointing at one live component.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class GameLogic : MonoBehaviour
{
    private const int POINTS_WIN = 1000;
    private const int POINTS_LOSE = 0;
    private const int POINTS_TIE = 500;


    public static GameLogic Instance;
    public bool collectPoints;
    public GameObject[] deactivatedObjects;
    public GameMode gameMode;
    public static System.Action<bool> OnSetChatEnabled;


    protected static bool playerSurrendered;
    protected static bool enemySurrendered;
    protected bool gameStarted;
    /// <summary>
    /// Soldier type indices chosen before the match; the local multiplayer mode uses them only when
    /// their count equals numSoldiersPerTeam.
    /// </summary>
    protected static List<int> selectedSoldiers;
    protected static int numSoldiersPerTeam = 1;

    /// <summary>
    /// Stays running until a mode's ProcessGameOver stores a result; ComputeBonusPoints and
    /// GetResultOfLastGame read it, and Reset puts it back to running.
    /// </summary>
    protected static GameResult lastResult = GameResult.running;
    private static int beginningPlayer;

    //1: RightPlayer, 0: LeftPlayer
    private int _playersTurn = -1;
    protected static int enemyIndex = 1;
    private static int enemyPoints;
    protected static string enemyName = "enemy";
    private static int gems;
    private static int enemyGems;

    protected bool isReplayPossible = true;

    protected static string playerName = "player";
    protected static int playerIndex;
    private static int playerPoints;

    public abstract void ExecuteShot(Vector2 force, int soldierIndex);
    public abstract void SkipTurn();
    public abstract bool IsTurnSkipable();
    protected abstract void Surrender(int player);

    /// <summary>
    /// The setter accepts only -1, 0 and 1; any other value is silently dropped and the previous
    /// turn is kept. The field starts at -1, which ChangeTurn treats as no side chosen yet.
    /// </summary>
    public int PlayersTurn
    {
        get { return _playersTurn; }
        set
        {
            if (value == -1 || value == 0 || value == 1)
                _playersTurn = value;
        }
    }

    /// <summary>
    /// Besides storing the value, the setter asks GuiCamera, when one exists, to redraw the player
    /// names.
    /// </summary>
    public static int EnemyPoints
    {
        get { return enemyPoints; }
        set
        {
            enemyPoints = value;
            if (GuiCamera.Instance)
            {
                GuiCamera.Instance.UpdatePlayerNames(playerName, enemyName);
            }
        }
    }

    /// <summary>
    /// Null or destroyed entries are skipped, because Unity's bool check on a destroyed object is
    /// false.
    /// </summary>
    protected void DeactivateObjects()
    {
        foreach (var deactivatedObject in deactivatedObjects)
        {
            if (deactivatedObject)
            {
                deactivatedObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The parameter hides the static playerIndex. Hands ButtonRotationIngame one Button per
    /// soldier of that side, in GetPlayerSoldiers order; if no ButtonRotationIngame is in the scene
    /// it logs an error and returns.
    /// </summary>
    protected void SetButtonRotation(int playerIndex)
    {
        var buttonRotationIngame = FindObjectOfType<ButtonRotationIngame>();
        if (buttonRotationIngame == null)
        {
            Debug.LogError("Could not find ButtonRotation!");
            return;
        }

        List<Soldier> s = GameObjectManager.Instance.GetPlayerSoldiers(playerIndex);
        Button[] buttons = new Button[s.Count];
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i] = s[i].GetComponent<Button>();
        }
        buttonRotationIngame.SetButtons(buttons);
    }

    public static int PlayerGems
    {
        get { return gems; }
        set
        {
            gems = value;
        }
    }

    public static int EnemyGems
    {
        get { return enemyGems; }
        set
        {
            enemyGems = value;
        }
    }

    public static int PlayerPoints
    {
        get { return playerPoints; }
        set
        {
            playerPoints = value;
            if (GuiCamera.Instance)
            {
                GuiCamera.Instance.UpdatePlayerNames(playerName, enemyName);
            }
        }
    }

    /// <summary>
    /// The first instance wins; any later one destroys its whole GameObject rather than replacing
    /// Instance.
    /// </summary>
    public virtual void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    /// <summary>
    /// Only the current instance clears Instance, so a destroyed duplicate cannot null out the live
    /// one.
    /// </summary>
    public virtual void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public virtual void ChangeTurn()
    {
    }

    public virtual bool GameStarted()
    {
        return gameStarted;
    }

    public virtual bool IsChatPossible()
    {
        return false;
    }

    /// <summary>
    /// Surrenders for the local player; each mode maps the side index to a result.
    /// </summary>
    public virtual void Surrender()
    {
        Surrender(playerIndex);
    }

    public virtual void AbortGame()
    {
        ProcessGameOver(GameResult.aborted);
    }

    public virtual void SendChatMessage(string message)
    {
    }

    public abstract bool IsGameOver();

    public abstract void Replay();

    /// <summary>
    /// Computes the result of the game
    /// </summary>
    /// <param name="loseIfNoSoldiersAlive">If set to <c>true</c> the game will end if one player doesn't have alive soldiers anymore. The game will count as lost for this player, if he doesn't have alive soldiers.</param>
    public virtual GameResult ComputeGameResult(bool loseIfNoSoldiersAlive = true)
    {
        // A side loses if it surrendered, if its home base is dead, or, only when
        // loseIfNoSoldiersAlive is true, if it has no living soldiers; && binds tighter than || in
        // the lines below. Both sides losing at once, such as one shot destroying both bases,
        // gives a tie.
        int aliveSoldiersP = GameObjectManager.Instance.CountAliveSoldiers(playerIndex);
        int aliveSoldiersE = GameObjectManager.Instance.CountAliveSoldiers(enemyIndex);

        bool pBaseDead;
        bool eBaseDead;


        Obstacle p0 = GameObjectManager.Instance.GetHomeBaseOfPlayer(0);
        Obstacle p1 = GameObjectManager.Instance.GetHomeBaseOfPlayer(1);

        // Home bases are fetched by side 0 and side 1 and then matched against playerIndex and
        // enemyIndex; an index other than 0 or 1 never counts as a dead base.
        pBaseDead = ((playerIndex == 0 && !p0.IsAlive()) || (playerIndex == 1 && !p1.IsAlive()));
        eBaseDead = ((enemyIndex == 0 && !p0.IsAlive()) || (enemyIndex == 1 && !p1.IsAlive()));


        bool enemyLost = false;
        bool playerLost = false;

        enemyLost = (enemySurrendered || eBaseDead || aliveSoldiersE == 0 && loseIfNoSoldiersAlive);
        playerLost = (playerSurrendered || pBaseDead || aliveSoldiersP == 0 && loseIfNoSoldiersAlive);

        if (!enemyLost && !playerLost) return GameResult.running;
        else if (enemyLost && playerLost) return GameResult.tie;
        else if (playerLost) return GameResult.loss;
        else if (enemyLost) return GameResult.win;
        else return GameResult.aborted;
    }

    protected abstract void ProcessGameOver(GameResult result);

    /// <summary>
    /// Determines whether the specified soldier <c>s</c> is one of the local player's soldiers.
    /// </summary>
    /// <returns><c>true</c> if the specified soldier  is of local player; otherwise, <c>false</c>.</returns>
    public bool IsSoldierLocalPlayersSoldier(Soldier s)
    {
        return s.soldierOwner == playerIndex;
    }

    public virtual bool IsLocalPlayerLeftPlayer()
    {
        return playerIndex == 0;
    }

    /// <summary>
    /// The parameter hides the static playerIndex, so this tests the given index, not the local
    /// player's.
    /// </summary>
    public bool IsPlayerLeftPlayer(int playerIndex)
    {
        return playerIndex == 0;
    }

    public string GetPlayerName()
    {
        return playerName;
    }

    public string GetEnemyName()
    {
        return enemyName;
    }

    /// <summary>
    /// Walks every soldier of both sides, in GameObjectManager order.
    /// </summary>
    public List<Soldier> GetAliveSoldiers()
    {
        List<Soldier> soldiers = new List<Soldier>();

        for (int i = 0; i < GameObjectManager.Instance.soldiers.Count; i++)
        {
            if (GameObjectManager.Instance.soldiers[i].IsAlive())
            {
                soldiers.Add(GameObjectManager.Instance.soldiers[i]);
            }
        }

        return soldiers;
    }

    /// <summary>
    /// Gets the right players name.
    /// </summary>
    /// <returns>The right player name.</returns>
    protected string GetRightPlayersName()
    {
        // The left side is index 0, so the local player's name goes on the left only when the
        // local index is 0.
        if (IsPlayerLeftPlayer(playerIndex)) return enemyName;
        else return playerName;
    }

    /// <summary>
    /// Gets the left players name.
    /// </summary>
    /// <returns>The left player name.</returns>
    protected string GetLeftPlayersName()
    {
        if (IsPlayerLeftPlayer(playerIndex)) return playerName;
        else return enemyName;
    }

    /// <returns><c>true</c> if its possible to replay the game; otherwise, <c>false</c>.</returns>
    public virtual bool IsReplayPossible()
    {
        return isReplayPossible;
    }

    /// <returns><c>true</c> if an player can surrender in this game mode; otherwise, <c>false</c>.</returns>
    public virtual bool IsSurrenderPossible()
    {
        return true;
    }

    /// <summary>
    /// Computes the bonus points gained from this match.
    /// </summary>
    /// <returns>The bonus points.</returns>
    public virtual int ComputeBonusPoints()
    {
        if (!collectPoints) return 0;
        // Reads the stored lastResult, not the current board. For example, win gives 1000, tie
        // 500, and both loss and aborted give 0.
        switch (lastResult)
        {
            case GameResult.win:
                return POINTS_WIN;
            case GameResult.loss:
                return POINTS_LOSE;
            case GameResult.tie:
                return POINTS_TIE;
            case GameResult.aborted:
                return POINTS_LOSE;
            default:
                return 0;
        }
    }

    /// <summary>
    /// True when SetupGame's beginningPlayer equals the local index.
    /// </summary>
    public static bool IsLocalPlayerBeginning() { return beginningPlayer == playerIndex; }

    public static int GetNumSoldiersPerTeam() { return numSoldiersPerTeam; }

    public static GameResult GetResultOfLastGame() { return lastResult; }

    public static void SetChosenSoldiers(List<int> selectedSoldiers) { GameLogic.selectedSoldiers = selectedSoldiers; }

    /// <summary>
    /// Only stores values. Reset touches none of them, so names and indices survive a later Reset.
    /// </summary>
    public static void SetupGame(string playerName, int playerIndex, string enemyName, int enemyIndex, int beginningPlayer, int numSoldiersPerTeam)
    {
        GameLogic.beginningPlayer = beginningPlayer;
        GameLogic.playerIndex = playerIndex;
        GameLogic.enemyIndex = enemyIndex;
        GameLogic.playerName = playerName;
        GameLogic.enemyName = enemyName;
        GameLogic.numSoldiersPerTeam = numSoldiersPerTeam;
    }

    /// <summary>
    /// Points are written through the backing fields, so unlike the property setters this triggers
    /// no GUI name refresh.
    /// </summary>
    public static void Reset()
    {
        playerSurrendered = false;
        enemySurrendered = false;
        lastResult = GameResult.running;
        playerPoints = 0;
        enemyPoints = 0;
        PlayerGems = 0;
        EnemyGems = 0;
    }

    /// <summary>
    /// Consumes its input: each pass moves one random element to the new list and removes it, so
    /// the list passed in ends empty. Example: [4, 7, 9] with picks 1, 1, 0 gives [7, 9, 4].
    /// </summary>
    protected static List<int> ShuffleList(List<int> list)
    {
        List<int> newList = new List<int>();

        while (list.Count > 0)
        {
            int rnd = Random.Range(0, list.Count);
            newList.Add(list[rnd]);
            list.RemoveAt(rnd);
        }
        return newList;
    }
}
