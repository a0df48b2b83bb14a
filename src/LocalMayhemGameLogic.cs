/*
 * Runs a local two-player match with no turns. One soldier per side spawns at fixed positions, and
 * any ready soldier may shoot. After a shot, Update waits until GameObjectManager reports
 * everything asleep, then makes every living soldier ready again. A dead soldier is replaced at
 * once for the same side, so only a destroyed home base, a surrender or an abort ends the match.
 * Start sets up shared state through SetupGame, and StartMatch and ChangeT lift the covers and
 * spawn the first soldiers. ProcessGameOver freezes play and shows the game-over window after a
 * delay.
 */
using UnityEngine;
using System.Collections;

public class LocalMayhemGameLogic : GameLogic {
    private const float TURNTIME = 15;
    private const float PHYSICSTIME = 5;
    private const float TIMEBEFOREMATCHSTART = 3;
    private const float TIMEAFTERGAMEOVER = 2;
    private const float SOLDIERRESPAWNTIME = 0.3f;

    public string leftPlayerName;
    public string rightPlayerName;

    public TextMesh[] playerNameTextMeshs;
    public TextMesh[] enemyNameTextMeshs;

    private bool waitingForPhysics = false;



    /// <summary>
    /// Where SpawnSoldier places new soldiers for side 0 and side 1.
    /// </summary>
    public Vector3 leftSpawnPosition;
    public Vector3 rightSpawnPosition;


    public Soldier soldierPrefab;
    /// <summary>
    /// Every soldier ever spawned, dead ones included, in spawn order; a soldier's soldierIndex is
    /// its position here.
    /// </summary>
    private System.Collections.Generic.List<Soldier> soldiers;
    private int numSoldiers = 0;


	// Use this for initialization
	void Start () {

        // The left player becomes index 0 and the local player, the right player becomes index 1,
        // side 0 begins, and each team has one soldier.
        GameLogic.SetupGame(leftPlayerName, 0, rightPlayerName, 1, 0, 1);

        GuiCamera.Instance.UpdatePlayerNames(leftPlayerName, rightPlayerName);

        foreach (var nameTextMesh in enemyNameTextMeshs)
        {
            nameTextMesh.text = rightPlayerName;
        }
        foreach (var nameTextMesh in playerNameTextMeshs)
        {
            nameTextMesh.text = leftPlayerName;
        }

        foreach(var homeBase in GameObjectManager.Instance.homeBases){
            // Any home base dying runs the game-over check.
            homeBase.OnDie += HomeBaseDestroyedHandler;
        }

        DeactivateObjects();
        
        // Created before StartMatch, so it exists before the first SpawnSoldier call about 3.8
        // seconds later.
        soldiers = new System.Collections.Generic.List<Soldier>(50);
        StartCoroutine(StartMatch());
	}

    public IEnumerator StartMatch()
    {
        // Waits 3 seconds and hides the cover window; ChangeT then waits another 0.8 seconds
        // before soldiers appear.
        yield return new WaitForSeconds(TIMEBEFOREMATCHSTART);
        GameObjectManager.Instance.CoverWindow.Hide();
        StartCoroutine(ChangeT());
    }

    private IEnumerator ChangeT()
    {
        yield return new WaitForSeconds(0.8f);
        GameObjectManager.Instance.Cover.SetActive(false);
        gameStarted = true;
        SpawnSoldier(0);
        SpawnSoldier(1);
    }

    public override void SkipTurn()
    {
        Debug.LogError("LocalMayhemGameLogic.SkipTurn() called, not implemented!");
    }

    public override void ExecuteShot(Vector2 force, int soldierIndex)
    {
        // soldierIndex indexes the local spawn list; SpawnSoldier sets each soldier's index to its
        // position in that list. Set before the shot, whose first hit may end the match.
        waitingForPhysics = true;
        soldiers[soldierIndex].Shoot(force);
        // The soldier stays not ready until ChangeTurn readies it once the physics has settled.
        soldiers[soldierIndex].SetReady(false);
    }

    /// <summary>
    /// The two branches differ only in spawn position. soldierIndex is taken before numSoldiers is
    /// incremented, so it equals the soldier's list position: left 0, right 1, and the first
    /// respawn gets 2.
    /// </summary>
    private void SpawnSoldier(int player)
    {
        if (player == 0)
        {
            Soldier newSoldier = (Soldier) Instantiate(soldierPrefab, leftSpawnPosition, Quaternion.identity);
            soldiers.Add(newSoldier);
            newSoldier.soldierIndex = numSoldiers;
            newSoldier.soldierOwner = player;
            newSoldier.LoadPrefab(ItemLabels.weaponFist, ItemLabels.shieldFist, ItemLabels.bareFeet);
            // Hooks respawning: this soldier's death spawns a replacement for its owner.
            newSoldier.OnDie += SoldierDieHandler;
            GameObjectManager.Instance.obstacles.Add(newSoldier);
            numSoldiers++;
            newSoldier.Revive();
            newSoldier.SetReady(true);
        }
        else
        {
            Soldier newSoldier = (Soldier)Instantiate(soldierPrefab, rightSpawnPosition, Quaternion.identity);
            soldiers.Add(newSoldier);
            newSoldier.soldierIndex = numSoldiers;
            newSoldier.soldierOwner = player;
            newSoldier.LoadPrefab(ItemLabels.weaponFist, ItemLabels.shieldFist, ItemLabels.bareFeet);
            newSoldier.OnDie += SoldierDieHandler;
            GameObjectManager.Instance.obstacles.Add(newSoldier);
            numSoldiers++;
            newSoldier.Revive();
            newSoldier.SetReady(true);
        }
    }

    private void SoldierDieHandler(Obstacle destroyed, Obstacle destroyer)
    {
        // Respawns for the same side; the dead soldier stays in the list.
        SpawnSoldier(((Soldier)destroyed).soldierOwner);
    }

    private void HomeBaseDestroyedHandler(Obstacle destroyed, Obstacle destroyer)
    {
        if (IsGameOver())
        {
            // Passes false so the count of living soldiers plays no part, since soldiers respawn
            // in this mode.
            ProcessGameOver(ComputeGameResult(false));
        }
    }

    void Update()
    {
        // Polled every frame; the flag limits this to the wait after a shot.
        if (waitingForPhysics && GameObjectManager.Instance.AreAllAsleep())
        {
            GameObjectManager.Instance.SetAllSleep();
            waitingForPhysics = false;
            ChangeTurn();
        }
    }

    public override void ChangeTurn()
    {
        // No turns here: once all is at rest after a shot, every knight alive may shoot again.
        foreach (Soldier s in soldiers)
        {
            s.SetAttacking(false);
            // Dead soldiers stay in the list but are left not ready.
            s.SetReady(s.IsAlive());
        }
    }

    protected override void ProcessGameOver(GameResult r)
    {
        // Clearing the flag stops Update from later calling ChangeTurn and readying soldiers after
        // the match has ended.
        waitingForPhysics = false;
        foreach (Soldier s in soldiers)
        {
            s.SetReady(false);
        }
        GameObjectManager.Instance.SetAllSleep();
        StartCoroutine(ShowGameOverWindow());
    }

    private IEnumerator ShowGameOverWindow()
    {
        yield return new WaitForSeconds(TIMEAFTERGAMEOVER);
        GameObjectManager.Instance.GameOverWindow.Show();
        GameObjectManager.Instance.Cover.SetActive(true);
    }

    public override bool IsGameOver()
    {
        // True if either base is dead, either side surrendered, or lastResult is aborted; soldier
        // counts are not checked.
        if (!GameObjectManager.Instance.homeBases[0].IsAlive() || playerSurrendered || enemySurrendered) return true;
        if (!GameObjectManager.Instance.homeBases[1].IsAlive() || playerSurrendered || enemySurrendered) return true;
        if (GameLogic.lastResult == GameResult.aborted) return true;

        return false;
    }

    /// <summary>
    /// Side 0 giving up is a loss and side 1 a win, from the left player's view; the result is not
    /// stored in lastResult.
    /// </summary>
    protected override void Surrender(int player)
    {
        ProcessGameOver(player == 0 ? GameResult.loss : GameResult.win);
    }

    public override bool IsTurnSkipable()
    {
        return false;
    }

    public override void Replay()
    {
        // Reloads the current scene; the static GameLogic state carries over.
        Application.LoadLevel(Application.loadedLevel);
    }

}
