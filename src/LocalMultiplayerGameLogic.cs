/*
 * Runs a turn-based local match for two sides sharing one device. Start chooses soldier types,
 * builds equal teams, sets names and timers, and calls GameLogic.Reset; after a delay, ChangeT
 * makes the first ChangeTurn. Each ChangeTurn ends the match if IsGameOver holds. Otherwise it
 * flips PlayersTurn and moves the camera to a soldier of the new side, and when the camera arrives
 * it starts that side's timer and readies its soldiers. A shot stops the timers and sets
 * waitingForPhysics, after which Update calls ChangeTurn once everything sleeps. An expired timer
 * also calls ChangeTurn.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class LocalMultiplayerGameLogic : GameLogic
{
    private const float TURNTIME = 30;
    private const float PHYSICSTIME = 5;
    private const float TIMEBEFOREMATCHSTART = 3;
    private const float TIMEAFTERGAMEOVER = 2;

    /// <summary>
    /// Hidden at every ChangeTurn.
    /// </summary>
    public Window[] WindowsToHideOnTurnEnd;
    public Window timeOverWindow;
    public TextMesh[] playerNameTextMeshs;
    public TextMesh[] enemyNameTextMeshs;
    /// <summary>
    /// The last shooter of each side; the camera returns to it on that side's next turn, if it is
    /// still alive.
    /// </summary>
    public Soldier lastUsedSoldierP0;
    public Soldier lastUsedSoldierP1;
    public Window gameUIWindow; // Weil die Unterstützung für die LocalMultiplayerGameLogic wieder geentfernt wurde, ist diese Variable gerade unbenutzt.

    private bool waitingForPhysics = false;

    private void Start()
    {
        if (OnSetChatEnabled != null)
            OnSetChatEnabled(false);

        // PlayersTurn is set to the side that does not begin, because the first ChangeTurn flips
        // it. Example: local player 0 begins, so PlayersTurn starts at enemyIndex 1 and ChangeTurn
        // makes it 0.
        if (GameLogic.IsLocalPlayerBeginning())
        {
            PlayersTurn = enemyIndex;
        }
        else
        {
            PlayersTurn = playerIndex;
        }

        if (IsPlayerLeftPlayer(PlayersTurn))
        {
            TurnArrow.Instance.TakePosition(TurnArrow.position.left);
        }
        else
        {
            TurnArrow.Instance.TakePosition(TurnArrow.position.right);
        }

        List<int> randomIndexes;

        // Chosen soldiers are used only if there is exactly one per team slot; otherwise the alive
        // soldier indices are shuffled.
        if (selectedSoldiers != null && selectedSoldiers.Count == numSoldiersPerTeam)
        {
            randomIndexes = selectedSoldiers;
        }
        else
        {
            randomIndexes = Soldier.GetAliveSoldiersIndexes();
            randomIndexes = ShuffleList(randomIndexes);
        }

        // Team size shrinks to the number of available types, e.g. 3 per team with 2 indices gives
        // 2, and the change stays in the static field.
        if (randomIndexes.Count < numSoldiersPerTeam)
        {
            numSoldiersPerTeam = randomIndexes.Count;
        }

        // Both sides get the same count, and the loops below give side 1 the same types, in the
        // same order, as side 0.
        GameObjectManager.Instance.InstantiateSoldiers(0, numSoldiersPerTeam);
        GameObjectManager.Instance.InstantiateSoldiers(1, numSoldiersPerTeam);

        if (ButtonRotation.EnableGamepad) SetButtonRotation((GameLogic.IsLocalPlayerBeginning() ? 0 : 1));

        System.Collections.Generic.LinkedList<string> usedSoldierDescriptions = new System.Collections.Generic.LinkedList<string>();

        for (int i = 0; i < GameObjectManager.Instance.GetPlayerSoldiers(0).Count; i++)
        {
            GameObjectManager.Instance.GetPlayerSoldiers(0)[i].Load(randomIndexes[i]);
            GameObjectManager.Instance.GetPlayerSoldiers(0)[i].SetHeadAndRotation(true, false);
            usedSoldierDescriptions.AddLast(GameObjectManager.Instance.GetPlayerSoldiers(0)[i].Description);
        }

        for (int i = 0; i < GameObjectManager.Instance.GetPlayerSoldiers(1).Count; i++)
        {
            GameObjectManager.Instance.GetPlayerSoldiers(1)[i].Load(randomIndexes[i]);
            // Side 1 keeps the types but is renamed; side 0's descriptions are passed to
            // GetNewSoldierName.
            GameObjectManager.Instance.GetPlayerSoldiers(1)[i].Description = ItemStore.GetNewSoldierName(usedSoldierDescriptions);
            GameObjectManager.Instance.GetPlayerSoldiers(1)[i].SetHeadAndRotation(false, true);
        }

        // Timers are set to 30 seconds but not started; ChangeTurn starts one when the camera
        // arrives.
        ResetTimer(GameObjectManager.Instance.timer0);
        ResetTimer(GameObjectManager.Instance.timer1);

        DeactivateObjects();

        GuiCamera.Instance.UpdatePlayerNames(GetLeftPlayersName(), GetRightPlayersName());
        foreach (var nameTextMesh in enemyNameTextMeshs)
        {
            nameTextMesh.text = GetRightPlayersName();
        }
        foreach (var nameTextMesh in playerNameTextMeshs)
        {
            nameTextMesh.text = GetLeftPlayersName();
        }

        //Reset of all static variables to prevent a game start with not-initialized values
        GameLogic.Reset();

        // StartMatch waits 3 seconds and ChangeT 0.8 more before the first ChangeTurn.
        StartCoroutine(StartMatch());
    }

    private void Update()
    {
        // Polls each frame after a shot and runs ChangeTurn once all bodies sleep.
        if (waitingForPhysics && GameObjectManager.Instance.AreAllAsleep())
        {
            GameObjectManager.Instance.SetAllSleep();
            waitingForPhysics = false;
            ChangeTurn();
        }
    }

    public override void SkipTurn()
    {
        // Ignored while a shot is still moving, matching IsTurnSkipable.
        if (!waitingForPhysics)
        {
            ChangeTurn();
        }
    }

    public override void ExecuteShot(Vector2 force, int soldierIndex)
    {
        DeactivateAllTimer();

        // Every soldier of the shooting side loses one SkipTurns, not just the shooter.
        foreach (Soldier s in GameObjectManager.Instance.GetPlayerSoldiers(PlayersTurn))
        {
            s.SkipTurns -= 1;
        }

        // soldierIndex here indexes GameObjectManager.soldiers, which spans both sides.
        MatchCamera.Instance.FollowTransform(GameObjectManager.Instance.soldiers[soldierIndex].transform);
        GameObjectManager.Instance.soldiers[soldierIndex].Shoot(force);

        if (PlayersTurn == 0)
        {
            lastUsedSoldierP0 = GameObjectManager.Instance.soldiers[soldierIndex];
        }
        else
        {
            lastUsedSoldierP1 = GameObjectManager.Instance.soldiers[soldierIndex];
        }

        // No soldier can act again until FinishTurnChange readies the next side.
        foreach (Soldier s in GameObjectManager.Instance.soldiers)
        {
            s.SetReady(false);
        }

        waitingForPhysics = true;
    }

    /// <summary>
    /// Prefers the side's last shooter if alive; otherwise it picks a random alive soldier for side
    /// 0 or the first alive one for side 1. ChangeTurn calls this only after IsGameOver returned
    /// false, which requires CountAliveSoldiers above zero for both sides.
    /// </summary>
    private Soldier GetSoldierPositionToShow(int player)
    {
        if (player == 0)
        {
            if (lastUsedSoldierP0 != null && lastUsedSoldierP0.IsAlive()) return lastUsedSoldierP0;
            else
            {
                //Select an arbitrary soldier
                List<Soldier> soldiers = new List<Soldier>(6);

                foreach (Soldier s in GameObjectManager.Instance.GetPlayerSoldiers(0))
                {
                    if (s.IsAlive()) soldiers.Add(s);
                }

                if (soldiers.Count > 0)
                {
                    return soldiers[Random.Range(0, soldiers.Count)];
                }

                throw new System.Exception("LocalMultiPlayerGameLogic.GetSoldierTransformToShow(): No alive soldier found!");
            }
        }
        else // player == 1
        {
            if (lastUsedSoldierP1 != null && lastUsedSoldierP1.IsAlive()) return lastUsedSoldierP1;
            else
            {
                //Select an arbitrary soldier
                foreach (Soldier s in GameObjectManager.Instance.GetPlayerSoldiers(1))
                {
                    if (s.IsAlive()) return s;
                }

                throw new System.Exception("LocalMultiplayerGameLogic.GetSoldierTransformToShow(" + player + "): No alive soldier found!");
            }
        }
    }

    private void FinishTurnChange()
    {
        foreach (Soldier s in GameObjectManager.Instance.soldiers)
        {
            // Only the side whose turn it is becomes ready; every soldier is set upright and put
            // to sleep.
            s.SetReady(PlayersTurn == s.soldierOwner);
            s.transform.rotation = Quaternion.identity;
            GameObjectManager.SetAsleep(s.gameObject);
        }
    }

    public override void ChangeTurn()
    {
        // Stops both timers so the old side's countdown no longer runs during the change.
        DeactivateAllTimer();
        MatchCamera.Instance.StopFollowingTransform();
        MatchCamera.Instance.StopAiming();

        foreach (Soldier s in GameObjectManager.Instance.soldiers)
        {
            s.SetAttacking(false);
            s.SnapBack();
        }

        foreach (Window w in WindowsToHideOnTurnEnd)
        {
            w.Hide();
        }

        // Checked before the switch, so a finished match never hands over the turn; passing true
        // lets an empty team decide the result.
        if (IsGameOver())
        {
            ProcessGameOver(ComputeGameResult(true));
            return;
        }

        switch (PlayersTurn)
        {
            // Picks a random side and recurses, which flips it again. Drawing 0, for example,
            // leads to case 0 and gives side 1 the first turn.
            case -1:
                PlayersTurn = Random.Range(0, 2);
                if (PlayersTurn == 0)
                {
                    TurnArrow.Instance.TakePosition(TurnArrow.position.left);
                }
                else
                {
                    TurnArrow.Instance.TakePosition(TurnArrow.position.right);
                }
                ChangeTurn();
                break;
            case 0:
                {
                    PlayersTurn = 1;
                    TurnArrow.Instance.ChangePosition();

                    Soldier newSoldierFocus = GetSoldierPositionToShow(1);

                    if (ButtonRotation.EnableGamepad) SetButtonRotation(PlayersTurn);

                    // The callback runs when the camera reaches the soldier; only then does side
                    // 1's timer start and its soldiers become ready.
                    MatchCamera.Instance.MoveToPosition(newSoldierFocus.transform.position, () =>
                    {
                        ResetTimer(GameObjectManager.Instance.timer1);
                        GameObjectManager.Instance.timer1.Counting = true;

                        FinishTurnChange();
                    }, newSoldierFocus, true);
                    break;
                }
            case 1:
                {
                    PlayersTurn = 0;
                    TurnArrow.Instance.ChangePosition();

                    Soldier newSoldierFocus = GetSoldierPositionToShow(0);

                    if (ButtonRotation.EnableGamepad) SetButtonRotation(PlayersTurn);

                    // Same as case 0 with the sides swapped: side 0's timer starts and its
                    // soldiers are readied only once the camera arrives.
                    MatchCamera.Instance.MoveToPosition(newSoldierFocus.transform.position, () =>
                    {
                        ResetTimer(GameObjectManager.Instance.timer0);
                        GameObjectManager.Instance.timer0.Counting = true;

                        FinishTurnChange();
                    }, newSoldierFocus, true);
                    break;
                }
        }
    }

    public override bool IsGameOver()
    {
        // A side with a dead base or no living soldiers ends the match, as does either surrender
        // flag or a stored abort.
        if (!GameObjectManager.Instance.homeBases[0].IsAlive() || GameObjectManager.Instance.CountAliveSoldiers(0) <= 0 || playerSurrendered || enemySurrendered) return true;
        if (!GameObjectManager.Instance.homeBases[1].IsAlive() || GameObjectManager.Instance.CountAliveSoldiers(1) <= 0 || playerSurrendered || enemySurrendered) return true;
        if (GameLogic.lastResult == GameResult.aborted) return true;

        return false;
    }

    protected override void Surrender(int player)
    {
        ProcessGameOver(player == 0 ? GameResult.loss : GameResult.win);
    }

    public override bool IsTurnSkipable()
    {
        return !waitingForPhysics;
    }

    public override void Replay()
    {
        Application.LoadLevel(Application.loadedLevel);
    }

    protected override void ProcessGameOver(GameResult r)
    {
        // Stored so GetResultOfLastGame and ComputeBonusPoints see this result.
        lastResult = r;
        GameObjectManager.Instance.SetAllSleep();
        Window.HideAll();
        StartCoroutine(ShowGameOverWindow());
    }

    private IEnumerator StartMatch()
    {
        yield return new WaitForSeconds(TIMEBEFOREMATCHSTART);
        GameObjectManager.Instance.CoverWindow.Hide();
        StartCoroutine(ChangeT());
    }
    IEnumerator ChangeT()
    {
        yield return new WaitForSeconds(.8f);
        GameObjectManager.Instance.Cover.SetActive(false);
        // Volume is set back to full when play begins.
        AudioListener.volume = 1;
        gameStarted = true;
        ChangeTurn();
    }

    private void ResetTimer(Timer timer)
    {
        timer.Counting = false;
        timer.RemainingTime = TURNTIME;
        timer.maxTime = TURNTIME;
        // The callback reads PlayersTurn when it fires, so the penalty hits whichever side is
        // moving then. Each of its soldiers loses one SkipTurns before the turn changes.
        timer.TimerReachedNull = () =>
        {
            foreach (Soldier s in GameObjectManager.Instance.GetPlayerSoldiers(PlayersTurn))
            {
                s.SkipTurns -= 1;
            }

            DeactivateAllTimer();
            timeOverWindow.Show();
            ChangeTurn();
        };
    }

    private void DeactivateAllTimer()
    {
        GameObjectManager.Instance.timer0.Counting = false;
        // Remaining time is zeroed as well as stopped; ResetTimer restores it for the next turn.
        GameObjectManager.Instance.timer0.RemainingTime = 0;
        GameObjectManager.Instance.timer1.Counting = false;
        GameObjectManager.Instance.timer1.RemainingTime = 0;
    }

    private IEnumerator ShowGameOverWindow()
    {
        yield return new WaitForSeconds(TIMEAFTERGAMEOVER);
        GameObjectManager.Instance.GameOverWindow.Show();

        // The match camera is disabled 2 seconds after game over, once the window is shown.
        MatchCamera.Instance.enabled = false;
    }
}
