/*
 * Runs a turn-based local match against a computer opponent: it sets up both teams, alternates
 * turns between the player and the AI, waits for the physics to come to rest after every shot, and
 * settles rewards and level unlocks at game over. Start loads the soldiers and launches
 * StartMatch. The match begins via ChangeT once the fixed delay has passed and, if
 * waitForPhysicsBeforeGameStart is set, all bodies are asleep. Each shot stores a
 * PhysicsSleepHandler and sets waitingForPhysics, and Update fires that handler once everything
 * sleeps. ChangeTurn then either ends the game through ProcessGameOver or moves the camera and
 * calls FinishTurnChange, which readies the player's soldiers or schedules the AI shot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocalSingleplayerGameLogic : GameLogic
{
    /// <summary>
    /// Windows closed at the start of every ChangeTurn, whether the game continues or ends.
    /// </summary>
    public Window[] WindowsToHideOnTurnEnd;
    /// <summary>
    /// Filled in Start with the left player's name (player meshes) and the right player's name
    /// (enemy meshes).
    /// </summary>
    public TextMesh[] playerNameTextMeshs, enemyNameTextMeshs;
    /// <summary>
    /// Seconds DelayedShot waits before the AI fires, after the camera has reached the enemy
    /// soldier.
    /// </summary>
    public float enemyReactionTime = 0f;

    /// <summary>
    /// The player's most recent shooter; GetSoldierPositionToShow points the camera back at it on
    /// the player's next turn while it is alive.
    /// </summary>
    public Soldier lastUsedSoldier;


    /// <summary>
    /// When set, the match start also waits until GameObjectManager reports every body asleep, not
    /// only for the fixed start delay.
    /// </summary>
    public bool waitForPhysicsBeforeGameStart;
    /// <summary>
    /// While true, Update polls every frame for all bodies to be asleep, and SkipTurn and
    /// IsTurnSkipable refuse the player's request.
    /// </summary>
    private bool waitingForPhysics;
    /// <summary>
    /// Set by StartMatch after TIMEBEFOREMATCHSTART seconds; StartMatchIfReady needs it before it
    /// can start the match.
    /// </summary>
    private bool timeBeforeMatchStartOver;
    /// <summary>
    /// Single slot shared by the start-up wait and ExecuteShot, so the most recently assigned
    /// handler is the one Update runs.
    /// </summary>
    private Callback PhysicsSleepHandler;
    private const float PHYSICSTIME = 5f;
    private const float TIMEBEFOREMATCHSTART = 2f;
    private const float TIMEAFTERGAMEOVER = 2f;
    private const float TURNTIME = 30f;
    /// <summary>
    /// Enemy equipment per soldier slot; each array needs at least numSoldiersPerTeam entries,
    /// because Start indexes them by enemy soldier position.
    /// </summary>
    public ItemLabels[] weaponsCPU, shieldsCPU, bootsCPU;
    public Window gameUIWindow;

    public Window[] rescuedKnightWindows;

    /// <summary>
    /// Scene unlocked on a win; if it was still locked, its entry in ProcessGameOver's switch
    /// decides which soldier is created.
    /// </summary>
    public SceneID unlockedSceneIfVictory;
    public static event Action<SceneID> OnNewSceneUnlocked;
    /// <summary>
    /// Raised with the match's PlayerGems only, even though bonusGems are also added to the coins.
    /// </summary>
    public static event Action<int> OnCollectedCoins;

    public int bonusGems;
    public TextMesh bonusGemsTextMesh;
    public GameObject gemSymbol;

    void Start()
    {
        if (GameLogic.OnSetChatEnabled != null) {
            OnSetChatEnabled(false);
        }

        // ChangeTurn swaps 0 and 1, so starting on the opposite side makes the first ChangeTurn,
        // run by ChangeT, hand the turn to whoever should begin.
        if (IsLocalPlayerBeginning()) {
            this.PlayersTurn = enemyIndex;
        } else {
            this.PlayersTurn = playerIndex;
        }

        // The arrow starts on the side PlayersTurn currently names; ChangeTurn's ChangePosition
        // then moves it over.
        if (IsPlayerLeftPlayer(this.PlayersTurn)) {
            TurnArrow.Instance.TakePosition(TurnArrow.position.left);
        } else {
            TurnArrow.Instance.TakePosition(TurnArrow.position.right);
        }
        
        List<int> shuffled_soldier_indexes;
        // A preselected team is used only if its size matches numSoldiersPerTeam exactly;
        // otherwise all alive soldier indexes are shuffled.
        if (GameLogic.selectedSoldiers != null && GameLogic.selectedSoldiers.Count == GameLogic.numSoldiersPerTeam) {
            shuffled_soldier_indexes = GameLogic.selectedSoldiers;
        } else {
            shuffled_soldier_indexes = Soldier.GetAliveSoldiersIndexes();
            shuffled_soldier_indexes = GameLogic.ShuffleList(shuffled_soldier_indexes);
        }
        // The player's team is capped at the number of available indexes, so the load loop below
        // cannot run past shuffled_soldier_indexes; the enemy team always gets the full
        // numSoldiersPerTeam.
        GameObjectManager.Instance.InstantiateSoldiers(0, Mathf.Min(numSoldiersPerTeam, shuffled_soldier_indexes.Count));
        GameObjectManager.Instance.InstantiateSoldiers(1, numSoldiersPerTeam);

        
        if (ButtonRotation.EnableGamepad)
        {
            this.SetButtonRotation(0);
        }
        

        
        for (int i = 0; i < GameObjectManager.Instance.GetPlayerSoldiers(0).Count; i++) {
            GameObjectManager.Instance.GetPlayerSoldiers(0)[i].Load(shuffled_soldier_indexes[i]);
            GameObjectManager.Instance.GetPlayerSoldiers(0)[i].SetHeadAndRotation(true, false);
        }
        for (int i = 0; i < GameObjectManager.Instance.GetPlayerSoldiers(1).Count; i++) {
            GameObjectManager.Instance.GetPlayerSoldiers(1)[i].LoadPrefab(weaponsCPU[i], shieldsCPU[i], bootsCPU[i]);
            GameObjectManager.Instance.GetPlayerSoldiers(1)[i].SetHeadAndRotation(false, true);
        }//Zum Feind die nötigen Soldaten anziehen
        

        GameObjectManager.Instance.timer0.gameObject.SetActive(false);
        GameObjectManager.Instance.timer1.gameObject.SetActive(false);
        GameLogic.Reset();
        GuiCamera.Instance.UpdatePlayerNames(this.GetLeftPlayersName(), this.GetRightPlayersName());
        foreach (TextMesh textMesh in enemyNameTextMeshs) {
            textMesh.text = this.GetRightPlayersName();
        }
        foreach (TextMesh textMesh in playerNameTextMeshs) {
            textMesh.text = this.GetLeftPlayersName();
        }
        DeactivateObjects();
        // Registers a handler that clears the wait and tries to start; if the bodies settle before
        // StartMatch's delay ends, that first attempt does nothing and StartMatch makes the second
        // one.
        if (waitForPhysicsBeforeGameStart) {
            waitingForPhysics = true;
            this.PhysicsSleepHandler = delegate() {
                this.waitingForPhysics = false;
                this.StartMatchIfReady();
            };
            waitingForPhysics = true;
        }
        StartCoroutine(this.StartMatch());
    }



    void Update()
    {
        // Clears the flag after the handler returns, so each handler runs at most once per wait.
        if (waitingForPhysics && GameObjectManager.Instance.AreAllAsleep())
        {
            if (PhysicsSleepHandler != null)
                PhysicsSleepHandler();

            waitingForPhysics = false;
        }
    }



    override public void ChangeTurn()
    {
        // Every soldier is reset and snapped back before either branch, so game over and a normal
        // turn change both start from the same state.
        MatchCamera.Instance.StopFollowingTransform();
        foreach (Soldier soldier in GameObjectManager.Instance.soldiers)
        {
            soldier.SetAttacking(false);
            soldier.SnapBack();
        }
        foreach (Window window in WindowsToHideOnTurnEnd)
        {
            window.Hide();
        }


        if (IsGameOver())
        {
            // Runs before any camera move, which keeps GetSoldierPositionToShow from being reached
            // when one team has no soldiers left.
            ProcessGameOver(ComputeGameResult(true));
        }
        else
        {
            switch (this.PlayersTurn)
            {
                // A turn index of -1 picks a random side and recurses; the recursive call flips it
                // again, e.g. Range(0, 2) gives 0, the arrow goes left, and case 0 then hands the
                // turn to player 1 with the arrow moved right.
                case -1:
            this.PlayersTurn = UnityEngine.Random.Range(0, 2);
            if (this.PlayersTurn == 0)
            {
                TurnArrow.Instance.TakePosition(TurnArrow.position.left);
            }
            else
            {
                TurnArrow.Instance.TakePosition(TurnArrow.position.right);
            }
            this.ChangeTurn();
                    break;
                case 0:
                    PlayersTurn = 1;
                    TurnArrow.Instance.ChangePosition();
                    Soldier soldier0 = GetSoldierPositionToShow(1);
                    // The turn is only completed once the camera reaches the soldier, so no
                    // soldier is readied and the AI does not fire while the camera is moving.
                    MatchCamera.Instance.MoveToPosition(soldier0.transform.position, delegate()
                    {
                        FinishTurnChange();
                    }, 
                        soldier0, true);
                    break;
                case 1:
                    PlayersTurn = 0;
                    TurnArrow.Instance.ChangePosition();
                    Soldier soldier1 = GetSoldierPositionToShow(0);
                    MatchCamera.Instance.MoveToPosition(soldier1.transform.position, delegate()
                    {
                        FinishTurnChange();
                    }, 
                        soldier1, true);
                    break;
            }
        }
    }

    /// <summary>
    /// The player may skip only on their own turn and only once the last shot has settled.
    /// </summary>
    override public void SkipTurn()
    {
        if (this.PlayersTurn == 0 && !waitingForPhysics)
        {
            this.ChangeTurn();
        }
    }


    override public void ExecuteShot(Vector2 force, int soldierIndex)
    {
        // Every soldier of the shooting side counts down its skip counter, not only the one that
        // fires.
        foreach (Soldier soldier in GameObjectManager.Instance.GetPlayerSoldiers(PlayersTurn))
        {
            soldier.SkipTurns--;
        }
        // Nobody is ready while the shot is in flight; FinishTurnChange readies soldiers again
        // after the next turn change.
        foreach (Soldier soldier in GameObjectManager.Instance.soldiers)
        {
            soldier.SetReady(false);
        }
        

        // soldierIndex indexes the shared soldiers list of both teams, not one team's list.
        MatchCamera.Instance.FollowTransform(GameObjectManager.Instance.soldiers[soldierIndex].transform);

        GameObjectManager.Instance.soldiers[soldierIndex].Shoot(force);
        if (PlayersTurn == 0)
        {
            lastUsedSoldier = GameObjectManager.Instance.soldiers[soldierIndex];
        }


        // This replaces any earlier handler; once Update sees all bodies asleep, it freezes them
        // and moves on to the next turn.
        this.PhysicsSleepHandler = delegate () {
            GameObjectManager.Instance.SetAllSleep();
            this.waitingForPhysics = false;
            this.ChangeTurn();
        };
        waitingForPhysics = true;
    }
    override public bool IsGameOver()
    {
        // Ends the game if either side has lost its home base, has no soldiers left alive, or if
        // either surrender flag is set.
        if (!GameObjectManager.Instance.homeBases[0].IsAlive() || GameObjectManager.Instance.CountAliveSoldiers(0) <= 0 ||
            GameLogic.playerSurrendered || GameLogic.enemySurrendered)
        {
            return true;
        }
        else if (!GameObjectManager.Instance.homeBases[1].IsAlive() || GameObjectManager.Instance.CountAliveSoldiers(1) <= 0 ||
            GameLogic.playerSurrendered || GameLogic.enemySurrendered)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// The player argument is not used; any surrender ends the match as a loss.
    /// </summary>
    override protected void Surrender(int player)
    {
        ProcessGameOver(GameResult.loss);
    }

    public void EndGame(GameResult r) {
        ProcessGameOver(r);
    }
    override public bool IsTurnSkipable()
    {
        return (this.PlayersTurn == 0 && !waitingForPhysics);
    }

    override public void Replay()
    {
        // Reloads the current scene, which rebuilds the match from Start with fresh state.
        Application.LoadLevel(Application.loadedLevel);
    }



    private bool showedGameOverWindow = false;
    /// <summary>
    /// Guarded by showedGameOverWindow so the rewards and unlocks are applied only once, even if
    /// more than one path reports game over.
    /// </summary>
    override protected void ProcessGameOver(GameResult r)
    {
        if (showedGameOverWindow)
        {
            return;
        }
        showedGameOverWindow = true;
        
        GameLogic.lastResult = r;
        GameObjectManager.Instance.SetAllSleep();
        Window.HideAll();


        bool showRescuedKnightWindow = false;
        if (r == GameResult.win) {
            // A win pays both the collected PlayerGems and the fixed bonusGems into the player's
            // coins.
            LocalPlayer.Coins += GameLogic.PlayerGems;

            LocalPlayer.Coins += bonusGems;
            
            if (OnCollectedCoins != null) {
                OnCollectedCoins(GameLogic.PlayerGems);
            }
            bonusGemsTextMesh.text = bonusGems.ToString();
            gemSymbol.SetActive(true);
            


            //*** Level freischalten
            bool unlockedNewLevel = !LocalPlayer.IsLevelUnlocked(unlockedSceneIfVictory);
            LocalPlayer.SetLevelUnlocked(this.unlockedSceneIfVictory, true);
            // Raised on every win, including replays of a level that was already unlocked.
            if (OnNewSceneUnlocked != null) {
                OnNewSceneUnlocked(this.unlockedSceneIfVictory);
            }


            //Erstellt neuen Soldaten
            if (unlockedNewLevel)
            {
                // A new soldier is created only on the first unlock, e.g. winning into
                // LocalSingleplayerScene3 for the first time creates soldier 2; other scenes
                // create none.
                switch (this.unlockedSceneIfVictory)
                {
                    case SceneID.LocalSingleplayerScene2:
                        Soldier.Create(1);
                        break;
                    case SceneID.LocalSingleplayerScene3:
                        Soldier.Create(2);
                        break;
                    case SceneID.LocalSingleplayerScene4:
                        Soldier.Create(3);
                        break;
                    case SceneID.LocalSingleplayerScene5:
                        Soldier.Create(4);
                        break;
                    case SceneID.LocalSingleplayerScene6:
                        Soldier.Create(5);
                        break;
                    default:
                        break;
                }
            }

            if (unlockedNewLevel)
            {
                showRescuedKnightWindow = true;
            }

        } else {
            // Any result other than a win hides the button for loading the last unlocked level, if
            // one exists in the scene.
            LoadLastUnlockedLevelButton btn = FindObjectOfType<LoadLastUnlockedLevelButton>();
            if (btn) {
                btn.gameObject.SetActive(false);
            }
        }

        if (showRescuedKnightWindow)
        {
            StartCoroutine(this.ShowRescuedKnightWindow());
        }
        else
        {
            StartCoroutine(this.ShowGameOverWindow());
        }
    }
    



    private void StartMatchIfReady()
    {
        // Starts only if the start delay is over and no physics wait is pending; StartMatch and
        // the sleep handler both call this, and whichever comes last succeeds.
        if (!waitForPhysicsBeforeGameStart || !waitingForPhysics)
        {
            if (this.timeBeforeMatchStartOver)
            {
                GameObjectManager.Instance.CoverWindow.Hide();
                this.StartCoroutine(this.ChangeT());
            }
        }
    }
    IEnumerator ChangeT()
    {
        // The cover stays visible for a further 0.8 seconds after CoverWindow is hidden, before
        // audio is restored and the first turn begins.
        yield return new WaitForSeconds(0.8f);
        GameObjectManager.Instance.Cover.SetActive(false);
        AudioListener.volume = 1f;
        this.gameStarted = true;
        this.ChangeTurn();
    }

    IEnumerator StartMatch()
    {
        yield return new WaitForSeconds(TIMEBEFOREMATCHSTART);
        this.timeBeforeMatchStartOver = true;
        this.StartMatchIfReady();
    }



    /// <summary>
    /// Attempts to return the recently used soldier
    /// </summary>
    /// <returns></returns>
    private Soldier GetSoldierPositionToShow(int playerIndex)
    {
        if (playerIndex == 0)
        {
            if (lastUsedSoldier != null && lastUsedSoldier.IsAlive())
            {
                return lastUsedSoldier;
            }
            else
            {
                List<Soldier> soldierList = new List<Soldier>(6);
                foreach (Soldier soldier in GameObjectManager.Instance.GetPlayerSoldiers(0))
                {
                    if (soldier.IsAlive())
                    {
                        soldierList.Add(soldier);
                    }
                }
                if (soldierList.Count > 0)
                {
                    return soldierList[UnityEngine.Random.Range(0, soldierList.Count)];
                }
                else
                {
                    throw new Exception("LocalSingleplayerGameLogic.GetSoldierTransformToShow(): No alive soldier found!");
                }
            }
        }//playerIndex == 0
        else
        {
            foreach (Soldier soldier in GameObjectManager.Instance.GetPlayerSoldiers(1))
            {
                if (soldier.IsAlive())
                {
                    return soldier;
                }
            }
            throw new Exception("LocalSingleplayerGameLogic.GetSoldierTransformToShow(): No alive soldier found!");
        }//playerIndex == 1
    }

    private void FinishTurnChange()
    {
        foreach (Soldier soldier in GameObjectManager.Instance.soldiers)
        {
            // Only the local player's soldiers become ready on their turn; enemy soldiers are
            // never readied and are driven by AI.AIShot instead.
            soldier.SetReady(PlayersTurn == soldier.soldierOwner && PlayersTurn == 0);
            soldier.transform.rotation = Quaternion.identity;
            // Rotations are reset and bodies put to sleep so leftover motion from the last shot
            // does not carry into the new turn.
            GameObjectManager.SetAsleep(soldier.gameObject);
        }
        if (PlayersTurn == 1)
        {
            StartCoroutine(DelayedShot());
        }
    }
    IEnumerator DelayedShot()
    {
        yield return new WaitForSeconds(this.enemyReactionTime);
        // Skips the shot if the turn index was reset to -1 during the wait.
        if (this.PlayersTurn != -1)
        {
            AI.AIShot();
        }
    }


    /// <summary>
    /// Shown instead of the game-over window when a win unlocked a new level; disabling MatchCamera
    /// stops further camera movement behind the window.
    /// </summary>
    IEnumerator ShowRescuedKnightWindow()
    {
        yield return new WaitForSeconds(TIMEAFTERGAMEOVER);
        foreach (Window window in rescuedKnightWindows)
        {
            window.Show();
        }
        if (lastResult == GameResult.win)
        {
            // Repeats the bonus display already set in ProcessGameOver, after TIMEAFTERGAMEOVER
            // seconds.
            bonusGemsTextMesh.text = bonusGems.ToString();
            gemSymbol.SetActive(true);
        }
        MatchCamera.Instance.enabled = false;
    }
    /// <summary>
    /// Shows the game-over window after TIMEAFTERGAMEOVER seconds and turns off MatchCamera.
    /// </summary>
    IEnumerator ShowGameOverWindow()
    {
        yield return new WaitForSeconds(TIMEAFTERGAMEOVER);
        GameObjectManager.Instance.GameOverWindow.Show();
        if (lastResult == GameResult.win)
        {
            bonusGemsTextMesh.text = bonusGems.ToString();
            gemSymbol.SetActive(true);
        }
        MatchCamera.Instance.enabled = false;
    }
    /// <summary>
    /// Parameterless handler type used for PhysicsSleepHandler.
    /// </summary>
    private delegate void Callback();
}
