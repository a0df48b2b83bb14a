/*
 * Runs a tutorial match in which only player 0's soldiers are spawned and ChangeTurn always hands
 * control back to player 0. Start prepares the team and UI, and the match begins once the start
 * delay has passed and, if requested, physics has settled. A shot stores a PhysicsSleepHandler and
 * sets waitingForPhysics; Update polls AreAllAsleep and runs the handler, which calls ChangeTurn.
 * ChangeTurn either ends the game or moves the camera to a soldier and restarts timer 0, whose
 * expiry also changes the turn. A win pays gems and unlocks a scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class TutorialGameLogic : GameLogic
{
	private const float PHYSICSTIME = 5.0f;
	private const float TIMEBEFOREMATCHSTART = 2.0f;
	private const float TIMEAFTERGAMEOVER = 2.0f;
	private const float TURNTIME = 15.0f; //this is the time setted in the timers

    
	public TextMesh[] playerNameTextMeshs;
	public TextMesh[] enemyNameTextMeshs;
	/// <summary>
	/// Player 0's most recently shot soldier; while it lives, the camera returns to it at the start
	/// of each turn.
	/// </summary>
	public Soldier lastUsedSoldier = null;
	/// <summary>
	/// When set, the match start also waits for every obstacle to fall asleep, not just for the
	/// delay.
	/// </summary>
	public bool waitForPhysicsBeforeGameStart = false;
	public Window gameUIWindow;
	public SceneID unlockedSceneIfVictory;
	public string enemyNameText;
    
	private delegate void Callback();

	/// <summary>
	/// While true, Update polls for all obstacles sleeping and then runs PhysicsSleepHandler.
	/// </summary>
	private bool waitingForPhysics = false;
	private bool timeBeforeMatchStartOver = false;
	private Callback PhysicsSleepHandler;

	public int bonusGems;
	public TextMesh bonusGemsTextMesh;
	public GameObject gemSymbol;

	//MonoBehaviour Methods
	void Start()
	{
		if(OnSetChatEnabled != null) OnSetChatEnabled(false);

		PlayersTurn = 0;
		GameLogic.SetupGame(LocalPlayer.Name, 0, enemyNameText, 1, 0, 1);
		TurnArrow.Instance.TakePosition(TurnArrow.position.right);

		// A preselected team is used only if it has exactly numSoldiersPerTeam entries; otherwise
		// all alive soldiers are shuffled.
		List<int> team = null;
		if (selectedSoldiers != null && selectedSoldiers.Count == GameLogic.numSoldiersPerTeam)
			team = selectedSoldiers;
		else
		{
			team = Soldier.GetAliveSoldiersIndexes();
			team = GameLogic.ShuffleList(team);
		}
		// Shrinks the team size to the soldiers available, e.g. 2 alive with 3 per team spawns 2,
		// which keeps team[i] in range below.
		if (team.Count < GameLogic.numSoldiersPerTeam) GameLogic.numSoldiersPerTeam = team.Count;
		GameObjectManager.Instance.InstantiateSoldiers(0, numSoldiersPerTeam);
		if (ButtonRotation.EnableGamepad) SetButtonRotation(0);
		for (int i = 0; i < GameObjectManager.Instance.GetPlayerSoldiers(0).Count; i++)
		{
			GameObjectManager.Instance.GetPlayerSoldiers(0)[i].Load(team[i]);
            GameObjectManager.Instance.GetPlayerSoldiers(0)[i].SetHeadAndRotation(true, false);
		}
		ResetTimer(GameObjectManager.Instance.timer0);
		ResetTimer(GameObjectManager.Instance.timer1);
		GameLogic.Reset();

		GuiCamera.Instance.UpdatePlayerNames(GetLeftPlayersName(), GetRightPlayersName());
		foreach (TextMesh t in enemyNameTextMeshs) t.text = GetRightPlayersName();
		foreach (TextMesh t in playerNameTextMeshs) t.text = GetLeftPlayersName();
		DeactivateObjects();
		if (waitForPhysicsBeforeGameStart)
		{
			waitingForPhysics = true;
			// The handler clears the wait and tries to start, and StartMatch does the same after
			// the delay, so whichever finishes last starts the match.
			PhysicsSleepHandler = delegate()
			{
				waitingForPhysics = false;
				StartMatchIfReady();
			};
			waitingForPhysics = true;
		}
		StartCoroutine(StartMatch());
	}

	void Update()
	{
		// The flag is cleared right after the handler, so each wait fires its handler at most
		// once.
		if (waitingForPhysics && GameObjectManager.Instance.AreAllAsleep())
		{
			if (PhysicsSleepHandler != null) PhysicsSleepHandler();
			waitingForPhysics = false;
		}
	}

	//GameLogic Methods
	public override void ChangeTurn()
	{
		// Stops the timers and camera following, then disarms every soldier and snaps it back
		// before anything else is decided.
		DeactivateAllTimer();
		MatchCamera.Instance.StopFollowingTransform();

		foreach (Soldier s in GameObjectManager.Instance.soldiers)
		{
			s.SetAttacking(false);
			s.SnapBack();
		}
        //check for gameover first to not be confused with the oponent name
        if (IsGameOver())
        {
            // homeBases[0] still alive means a loss, otherwise a win; IsGameOver is true here when
            // player 0 has no living soldiers, someone surrendered, or homeBases[0] is dead.
            ProcessGameOver(GameObjectManager.Instance.homeBases[0].IsAlive() ? GameResult.loss : GameResult.win);
            return;
        }
        // The arrow moves only when it points right, so each turn leaves it on the other side.
        if (TurnArrow.Instance.currentPosition == TurnArrow.position.right)
            TurnArrow.Instance.ChangePosition();

		Soldier soldierAtPosition = GetSoldierPositionToShow( 0);

		// Timer 0 restarts and soldiers become ready only once the camera has arrived.
		MatchCamera.Instance.MoveToPosition(soldierAtPosition.transform.position, delegate() {
			ResetTimer( GameObjectManager.Instance.timer0);
				GameObjectManager.Instance.timer0.Counting = true;
				FinishTurnChange();
		}, soldierAtPosition, true);
        
	}

	public override void SkipTurn()
	{
		// Skipping is allowed only on player 0's turn while no shot is settling.
		if (PlayersTurn == 0 && !waitingForPhysics)
		{
			ChangeTurn();
		}
	}

	public override void ExecuteShot(Vector2 force, int soldierIndex)
	{
		// Stops the timers, counts down stun turns for the shooting side, disables every soldier
		// and follows the shot; soldierIndex indexes the shared soldiers list.
		DeactivateAllTimer();

		foreach (Soldier s in GameObjectManager.Instance.GetPlayerSoldiers(PlayersTurn))
			s.SkipTurns--;
		foreach (Soldier s in GameObjectManager.Instance.soldiers)
			s.SetReady(false);

		MatchCamera.Instance.FollowTransform(GameObjectManager.Instance.soldiers[soldierIndex].transform);
		GameObjectManager.Instance.soldiers[soldierIndex].Shoot(force);
		if (PlayersTurn == 0) lastUsedSoldier = GameObjectManager.Instance.soldiers[soldierIndex];

		// After physics settles, everything is slept and the turn changes.
		PhysicsSleepHandler = delegate()
		{
			GameObjectManager.Instance.SetAllSleep();
			waitingForPhysics = false;
			ChangeTurn();
		};
		waitingForPhysics = true;
	}

	public override bool IsGameOver()
	{
		if (GameObjectManager.Instance.CountAliveSoldiers(0) <= 0 || playerSurrendered || enemySurrendered)
			return true;
		if (!GameObjectManager.Instance.homeBases[0].IsAlive())
			return true;
		return false;
	}

    /// <summary>
    /// Any surrender, by either player, ends the tutorial as a loss.
    /// </summary>
    protected override void Surrender(int player)
    {
        ProcessGameOver(GameResult.loss);
    }

	public override bool IsTurnSkipable()
	{
        return (PlayersTurn == 0 && !waitingForPhysics);

    }

	public override void Replay()
	{
		// Restarts by reloading the current scene.
		Application.LoadLevel(Application.loadedLevel);
	}

	//Private Methods
	protected override void ProcessGameOver(GameResult r)
	{
		lastResult = r;
		GameObjectManager.Instance.SetAllSleep();
		gameUIWindow.Hide();
		// Replay is offered only after a loss; a win adds collected and bonus gems to coins,
		// unlocks the next scene and marks the tutorial as played.
		isReplayPossible = r != GameResult.win;
		if (r == GameResult.win)
		{
			LocalPlayer.Coins += PlayerGems;
			LocalPlayer.Coins += bonusGems;
			LocalPlayer.SetLevelUnlocked(unlockedSceneIfVictory, true);
			LocalPlayer.HasPlayedTutorial = true;
		}
			
		StartCoroutine(ShowGameOverWindow());
	}

	private void StartMatchIfReady()
	{
		// Starts only when the delay has passed and no initial physics wait is pending; both paths
		// call this, so their order does not matter.
		if (!waitForPhysicsBeforeGameStart || !waitingForPhysics)
		{
			if (timeBeforeMatchStartOver)
			{
				GameObjectManager.Instance.CoverWindow.Hide();
				StartCoroutine (ChangeT ());
			}
		}
	}
	/// <summary>
	/// Short pause after hiding the cover window, then the cover is removed, volume restored and
	/// the first turn taken.
	/// </summary>
	IEnumerator ChangeT(){
		yield return new WaitForSeconds(0.8f);
		GameObjectManager.Instance.Cover.SetActive(false);
        AudioListener.volume = 1f;
		gameStarted = true;
		ChangeTurn();
	}

	IEnumerator StartMatch()
	{
		yield return new WaitForSeconds(TIMEBEFOREMATCHSTART);
		timeBeforeMatchStartOver = true;
		StartMatchIfReady();
	}

	/// <summary>
	/// Timer expiry counts as a used turn: stun counts drop and the turn changes just as after a
	/// shot.
	/// </summary>
	private void ResetTimer(Timer timer)
	{
		timer.Counting = false;
		timer.RemainingTime = TURNTIME;
		timer.maxTime = TURNTIME;
		timer.TimerReachedNull = delegate() {
			foreach (Soldier s in GameObjectManager.Instance.GetPlayerSoldiers(PlayersTurn))
				s.SkipTurns--;
			DeactivateAllTimer();
			ChangeTurn();
		};
	}

	private void DeactivateAllTimer()
	{
		// Both timers are stopped and zeroed so neither fires while a shot resolves or the camera
		// moves.
		GameObjectManager.Instance.timer0.Counting = false;
		GameObjectManager.Instance.timer0.RemainingTime = 0f;
		GameObjectManager.Instance.timer1.Counting = false;
		GameObjectManager.Instance.timer1.RemainingTime = 0f;
	}

	/// <summary>
	/// For player 0 this prefers lastUsedSoldier, otherwise a random living soldier; for player 1
	/// it returns the first living soldier. It throws when none is alive.
	/// </summary>
	private Soldier GetSoldierPositionToShow(int playerIndex)
	{
		if (playerIndex == 0)
		{
			if (lastUsedSoldier != null && lastUsedSoldier.IsAlive())
				return lastUsedSoldier;
			else
			{
				List<Soldier> soldiers = new List<Soldier>(6);
				foreach (Soldier s in GameObjectManager.Instance.GetPlayerSoldiers(0))
				{
					if (s.IsAlive()) soldiers.Add(s);
				}
				if (soldiers.Count > 0) return soldiers[UnityEngine.Random.Range(0, soldiers.Count)];
				else throw new Exception("LocalSingleplayerGameLogic.GetSoldierTransformToShow(): No alive soldier found!");
			}
		}
		else
		{
			foreach (Soldier s in GameObjectManager.Instance.GetPlayerSoldiers(1))
			{
				if (s.IsAlive())
					return s;
			}
			throw new Exception("LocalSingleplayerGameLogic.GetSoldierTransformToShow(): No alive soldier found!");
		}
	}

	private void FinishTurnChange()
	{
		foreach (Soldier s in GameObjectManager.Instance.soldiers)
		{
			// Only player 0's soldiers become ready, and every soldier is set upright and slept
			// for the next aim.
			s.SetReady(PlayersTurn == s.soldierOwner && PlayersTurn == 0);
			s.transform.rotation = Quaternion.identity;
			GameObjectManager.SetAsleep(s.gameObject);
		}
	}

	private IEnumerator ShowGameOverWindow()
	{
		// The delay lets the last moves play out before the window appears; bonus gems are shown
		// only on a win.
		yield return new WaitForSeconds(TIMEAFTERGAMEOVER);
		GameObjectManager.Instance.GameOverWindow.Show();
		if (lastResult == GameResult.win)
		{
			bonusGemsTextMesh.text = bonusGems.ToString();
			gemSymbol.SetActive(true);
		}
		MatchCamera.Instance.enabled = false;
	}
}
