/*
 * Runs a two-player, turn-based match over a PlayerIO connection, in which each client takes its
 * own turn and then waits for the opponent's. A static SaveableGame, set through SetGame before
 * the scene loads, holds the shared state: who holds the turn, the board before and after the last
 * turn, the last shot and action, and the last chat text. Start picks a start handler from that
 * state, and Update runs it after a short countdown. A turn then runs through StartPlayersTurn, a
 * shot, skip, surrender or timeout, physics settling, and EndPlayersTurn, which saves the game and
 * sends a sync message. Next comes StartEnemysTurn, which waits until Update picks up a stored
 * SYNC_DATA message, followed by ShowLastAction and the physics wait of the enemy's turn. Once the
 * game is over, EndMatch and ProcessGameOver settle the result a single time, save it and award
 * points.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Dictionary = PlayerIOClient.DatabaseObject;
using PlayerIOClient;

/// <summary>
/// Extends GameLogic with networked turns, filling in the inherited playerIndex, enemyIndex, names,
/// points and gems from the stored game and keeping them current as turns change hands.
/// </summary>
public class OnlineGameLogic : GameLogic {

	/// <summary>
	/// Stays true until the countdown in Update reaches zero; Update then starts StartMatch exactly
	/// once.
	/// </summary>
	private bool waitingForMatchStart = true;
	/// <summary>
	/// Seconds Update counts down after Start. StartMatch then waits another 0.8 s, so the start
	/// handler runs about 2.8 s after Start.
	/// </summary>
	private const float TIMEBEFOREMATCHSTART = 2f;
	
	private const float TIMEAFTERGAMEOVER = 2f;
	
	/// <summary>
	/// Last soldier the local player shot with; GetSoldierPositionToShow points the camera at it at
	/// the start of the next local turn if it is still alive.
	/// </summary>
	public Soldier lastUsedSoldier;
	public Soldier lastUsedSoldierEnemy;
	
	/// <summary>
	/// Set by WaitForSync during the opponent's turn and polled in Update. Live RECEIVE_SHOT
	/// messages are only accepted while it is true.
	/// </summary>
	private bool waitingForSync;
	public Window[] WindowsToHideOnTurnEnd;
	public Window[] replayWindows;
	public Window timeOverWindow;
	/// <summary>
	/// True only from the moment the camera reaches a soldier at the start of the local turn until
	/// a shot, skip, surrender or timeout. SkipTurn and Surrender both depend on it.
	/// </summary>
	private bool actionPossible;
	public PhotonHandshake handshaker;
	
	private float timeBeforeMatchStart;
	
	/// <summary>
	/// While true, Update runs PhysicsSleepHandler once every body is asleep.
	/// </summary>
	private bool waitingForPhysics;
	
	public ReplayButton replayButton;
	
	/// <summary>
	/// A replay starts only when this flag and enemyRequestedReplay are both true; see
	/// TryToStartReplay.
	/// </summary>
	private bool replayRequested;

	private bool enemyRequestedReplay;

	public TextMesh[] enemyNameTextMeshs;

	public TextMesh[] playerNameTextMeshs;

	public string achievementID;
	
	public bool showDebugLog;
	
	/// <summary>
	/// Seconds ShowEnemysShot waits on the restored initial board before re-executing the
	/// opponent's shot.
	/// </summary>
	private const float TIME_BEFORE_ENEMY_SHOT_IN_REPLAY = 3.0f;

	private bool chatPossible;

	/// <summary>
	/// Action of the current local turn, saved with the turn in EndPlayersTurn.
	/// </summary>
	private Action lastAction;

	public static event System.Action OnWonMatch;

	public static event Action<int> OnCollectedCoins;

	public static event Action<int> OnNewScore;

	private const string LEADERBOARD_NAME = "default";

	/// <summary>
	/// Starts as the invalid shot, so a save made before any shot writes the invalid marker.
	/// ExecuteShot uses it to drop repeats, and ShouldActionBeShown uses it to skip replaying a
	/// shot already seen.
	/// </summary>
	private Shot lastShot = Shot.InvalidShot();

	/// <summary>
	/// Chat text of the current turn, sent or received. It is saved with the turn and compared in
	/// ShowLastAction so the same text is not posted twice.
	/// </summary>
	private string lastChatMessage = string.Empty;

	public bool useEventLobby = false;

	/// <summary>
	/// A soldier index and a shot force stored as text joined by underscores. For example, soldier
	/// 3 with force (1.5, -2) becomes "3_1.5_-2", and the string constructor parses that back into
	/// the same values.
	/// </summary>
	private class Shot {

		private const char SEP_CHAR = '_';

		private const string INVALID = "invalid";

		public readonly int soldierID;

		public readonly float x;

		public readonly float y;

		public readonly bool isValid;

		public Shot(int soldierID, float x, float y) {
			this.soldierID = soldierID;
			this.x = x;
			this.y = y;
			this.isValid = true;
		}

		/// <summary>
		/// Expects either the invalid marker or three underscore-separated parts: an int index and
		/// two floats.
		/// </summary>
		public Shot(string s) {
			if(s.Equals(INVALID)) {
				this.isValid = false;
				return;
			}
			string[] strings = s.Split(new char[]{SEP_CHAR});
			this.isValid = true;
			this.soldierID = int.Parse(strings[0]);
			// The floats are written and read in the invariant culture, so the shot string survives the
			// round trip between peers with different decimal separators.
			this.x = float.Parse(strings[1], CultureInfo.InvariantCulture);
			this.y = float.Parse(strings[2], CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Built through the string constructor, so soldierID, x and y keep their default value of
		/// zero.
		/// </summary>
		public static Shot InvalidShot() {
			return new Shot(INVALID);
		}

		public override string ToString() {
			if(this.isValid) {
				return this.soldierID.ToString() + SEP_CHAR + this.x.ToString(CultureInfo.InvariantCulture) + SEP_CHAR + this.y.ToString(CultureInfo.InvariantCulture);
			}
			return INVALID;
		}
	}

	/// <summary>
	/// Every assignment raises OnSetChatEnabled, even when the value does not change, so chat UI
	/// listeners follow each turn change.
	/// </summary>
	private bool ChatPossible {
		get {
			return this.chatPossible;
		}
		set {
			this.chatPossible = value;
			if(OnSetChatEnabled != null) {
				OnSetChatEnabled(value);
			}
		}
	}
	
	/**
 	 * Im Gmae stored Information
 	 */
	private static SaveableGame game;
	/// <summary>
	/// Static, so they survive the scene reload used for a replay. Awake sets them, and
	/// ApplySituation refreshes them from the game slots.
	/// </summary>
	private static string playerID;
	private static string enemyID;
	/// <summary>
	/// Latest SYNC_DATA message stored by ReceiveMessage. A newer message replaces one that has not
	/// been read yet; Update consumes it.
	/// </summary>
	private Message syncMessage;
	/// <summary>
	/// Runs once when physics has settled. It is set to end either the local turn or the enemy's
	/// turn.
	/// </summary>
	private System.Action PhysicsSleepHandler;
	/// <summary>
	/// Chosen in Start from the stored game and run by StartMatch after the countdown.
	/// </summary>
	private System.Action StartMatchHandler;
	
	/// <summary>
	/// Requires SetGame to have been called, since it reads the static game. The local user's slot
	/// decides the indices: slot 0 gives playerIndex 0 and enemyIndex 1, and the other slot the
	/// reverse.
	/// </summary>
	public override void Awake() {
		base.Awake();
		PlayerIOManager.connection.OnMessage += ReceiveMessage;
		GameLogic.playerIndex = game.Player0ID.Equals(PlayerIOManager.client.ConnectUserId) ? 0 : 1;
		GameLogic.enemyIndex = game.Player0ID.Equals(PlayerIOManager.client.ConnectUserId) ? 1 : 0;
		playerID = PlayerIOManager.client.ConnectUserId;
		enemyID = game.Player0ID.Equals(playerID) ? game.Player1ID : game.Player0ID;
		GameLogic.playerName = LocalPlayer.Name;
		GameLogic.enemyName = game.Player0ID.Equals(PlayerIOManager.client.ConnectUserId) ? game.Player1Name : game.Player0Name;
		if(showDebugLog) {
			Debug.Log("Localplayer playerIndex=" + GameLogic.playerIndex + " playerID=" + playerID + " name=" + GameLogic.playerName + " isLeft=" + IsPlayerLeftPlayer(GameLogic.playerIndex) + " isLocalLeft=" + IsLocalPlayerLeftPlayer());
		}
		// Consistency check: slot 0 is expected on the left, and both left-side queries must
		// agree. Any mismatch is only logged.
		if((game.Player0ID == PlayerIOManager.client.ConnectUserId && !IsPlayerLeftPlayer(0)) || (game.Player1ID == PlayerIOManager.client.ConnectUserId && IsPlayerLeftPlayer(1)) || IsPlayerLeftPlayer(GameLogic.playerIndex) != IsLocalPlayerLeftPlayer()) {
			Debug.LogError("Something went wrong with the playerIndexes");
		}
	}

	/// <summary>
	/// Unsubscribes so a destroyed instance, for example after the replay reload, no longer handles
	/// connection messages.
	/// </summary>
	public override void OnDestroy() {
		base.OnDestroy();
		PlayerIOManager.connection.OnMessage -= ReceiveMessage;
	}
	
	/// <summary>
	/// Builds both teams from the stored game, restores the board and then chooses the handler
	/// StartMatch will run.
	/// </summary>
	private void Start() {
		// Expects six soldiers per team; any other count is logged and play continues.
		if(game.NumSoldiersPerTeam != 6) {
			Debug.LogError("numSoldiers=" + game.NumSoldiersPerTeam);
		}
		GameObjectManager.Instance.InstantiateSoldiers(0, game.NumSoldiersPerTeam);
		GameObjectManager.Instance.InstantiateSoldiers(1, game.NumSoldiersPerTeam);
		if(ButtonRotation.EnableGamepad) {
			SetButtonRotation(GameLogic.playerIndex);
		}
		Soldier.LoadSoldiersFromString(GameObjectManager.Instance.GetPlayerSoldiers(0), game.KnightsOfPlayer0);
		Soldier.LoadSoldiersFromString(GameObjectManager.Instance.GetPlayerSoldiers(1), game.KnightsOfPlayer1);
		foreach(Soldier soldier in GameObjectManager.Instance.GetPlayerSoldiers(enemyIndex)) {
			soldier.SetHeadAndRotation(true, enemyIndex == 1);
		}
		foreach(Soldier soldier in GameObjectManager.Instance.GetPlayerSoldiers(playerIndex)) {
			soldier.SetHeadAndRotation(true, playerIndex == 1);
		}
		// A new game (Initialize) has no valid final situation yet, so its absence is only
		// reported for ongoing games.
		if(game.IsFinalSituationValid()) {
			ApplySituation(false);
		} else if(!game.Initialize) {
			Debug.LogError("Final situation invalid! key=" + game.GetKey());
		}
		// If the local user holds the turn: a finished game ends, and a new game makes this client
		// the first mover. Otherwise the opponent's last move is replayed first. If the opponent
		// holds the turn, the game ends when it is over or nobody is connected; otherwise this
		// client waits for the opponent.
		if(game.PlayersTurn.Equals(playerID)) {
			if(IsGameOver()) {
				StartMatchHandler = EndMatch;
			} else if(game.Initialize) {
				if(!Alone()) {
					string situation = GameObjectManager.Instance.GetSyncronizationString();
					// Stores the freshly built board as both initial and final situation with
					// action none, then sends an initial sync so the opponent loads the same
					// board. Points and gems are passed in slot order, so a local player in slot 1
					// fills the second values.
					game.Update(enemyID, 
								playerIndex == 0 ? PlayerPoints : EnemyPoints, 
								playerIndex == 1 ? PlayerPoints : EnemyPoints, 
								playerIndex == 0 ? PlayerGems : EnemyGems, 
								playerIndex == 1 ? PlayerGems : EnemyGems, 
								situation, 
								lastShot.ToString(), 
								situation, Action.none, 
								string.Empty,
								null);
					Syncronize(true);
				}
				StartMatchHandler = StartPlayersTurn;
			} else {
				StartMatchHandler = ShowLastAction;
			}
		} else {
			if(IsGameOver() || Alone()) {
				StartMatchHandler = EndMatch;
			} else {
				StartMatchHandler = StartEnemysTurn;
			}
		}
		DeactivateObjects();
		Reset();
		timeBeforeMatchStart = TIMEBEFOREMATCHSTART;
		// In point-collecting mode, each destroyed obstacle credits points through CollectPoints
		// to whoever holds the turn.
		if(collectPoints) {
			foreach(Obstacle obstacle in GameObjectManager.Instance.obstacles) {
				obstacle.OnDie += CollectPoints;
			}
		}
		// The arrow points right when slot 0 holds the turn and left otherwise.
		if((game.PlayersTurn.Equals(playerID) && playerIndex == 0) || (game.PlayersTurn.Equals(enemyID) && enemyIndex == 0)) {
			TurnArrow.Instance.TakePosition(TurnArrow.position.right);
		} else {
			TurnArrow.Instance.TakePosition(TurnArrow.position.left);
		}
		foreach(TextMesh enemyTextMesh in this.enemyNameTextMeshs) {
			enemyTextMesh.text = GameLogic.enemyName;
		}
		foreach(TextMesh playerTextMesh in this.playerNameTextMeshs) {
			playerTextMesh.text = GameLogic.playerName;
		}
		foreach(HomeBase homeBase in GameObjectManager.Instance.homeBases) {
			// Flags are raised on every home base that does not belong to the local player.
			homeBase.SetFlag(!(playerIndex == homeBase.homeBaseIndex));
		}
		// Chat stays off until StartPlayersTurn finishes moving the camera.
		this.ChatPossible = false;
		GuiCamera.Instance.UpdatePlayerNames(GameLogic.playerName, GameLogic.enemyName);
		ResetTimer(GameObjectManager.Instance.timer0);
		ResetTimer(GameObjectManager.Instance.timer1);
	}
	
	/// <summary>
	/// Each frame polls three waits in turn: the match-start countdown, physics settling and an
	/// incoming sync.
	/// </summary>
	private void Update() {
		if(waitingForMatchStart) {
			timeBeforeMatchStart -= Time.deltaTime;
			if(timeBeforeMatchStart <= 0) {
				waitingForMatchStart = false;
				if(showDebugLog) {
					Debug.Log("Update() Time before Matchstart is over.");
				}
				GameObjectManager.Instance.CoverWindow.Hide();
				StartCoroutine(StartMatch());
			}
		}
		// The flag is cleared after the handler runs, so a handler that sets up a new physics wait
		// is overridden by this line.
		if(waitingForPhysics && GameObjectManager.Instance.AreAllAsleep()) {
			if(showDebugLog) {
				Debug.Log("Update() Physics sleeping");
			}
			if(PhysicsSleepHandler != null) {
				this.PhysicsSleepHandler();
			}
			waitingForPhysics = false;
		}
		// The message is taken and the field cleared before ReceiveSync runs. ReceiveSync may call
		// WaitForSync again, and the same message must not be read twice. If the opponent
		// disconnects while this client waits, PlayersTurn becomes -1 so EndMatch runs only once.
		if(waitingForSync) {
			if(syncMessage != null) {
				if(showDebugLog) {
					Debug.Log("Update() Received Syncmessage(init=" + syncMessage.GetBoolean(10) + ")");
				}
				waitingForSync = false;
				Message message = syncMessage;
				syncMessage = null;
				ReceiveSync(message);
			} else if(Alone () && PlayersTurn > -1) {
				PlayersTurn = -1;
				EndMatch();
			}
		}
	}
	
	/// <summary>
	/// Starts at 1, so the client counts as alone until a NUM_PLAYER_UPDATE or
	/// SetNumConnectedPlayers raises it; Alone means a count of 1 or less.
	/// </summary>
	private static int numConnectedPlayers = 1;
	
	/// <summary>
	/// Seconds per turn on either timer.
	/// </summary>
	private const float TURNTIME = 30.0f;
	
	private const double progressPerWin = 1.0;
	
	private const string MSG_TYPE_CHAT = "CHAT";
	
	private const string MSG_TYPE_REQUEST_REPLAY = "REQUEST_REPLAY";
	
	private const string MSG_TYPE_RECEIVE_SHOT = "RECEIVE_SHOT";
	
	private const string MSG_TYPE_NUM_PLAYER_UPDATE = "NUM_PLAYER_UPDATE";

	private const string MSG_TYPE_SYNC_DATA = "SYNC_DATA";

	private const int START_INDEX = 500;

	public static void SetNumConnectedPlayers(int i) {
		OnlineGameLogic.numConnectedPlayers = i;
	}

	/// <summary>
	/// Must be called before the match scene loads, because Awake and Start read the stored game.
	/// </summary>
	public static void SetGame(SaveableGame game) {
		OnlineGameLogic.game = game;
	}

	public override bool IsTurnSkipable() {
		return actionPossible;
	}

	public override bool IsChatPossible() {
		return this.ChatPossible;
	}

	/// <summary>
	/// The left player is whoever holds slot 0 of the stored game.
	/// </summary>
	public override bool IsLocalPlayerLeftPlayer () {
		return game.Player0ID.Equals(PlayerIOManager.client.ConnectUserId);
	}
	
	/// <summary>
	/// Possible only during the local turn. Ends the turn at once without waiting for physics,
	/// recording a skip.
	/// </summary>
	public override void SkipTurn() {
		if(IsTurnSkipable()) {
			if(showDebugLog) {
				Debug.Log("SkipTurn()");
			}
			actionPossible = false;
			lastAction = Action.skip;
			EndPlayersTurn();
		}
	}
	
	/// <summary>
	/// Over when the turn time has run out on a game that is not new, when a surrender or win is
	/// recorded or flagged, or when either side has lost its home base or has no living soldier.
	/// </summary>
	public override bool IsGameOver() {
		if(game.GetRemainingTimeForTurn().TotalSeconds <= 0 && !game.Initialize) {
			return true;
		}
		if(game.LastAction == Action.surrender || game.LastAction == Action.win || playerSurrendered || enemySurrendered) {
			return true;
		}
		if(!GameObjectManager.Instance.homeBases[0].IsAlive() || GameObjectManager.Instance.CountAliveSoldiers(0) <= 0 || playerSurrendered || enemySurrendered) {
			return true;
		}
		if(!GameObjectManager.Instance.homeBases[1].IsAlive() || GameObjectManager.Instance.CountAliveSoldiers(1) <= 0 || playerSurrendered || enemySurrendered) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// A recorded win or surrender overrides the board. After a win, the player now holding the
	/// turn has lost; after a surrender, the turn holder has won. Otherwise an aborted base result
	/// or a game that is not over yields running.
	/// </summary>
	public override GameResult ComputeGameResult(bool loseIfNoSoldiersAlive = true) {
		GameResult result = base.ComputeGameResult(loseIfNoSoldiersAlive);
		if(game.LastAction == Action.win) {
			return playerID == game.PlayersTurn ? GameResult.loss : GameResult.win;
		} else if(game.LastAction == Action.surrender) {
			return playerID == game.PlayersTurn ? GameResult.win : GameResult.loss;
		}
		if(result == GameResult.aborted || !IsGameOver()) {
			return GameResult.running;
		}
		return result;
	}
	
	/// <summary>
	/// Tells the opponent about the request; the level only reloads once both sides have asked.
	/// </summary>
	public override void Replay() {
		if(showDebugLog) {
			Debug.Log("Replay()");
		}
		Window.SwitchWindows("OnlineGameLogic.Replay()", replayWindows, true);
		replayRequested = true;
		PlayerIOManager.connection.Send(MSG_TYPE_REQUEST_REPLAY);
		TryToStartReplay();
	}
	
	/// <summary>
	/// One message per turn, because ChatPossible is turned off here and only turned back on in
	/// StartPlayersTurn. The text is sent live when the opponent is connected and is also kept so
	/// EndPlayersTurn saves it with the turn.
	/// </summary>
	public override void SendChatMessage(string message) {
		if(IsChatPossible()) {
			this.ChatPossible = false;
			base.SendChatMessage(message);
			if(!Alone()) {
				PlayerIOManager.connection.Send(MSG_TYPE_CHAT, message);
			}
			this.lastChatMessage = message;
		}
	}
	
	public override bool IsReplayPossible() {
		return base.IsReplayPossible() && !Alone();
	}
	
	public override bool IsSurrenderPossible() {
		return actionPossible;
	}
	
	/// <summary>
	/// Handles local shots and also re-executes enemy shots coming from RECEIVE_SHOT or
	/// ShowEnemysShot.
	/// </summary>
	public override void ExecuteShot(Vector2 force, int soldierIndex) {
		// A shot that matches the last one (same soldier, both force components within 0.1) is
		// ignored. For example, after soldier 4 shoots with (2.00, 3.00), a call with (2.05, 2.95)
		// returns early, but (2.20, 3.00) executes.
		if(this.lastShot != null && this.lastShot.soldierID == soldierIndex && Mathf.Abs(this.lastShot.x - force.x) < 0.1f && Mathf.Abs(this.lastShot.y - force.y) < 0.1f) {
			return;
		}
		this.lastShot = new Shot(soldierIndex, force.x, force.y);
		if(showDebugLog) {
			Debug.Log("ExecuteShot(" + force + ", " + soldierIndex + ")");
		}
		DeactivateAllTimer();
		actionPossible = false;
		foreach(Soldier soldier in GameObjectManager.Instance.soldiers) {
			soldier.SetReady(false);
		}
		if(GameObjectManager.Instance.soldiers[soldierIndex].soldierOwner == playerIndex) {
			lastUsedSoldier = GameObjectManager.Instance.soldiers[soldierIndex];
		} else {
			lastUsedSoldierEnemy = GameObjectManager.Instance.soldiers[soldierIndex];
		}
		// Only the local player's own shots go out, so a replayed enemy shot is never echoed back.
		if(!Alone() && GameObjectManager.Instance.soldiers[soldierIndex].soldierOwner == playerIndex) {
			PlayerIOManager.connection.Send(MSG_TYPE_RECEIVE_SHOT, soldierIndex, force.x, force.y);
		}
		
	    MatchCamera.Instance.FollowTransform(GameObjectManager.Instance.soldiers[soldierIndex].transform);
		GameObjectManager.Instance.soldiers[soldierIndex].Shoot(new Vector3(force.x, force.y, 0));
		// Only local shots start the physics wait that leads to EndPlayersTurn. For enemy shots,
		// the caller handles the rest.
		if(GameObjectManager.Instance.soldiers[soldierIndex].soldierOwner == playerIndex) {
			WaitForPhysicsInPlayersTurn();
			lastAction = Action.shot;
		}
	}
	
	/// <summary>
	/// These static helpers map a slot index to the local or enemy totals; any index other than
	/// playerIndex counts as the enemy.
	/// </summary>
	public static int GetPlayersPoints(int playerIndex) {
		return playerIndex == GameLogic.playerIndex ? PlayerPoints : EnemyPoints;
	}
	
	public static int GetPlayersGems(int playerIndex) {
		return playerIndex == GameLogic.playerIndex ? PlayerGems : EnemyGems;
	}
	
	public static void SetPlayersPoints(int playerIndex, int points) {
		if (playerIndex == GameLogic.playerIndex) {
			PlayerPoints = points;
		} else {
			EnemyPoints = points;
		}
	}
	
	public static void SetPlayersGems(int playerIndex, int gems) {
		if (playerIndex == GameLogic.playerIndex) {
			PlayerGems = gems;
		} else {
			EnemyGems = gems;
		}
	}

	/// <summary>
	/// Handles every connection message. Only sync data is deferred to Update; the other types act
	/// immediately.
	/// </summary>
	private void ReceiveMessage(object sender, Message message) {
		if(showDebugLog) {
			Debug.Log("OnlineGameLogic.ReceiveMessage(" + message.Type + ")");
		}
		switch(message.Type) {
		case MSG_TYPE_RECEIVE_SHOT:
			// A live shot is accepted only while this client waits for the opponent and only for
			// an enemy soldier index. Anything else is dropped, with a log entry when debug
			// logging is on.
			if(waitingForSync) {
				int soldierIndex = message.GetInt(0);
				if(!IsEnemySoldierIndex(soldierIndex)) {
					if (showDebugLog) {
						Debug.Log("Shot received for invalid soldier index " + soldierIndex);
					}
					break;
				}
				Vector2 force = new Vector2(message.GetFloat(1), message.GetFloat(2));
				if(showDebugLog) {
					Debug.Log("ReceiveShot(" + force + "," + soldierIndex + ")");
				}
				// The camera travels to the soldier first; the shot executes only when it arrives.
				MatchCamera.Instance.MoveToPosition(GameObjectManager.Instance.soldiers[soldierIndex].transform.position, 
					delegate() {
						ExecuteShot(force, soldierIndex);
					},
					GameObjectManager.Instance.soldiers[soldierIndex], 
					true);
			} else {
				if (showDebugLog) {
					Debug.Log("Shot received while not waiting for sync!");
				}
			}
			break;
		case MSG_TYPE_REQUEST_REPLAY:
			enemyRequestedReplay = true;
			TryToStartReplay();
			break;
		case MSG_TYPE_NUM_PLAYER_UPDATE:
			UpdateNumConnectedPlayers(message.GetInt(0));
			break;
		// Opponent chat appears in the window on the opponent's side: the left window when the
		// local player is in slot 1.
		case MSG_TYPE_CHAT:
			this.lastChatMessage = message.GetString(0);
			if(!string.IsNullOrEmpty(lastChatMessage)) {
				if(playerIndex == 1) {
					GameObjectManager.Instance.leftMessageWindow.PostNewMessage(lastChatMessage);
				} else {
					GameObjectManager.Instance.rightMessageWindow.PostNewMessage(lastChatMessage);
				}
			}
			break;
		case MSG_TYPE_SYNC_DATA:
			syncMessage = message;
			break;
		}
	}

	/// <summary>
	/// Waits a further 0.8 s, turns audio back on, marks the game as started and runs the handler
	/// chosen in Start.
	/// </summary>
	private IEnumerator StartMatch() {
		yield return new WaitForSeconds(0.8f);
		if(showDebugLog) {
			Debug.Log("StartMatch()");
		}
		GameObjectManager.Instance.Cover.SetActive(false);
		AudioListener.volume = 1.0F;
		gameStarted = true;
		if(StartMatchHandler != null) {
			this.StartMatchHandler();
		}
	}

	/// <summary>
	/// Soldiers are readied, the local timer started and actions and chat enabled only once the
	/// camera arrives, so no input is possible while it moves.
	/// </summary>
	private void StartPlayersTurn() {
		if(showDebugLog) {
			Debug.Log("StartPlayersTurn()");
		}
		PlayersTurn = playerIndex;
		lastAction = Action.none;
		this.lastChatMessage = string.Empty;
		// Flips the arrow when it points, or is moving, toward the side opposite the player whose
		// turn starts.
		if(((TurnArrow.Instance.currentPosition == TurnArrow.position.left || TurnArrow.Instance.currentPosition == TurnArrow.position.movingLeft) && !IsPlayerLeftPlayer(playerIndex)) ||
			((TurnArrow.Instance.currentPosition == TurnArrow.position.right || TurnArrow.Instance.currentPosition == TurnArrow.position.movingRight) && IsPlayerLeftPlayer(playerIndex))) {
			TurnArrow.Instance.ChangePosition();
		}
		Soldier soldierToMoveTo = GetSoldierPositionToShow(playerIndex);
		MatchCamera.Instance.MoveToPosition(soldierToMoveTo.transform.position, 
			delegate
			{
				// timer0 belongs to slot 0, so a local player in slot 1 uses timer1.
				Timer timer = game.Player0ID.Equals(playerID) ? GameObjectManager.Instance.timer0 : GameObjectManager.Instance.timer1;
				ResetTimer(timer);
				timer.Counting = true;
				foreach(Soldier soldier in GameObjectManager.Instance.GetPlayerSoldiers(playerIndex)) {
					if(soldier.IsAlive()) {
						soldier.SetReady(true);
					}
				}
				actionPossible = true;
				this.ChatPossible = true;
			}, 
			soldierToMoveTo, true);
	}
	
	private void WaitForPhysicsInPlayersTurn() {
		if(showDebugLog) {
			Debug.Log("WaitForPhysicsInPlayersTurn()");
		}
		PhysicsSleepHandler = delegate {
			EndPlayersTurn();
			waitingForPhysics = false;
		};
		waitingForPhysics = true;
	}
	
	/// <summary>
	/// Reached from a settled shot, a skip, a surrender or a timeout. It freezes and resets all
	/// soldiers, saves the turn and decides what comes next.
	/// </summary>
	private void EndPlayersTurn() {
		if(showDebugLog) {
			Debug.Log("EndPlayersTurn()");
		}
		actionPossible = false;
		this.ChatPossible = false;
		waitingForPhysics = false;
		foreach(Window window in WindowsToHideOnTurnEnd) {
			window.Hide();
		}
		MatchCamera.Instance.StopAiming();
		GameObjectManager.Instance.SetAllSleep();
		foreach(Soldier soldier in GameObjectManager.Instance.soldiers) {
			soldier.SetReady(false);
			soldier.SnapBack();
			soldier.transform.rotation = Quaternion.identity;
			soldier.rigidbody2D.Sleep();
		}
		DeactivateAllTimer();
		// The board from the start of the turn is saved as the new initial situation, so the
		// opponent can replay the shot from it. The current board becomes the final situation.
		string before = game.FinalSituation;
		if(showDebugLog) {
			Debug.Log("OnlineGameLogic: game.Update()!");
		}
		game.LastSave = System.DateTime.UtcNow;
		game.Update(enemyID, 
					playerIndex == 0 ? PlayerPoints : EnemyPoints, 
					playerIndex == 1 ? PlayerPoints : EnemyPoints, 
					playerIndex == 0 ? PlayerGems : EnemyGems, 
					playerIndex == 1 ? PlayerGems : EnemyGems, 
					before, 
					lastShot.ToString(), 
					GameObjectManager.Instance.GetSyncronizationString(), 
					lastAction, 
					lastChatMessage, 
					delegate(bool success) {
						if(!success && !IsGameOver()) {
							Debug.LogError("Could not save game at end of players turn");
						}
					});
		// Runs right away without waiting for the save callback.
		AfterPlayersTurnDecision();
	}
	
	/// <summary>
	/// The sync goes out before the game-over check, so the opponent receives the final turn even
	/// when the match ends here.
	/// </summary>
	private void AfterPlayersTurnDecision() {
		if(showDebugLog) {
			Debug.Log("AfterPlayersTurnDecision()");
		}
		if(!Alone()) {
			Syncronize(false);
			if(IsGameOver()) {
				EndMatch();
			} else {
				StartEnemysTurn();
			}
		} else {
			EndMatch();
		}
	}
	
	/// <summary>
	/// The opponent's timer also runs here, but ResetTimer's expiry only ends a turn while the
	/// local player holds it. WaitForSync starts at once, not after the camera arrives.
	/// </summary>
	private void StartEnemysTurn() {
		if(showDebugLog) {
			Debug.Log("StartEnemysTurn()");
		}
		PlayersTurn = enemyIndex;
		if(((TurnArrow.Instance.currentPosition == TurnArrow.position.left || TurnArrow.Instance.currentPosition == TurnArrow.position.movingLeft) && !IsPlayerLeftPlayer(enemyIndex)) ||
			((TurnArrow.Instance.currentPosition == TurnArrow.position.right || TurnArrow.Instance.currentPosition == TurnArrow.position.movingRight) && IsPlayerLeftPlayer(enemyIndex))) {
			TurnArrow.Instance.ChangePosition();
		}
		Soldier soldierToMoveTo = GetSoldierPositionToShow(enemyIndex);
		MatchCamera.Instance.MoveToPosition(soldierToMoveTo.transform.position, 
			delegate {
				Timer timer = game.Player0ID.Equals(playerID) ? GameObjectManager.Instance.timer1 : GameObjectManager.Instance.timer0;
				ResetTimer(timer);
				timer.Counting = true;
			}, 
			soldierToMoveTo, true);
		WaitForSync();
	}
	
	private void WaitForSync() {
		if(showDebugLog) {
			Debug.Log("WaitForSync()");
		}
		waitingForSync = true;
	}
	
	/// <summary>
	/// Reads fields in the order Syncronize writes them: turn holder, initialize flag, action name,
	/// both knight strings, initial and final situation, shot, soldier count, chat, and at index 10
	/// the initial-sync flag.
	/// </summary>
	private void ReceiveSync(Message m) {
		if(showDebugLog) {
			Debug.Log("ReceiveSync()");
		}
		// The previous final situation is kept before ReadSync overwrites the game.
		string alteSituation = game.FinalSituation;
		game.ReadSync(m.GetString(0), m.GetBoolean(1), (Action) Enum.Parse(typeof(Action), m.GetString(2)), m.GetString(3), m.GetString(4), m.GetString(5), m.GetString(6), m.GetString(7), m.GetInt(8), m.GetString(9));
		bool initialSync = m.GetBoolean(10);
		if(game.PlayersTurn.Equals(PlayerIOManager.client.ConnectUserId) && game.LastAction == Action.surrender) {
			GameLogic.enemySurrendered = true;
		}
		// An initial sync only loads the starting board; this client keeps waiting for the first
		// real turn.
		if(initialSync) {
			GameObjectManager.Instance.ReadSynchronizationString(game.InitialSituation);
			WaitForSync();
		} else if (game.PlayersTurn == playerID && alteSituation.Equals(game.InitialSituation)) {
			ShowLastAction();
		} else {
			Debug.LogWarning("Received sync message without getting turn, stay waiting for sync");
			WaitForSync();
		}
	}

	private void ShowLastAction() {
		if(showDebugLog) {
			Debug.Log("ShowLastAction()");
		}
		MessageWindow messageWindow = playerIndex == 1 ? GameObjectManager.Instance.leftMessageWindow : GameObjectManager.Instance.rightMessageWindow;
		// A message counts as new only when it is valid, non-empty and differs from
		// lastChatMessage, so a message already shown live through CHAT is not posted again.
		bool newMessage = game.IsLastChatMessageValid() && !this.lastChatMessage.Equals(game.LastChatMessage) && !string.IsNullOrEmpty(game.LastChatMessage);
		if(newMessage) {
			messageWindow.PostNewMessage(game.LastChatMessage);
		}
		// The board is reset to the initial situation, and ShowEnemysShot re-executes the shot
		// after a delay and then waits for physics.
		if(ShouldActionBeShown() && game.LastAction == Action.shot && game.IsInitialSituationValid()) {
			ApplySituation(true);
			StartCoroutine(ShowEnemysShot(new Shot(game.Shot)));
		} else {
			// Without a shot to show, a stock line stands in for the opponent's skip, idle turn or
			// surrender, unless a chat message was just posted.
			if(game.LastAction == Action.skip && !newMessage) {
				messageWindow.PostNewMessage("I skip my turn!");
			}
			if(game.LastAction == Action.none && !newMessage) {
				messageWindow.PostNewMessage("I do nothing!");
			}
			if(game.LastAction == Action.surrender && !newMessage) {
				messageWindow.PostNewMessage("I surrender!");
			}
			WaitForPhysicsInEnemysTurn();
		}
	}
	
	/// <summary>
	/// After settling, the board is overwritten with the stored final situation, so both clients
	/// end the turn on the same board whatever the local simulation produced.
	/// </summary>
	private void WaitForPhysicsInEnemysTurn() {
		if(showDebugLog) {
			Debug.Log("WaitForPhysicsInEnemysTurn()");
		}
		PhysicsSleepHandler = delegate {
			if(showDebugLog) {
				Debug.Log("Physics asleep");
			}
			waitingForPhysics = false;
			if(game.IsFinalSituationValid()) {
				ApplySituation(false);
			}
			EndEnemysTurn();
		};
		waitingForPhysics = true;
	}
	
	private void EndEnemysTurn() {
		if(showDebugLog) {
			Debug.Log("EndEnemysTurn()");
		}
		foreach(Soldier soldier in GameObjectManager.Instance.GetPlayerSoldiers(enemyIndex)) {
			soldier.SetReady(false);
			soldier.transform.rotation = Quaternion.identity;
			soldier.rigidbody2D.Sleep();
			soldier.SnapBack();
		}
		foreach(Window window in WindowsToHideOnTurnEnd) {
			window.Hide();
		}
		waitingForPhysics = false;
		DeactivateAllTimer();
		// Any game-over check that fails hands the turn back to the local player.
		if(IsGameOver()) {
			EndMatch();
		} else {
			StartPlayersTurn();
		}
	}

	private void EndMatch() {
		if(showDebugLog) {
			Debug.Log("EndMatch()");
			Debug.Log("PlayerSurrendered=" + playerSurrendered + ", EnemySurrendered=" + enemySurrendered + ", lastAction=" + Enum.GetName(typeof(Action), game.LastAction) + ", result=" + Enum.GetName(typeof(GameResult), ComputeGameResult()) + ", IsGameOver()=" + IsGameOver());
		}
		actionPossible = false;
		GameObjectManager.Instance.SetAllSleep();
		// When time has run out, whoever held the turn loses, no matter what the board shows, unless the
		// match ended in a surrender before.
		if(game.GetRemainingTimeForTurn().TotalSeconds <= 0 && game.LastAction != Action.surrender) {
			if(game.PlayersTurn == playerID) {
				ProcessGameOver(GameResult.loss);
			} else if(game.PlayersTurn == enemyID) {
				ProcessGameOver(GameResult.win);
			} else {
				Debug.LogError("Neither player nor enemys turn");
				ProcessGameOver(GameResult.aborted);
			}
		} else {
			ProcessGameOver(ComputeGameResult());
		}
	}
	
	/// <summary>
	/// PlayersTurn set to -2 marks the match as processed, so later calls do nothing.
	/// </summary>
	protected override void ProcessGameOver(GameResult result) {
		if(PlayersTurn != -2) {
			if(showDebugLog) {
				Debug.Log("ProcessGameOver(" + Enum.GetName(typeof(GameResult), result) + ")");
			}
			PlayersTurn = -2;
			GameObjectManager.Instance.SetAllSleep();
			Window.HideAll();
			lastResult = result;
			// After a scored, decided match the title screen opens on the highscore view;
			// otherwise it opens on the player list.
			TitleScreenWindow.showOnMenu = collectPoints && result != GameResult.aborted && result != GameResult.running ? showOnMenu.highscore : showOnMenu.playerlist;
			bool localePlayerSawEnd = playerID == game.Player0ID ? game.Player0SawEnd : game.Player1SawEnd;
			// When no winner is stored yet, only slot 0 or a lone player writes the finished game
			// and, on success, adds points. When a winner is already stored, a player who has not
			// yet seen the end marks it and, on success, adds points. Every path ends by showing
			// the game-over window.
			if(result == GameResult.win || result == GameResult.loss || result == GameResult.tie) {
				if(!game.IsWinnerValid()) {
					if(Alone() || playerID == game.Player0ID) {
						// Both players are flagged when the opponent is connected; otherwise only
						// the local slot is.
						bool player0InDB = false;
						bool player1InDB = false;
						if(game.Player0ID == playerID) {
							player0InDB = true;
							if(!Alone()) {
								player1InDB = true;
							}
						} else if(game.Player1ID == playerID) {
							player1InDB = true;
							if(!Alone()) {
								player0InDB = true;
							}
						}
						// A tie stores the local user as winner, the same as a win.
						string winnerID = string.Empty;
						if(result == GameResult.win) {
							winnerID = PlayerIOManager.client.ConnectUserId;
						} else if(result == GameResult.loss) {
							winnerID = enemyID;
						} else if(result == GameResult.tie) {
							winnerID = PlayerIOManager.client.ConnectUserId;
						} else {
							Debug.LogError("ProcessGameOver called but result != win and != loss and != tie");
						}
						game.SaveFinishedGame(winnerID, player0InDB, player1InDB, 
							delegate(bool success) {
								if(success) {
									AddPoints(result);
								} else {
									Debug.LogError("Error while saving game!");
								}
								StartCoroutine(ShowGameOverWindow());
							});
					} else {
						StartCoroutine(ShowGameOverWindow());
					}
				} else if(!localePlayerSawEnd) {
					game.MarkSecondPlayerSawGameEnd(
						delegate(bool success) {
							if(success) {
								AddPoints(result);
							} else {
								Debug.LogError("Error while saving game!");
							}
							StartCoroutine(ShowGameOverWindow());
						});
				} else {
					StartCoroutine(ShowGameOverWindow());
				}
			} else {
				StartCoroutine(ShowGameOverWindow());
			}
		}
	}

	/// <summary>
	/// Adds the points. Do not call multiple times in row. Do only after game has finished! (you could cheat then)
	/// </summary>
	/// <param name="result">Result.</param>
	private void AddPoints(GameResult result) {
		// In point-collecting mode, dead soldiers are stored and the match points plus bonus are
		// added to the total score, which is reported when positive. For example, 1000 + 120
		// points + 30 bonus gives 1150. A win also adds the gems as coins. Outside this mode, only
		// a win adds gems.
		if(collectPoints && result != GameResult.aborted && result != GameResult.running) {
			StoreSoldiers();
			LocalPlayer.TotalScore += PlayerPoints;
			int bonusPoints = ComputeBonusPoints();
			LocalPlayer.TotalScore += bonusPoints;
			if(LocalPlayer.TotalScore > 0) {
				Social.ReportScore(LocalPlayer.TotalScore, LEADERBOARD_NAME, null);
				if(OnNewScore != null) {
					OnNewScore(LocalPlayer.TotalScore);
				}
			}
			LocalPlayer.PlayedMatches++;
			if(result == GameResult.win) {
				LocalPlayer.WonMatches++;
				LocalPlayer.Coins += PlayerGems;
				if(OnWonMatch != null) {
					OnWonMatch();
				}
				if(OnCollectedCoins != null) {
					OnCollectedCoins(PlayerGems);
				}
			}
		} else if(result == GameResult.win) {
			LocalPlayer.Coins += PlayerGems;
		}
	}

	/// <summary>
	/// Works like SkipTurn, but it also sets playerSurrendered, so IsGameOver becomes true and the
	/// match ends after the sync.
	/// </summary>
	protected override void Surrender(int player) {
		if(IsSurrenderPossible()) {
			if(showDebugLog) {
				Debug.Log("Surrender");
			}
			playerSurrendered = true;
			actionPossible = false;
			lastAction = Action.surrender;
			EndPlayersTurn();
		}
	}
	
	private void UpdateNumConnectedPlayers(int num) {
		OnlineGameLogic.numConnectedPlayers = num;
	}

	/// <summary>
	/// Resets local state and the stored game, then reloads the current level. The static game
	/// carries into the new scene.
	/// </summary>
	private void TryToStartReplay () {
		if(replayRequested && enemyRequestedReplay) {
			Reset();
			game.ResetForReplay();
			Application.LoadLevel(Application.loadedLevel);
		}
	}
	
	/// <summary>
	/// The stored shot is replayed only when it is a valid enemy shot and differs from lastShot by
	/// more than 0.1 in either component or by soldier. A shot already executed live from
	/// RECEIVE_SHOT set lastShot and is not shown twice.
	/// </summary>
	private bool ShouldActionBeShown() {
		Shot shot = new Shot(game.Shot);
		return game.LastAction == Action.shot && shot.isValid && IsEnemySoldierIndex(shot.soldierID)
			&& (this.lastShot == null || this.lastShot.soldierID != shot.soldierID || Mathf.Abs(this.lastShot.x - shot.x) > 0.1f || Mathf.Abs(this.lastShot.y - shot.y) > 0.1f);
	}
	
	/// <summary>
	/// Handles refreshing the soldiers and player names after getting a new turn or a new initial situation
	/// </summary>
	/// <param name="initialSit">If set to <c>true</c> initial sit.</param>
	private void ApplySituation(bool initialSit) {
		if(showDebugLog) {
			Debug.Log("ApplySituation(" + (initialSit ? "InitialSituation" : "FinalSituation") + ")");
		}
		if(initialSit) {
			if(game.IsInitialSituationValid()) {
				GameObjectManager.Instance.ReadSynchronizationString(game.InitialSituation);
			} else {
				Debug.LogError("Trying to load invalid initial situation");
			}
		} else {
			if(game.IsFinalSituationValid()) {
				GameObjectManager.Instance.ReadSynchronizationString(game.FinalSituation);
			} else {
				Debug.LogError("Trying to load invalid final situation");
			}
		}
		// Player IDs and names are re-derived from the slots after each board load.
		bool localPlayerInP0Slot = game.Player0ID.Equals(playerID);
		enemyID = localPlayerInP0Slot ? game.Player1ID : game.Player0ID;
		playerID = localPlayerInP0Slot ? game.Player0ID : game.Player1ID;
		GameLogic.enemyName = localPlayerInP0Slot ? game.Player1Name : game.Player0Name;
		GameLogic.playerName = localPlayerInP0Slot ? game.Player0Name : game.Player1Name;
	}
	
	private bool Alone() {
		return numConnectedPlayers <= 1;
	}

	/// <summary>
	/// Walks the list instead of indexing, so an out-of-range index from the network returns false.
	/// </summary>
	private bool IsEnemySoldierIndex(int index) {
		int i = 0;
		foreach(Soldier soldier in GameObjectManager.Instance.soldiers) {
			if(i == index) {
				return soldier != null && soldier.soldierOwner == enemyIndex;
			}
			i++;
		}
		return false;
	}
	
	/// <summary>
	/// Each local soldier that died this match is marked dead in its slot.
	/// </summary>
	private void StoreSoldiers() {
		if(showDebugLog) {
			Debug.Log("StoreSoldiers()");
		}
		if(!collectPoints) {
			Debug.LogError("Not in tournament mode but soldiers are stored!");
		}
		foreach(Soldier soldier in GameObjectManager.Instance.GetPlayerSoldiers(playerIndex)) {
			if(!soldier.IsAlive()) {
				Soldier.SaveDead(soldier.slot, true);
			}
		}
	}

	/// <summary>
	/// Stops the timer and refills it to 30 s. On expiry it ends the turn with action none and
	/// shows the time-over window, but only while the local player holds the turn.
	/// </summary>
	private void ResetTimer(Timer timer) {
		timer.Counting = false;
		timer.RemainingTime = TURNTIME;
		timer.maxTime = TURNTIME;
		timer.TimerReachedNull = delegate {
			if(PlayersTurn == playerIndex) {
				lastAction = Action.none;
				timeOverWindow.Show();
				EndPlayersTurn();
			}
		};
	}
	
	/// <summary>
	/// Stops both timers and empties them; the expiry handler is left as set.
	/// </summary>
	private void DeactivateAllTimer() {
		GameObjectManager.Instance.timer0.Counting = false;
		GameObjectManager.Instance.timer0.RemainingTime = 0f;
		GameObjectManager.Instance.timer1.Counting = false;
		GameObjectManager.Instance.timer1.RemainingTime = 0f;
	}
	
	/// <summary>
	/// Picks the camera target: the last used soldier if alive, otherwise a random living local
	/// soldier or the first living enemy soldier. It throws when the side has no living soldier,
	/// which IsGameOver treats as a finished game.
	/// </summary>
	private Soldier GetSoldierPositionToShow(int index) {
		if(index == playerIndex) {
			if(lastUsedSoldier != null && lastUsedSoldier.IsAlive()) {
				return lastUsedSoldier;
			} else {
				List<Soldier> soldiers = new List<Soldier>();
				foreach(Soldier soldier in GameObjectManager.Instance.GetPlayerSoldiers(playerIndex)) {
					if(soldier.IsAlive()) {
						soldiers.Add(soldier);
					}
				}
				if(soldiers.Count > 0) {
					return soldiers[UnityEngine.Random.Range(0, soldiers.Count)];
				} else {
					throw new Exception("LocalSingleplayerGameLogic.GetSoldierTransformToShow(): No alive soldier found!");
				}
			}
		} else {
			if(lastUsedSoldierEnemy != null && lastUsedSoldierEnemy.IsAlive()) {
				return lastUsedSoldierEnemy;
			} else {
				foreach(Soldier soldier in GameObjectManager.Instance.GetPlayerSoldiers(enemyIndex)) {
					if(soldier.IsAlive()) {
						return soldier;
					}
				}
				throw new Exception("LocalSingleplayerGameLogic.GetSoldierTransformToShow(): No alive soldier found!");
			}
		}
	}
	
	/// <summary>
	/// Bonus points count only when the match is over in point-collecting mode; otherwise the
	/// result is zero.
	/// </summary>
	public override int ComputeBonusPoints() {
		if(collectPoints && IsGameOver()) {
			return base.ComputeBonusPoints();
		} else {
			return 0;
		}
	}
	
	/// <summary>
	/// After the delay, only the game-over window is shown and the camera stops following.
	/// </summary>
	private IEnumerator ShowGameOverWindow() {
		yield return new WaitForSeconds(TIMEAFTERGAMEOVER);
		Window.SwitchWindows("OnlineGameLogic.ShowGameOverWindow()", new Window[]{GameObjectManager.Instance.GameOverWindow}, true);
		MatchCamera.Instance.enabled = false;
	}

	/// <summary>
	/// Sends the whole stored game state. ReceiveSync reads the fields in this order, so both
	/// methods must change together.
	/// </summary>
	private void Syncronize(bool initialSync) {
		if(showDebugLog) {
			Debug.Log("Syncronize()");
		}
		Message m = Message.Create(MSG_TYPE_SYNC_DATA, game.PlayersTurn, game.Initialize, Enum.GetName(typeof(Action), game.LastAction), game.KnightsOfPlayer0, game.KnightsOfPlayer1, game.InitialSituation, game.FinalSituation, game.Shot, game.NumSoldiersPerTeam, game.LastChatMessage, initialSync);
		PlayerIOManager.connection.Send(m);
	}

	/// <summary>
	/// Points go to whoever holds the turn, but destroying one of the turn holder's own soldiers
	/// earns nothing. For example, an enemy obstacle worth 50 destroyed during the local turn adds
	/// 50 to PlayerPoints and shows "50" where it stood.
	/// </summary>
	private void CollectPoints(Obstacle destroyedObstacle, Obstacle destroyingObstacle) {
		if(PlayersTurn == playerIndex) {
			Soldier s = destroyedObstacle.GetComponent<Soldier>();
			if(s == null || s.soldierOwner != playerIndex) {
				if(destroyedObstacle.Points() > 0) {
					TextMesh points = (TextMesh) Instantiate (
						GameObjectManager.Instance.ValueText, 
						new Vector2(destroyedObstacle.transform.position.x, destroyedObstacle.transform.position.y), 
						GameObjectManager.Instance.ValueText.transform.rotation);
					points.text = destroyedObstacle.Points().ToString();
					PlayerPoints += destroyedObstacle.Points();
				}
			}
		} else {
			Soldier s = destroyedObstacle.GetComponent<Soldier>();
			if(s == null || s.soldierOwner != enemyIndex) {
				if(destroyedObstacle.Points() > 0) {
					TextMesh points = (TextMesh) Instantiate (
						GameObjectManager.Instance.ValueText, 
						new Vector2(destroyedObstacle.transform.position.x, destroyedObstacle.transform.position.y), 
						GameObjectManager.Instance.ValueText.transform.rotation);
					points.text = destroyedObstacle.Points().ToString();
					EnemyPoints += destroyedObstacle.Points();
				}
			}
		}
	}
	
	/// <summary>
	/// ExecuteShot starts no physics wait for enemy shots, so this coroutine starts it after the
	/// shot; that wait then ends the enemy's turn.
	/// </summary>
	private IEnumerator ShowEnemysShot(Shot s) {
		yield return new WaitForSeconds(TIME_BEFORE_ENEMY_SHOT_IN_REPLAY);
		if(showDebugLog) {
			Debug.Log("ShowEnemysShot()");
		}
		MatchCamera.Instance.MoveToPosition(GameObjectManager.Instance.soldiers[s.soldierID].transform.position, 
		 	delegate {
				ExecuteShot(new Vector2(s.x, s.y), s.soldierID);
				WaitForPhysicsInEnemysTurn();
			}, 
			GameObjectManager.Instance.soldiers[s.soldierID], 
			true);
	}
}
