/*
 * Drives match setup through the PlayerIO client: it caches the player's saved games, starts
 * offline scenes by soldier count, and runs a friendly matchmaking handshake over a room
 * connection. A friendly match starts in SetupAndStartFriendlyMatchMaking, which stores the flags,
 * room and game in fields, starts a timeout coroutine and creates or joins the room; failed
 * attempts are retried until connectionTimeout. Once the room is joined, the server messages
 * INDEX, READY and START advance the handshake toward StartGame, which hands currentGame to
 * OnlineGameLogic and loads its scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using PlayerIOClient;

public class MatchMaker : MonoBehaviour {

	// ----------------------------
	// Variable
	private const string RANDOM_ROOM_TYPE = "Tournament";
	/// <summary>
	/// This key is added, with the user ID, to the running-game room data built in CreateDicts.
	/// </summary>
	private const string RUNNING_FLAG = "ContinuedGame";

	/// <summary>
	/// Seconds that CheckForTimeout waits before it cancels an unfinished matchmaking attempt.
	/// </summary>
	private const float TIMEOUT = 30;
	private const float CREATE_JOIN_DELAY = 3;
	/// <summary>
	/// Maximum number of saved games that LoadMatches requests.
	/// </summary>
	private const int MATCH_LIMIT = 200;

	[Header("SceneIDs")]
	public SceneID onlineLevel;
	public SceneID friendlyLevel;
	
	public SceneID localMultiPlayerLevel1;
	public SceneID localMultiPlayerLevel3;
	public SceneID localMultiPlayerLevel6;
	
	public SceneID localSinglePlayerLevel1;
	public SceneID localSinglePlayerLevel2;
	public SceneID localSinglePlayerLevel3;
	public SceneID localSinglePlayerLevel4;
	public SceneID localSinglePlayerLevel5;
	public SceneID localSinglePlayerLevel6;

	[Tooltip("Window to be shown by default when Matchmaking fails")]
	public Window[] matchmakingFailedWindows;
	public Window[] startingMatchWindows;
	[HideInInspector]
	public System.Action OnGotUpdatedGamesList;
	public System.Action<string> OnReceivedChallenge;
	public System.Action OnConnectionTimeOut = null;

	/// <summary>
	/// Seconds of failed room attempts after which RestartFriendlyMatchmaking gives up; it is
	/// compared with connectingTime.
	/// </summary>
	public float connectionTimeout;

	public bool showDebugLog;

	/// <summary>
	/// none means idle; any other value makes Update count connectingTime and lets JoinedMatchRoom
	/// keep a new connection.
	/// </summary>
	MatchMakingType matchMakingType = MatchMakingType.none;
	string roomName;
	float connectingTime;
	/// <summary>
	/// These two flags choose the branch taken when the server sends INDEX.
	/// </summary>
	bool joiningContinuedGame = false;
	bool joiningRunningGame = false;

	/// <summary>
	/// Static, so the last loaded match list outlives this instance; LoadMatches replaces the whole
	/// array.
	/// </summary>
	static SaveableGame[] openMatches = new SaveableGame[] { };
	bool gamesLoaded = false;
	Dictionary<string, string> friendlyRoomDict;
	Dictionary<string, string> friendlyRoomDictRunning;
	Dictionary<string, string> continueDict;
	/// <summary>
	/// Reset whenever matchmaking starts or is cancelled; CheckForTimeout measures elapsed time
	/// from it.
	/// </summary>
	DateTime timestamp;
	SaveableGame currentGame;
	bool isPlayerIndex0 = true;


	//Singleton!
	public static MatchMaker Instance = null;

	void Awake() {
		// The most recently awoken instance wins; OnDestroy clears Instance only if it still
		// points here.
		Instance = this;
	}

	// on destroy to stop locking the types that are used
	void OnDestroy() {
		if (Instance == this) {
			Instance = null;
		}
		// Unsubscribing keeps the static event and the connection from calling into a destroyed
		// object.
		PlayerIOManager.OnClientConnected -= CreateDicts;
		RemoveDelegates();
	}

	// Use this for initialization
	void Start () {
		GameLogic.SetChosenSoldiers(null);

		timestamp = DateTime.Now;
		// The dictionaries need the client's ConnectUserId, so building them waits for the
		// connected event when no client exists yet.
		if (PlayerIOManager.client == null) {
			PlayerIOManager.OnClientConnected += CreateDicts;
		} else {
			CreateDicts ();
		}

	}

	void Update() {
		if (matchMakingType != MatchMakingType.none) {
			connectingTime += Time.deltaTime;
		}
	}

	// MatchMaking
	// main methods called from outside to start the matchMaking
	// -------------------------
	public bool IsOnlineMatchMakingPossible() {
		// Becomes true after the first LoadMatches response and is never reset here.
		return gamesLoaded;
	}

	public bool IsMatchMaking() {
		return matchMakingType != MatchMakingType.none;
	}

	public void CancelMatchmaking () {
		timestamp = DateTime.Now;
		matchMakingType = MatchMakingType.none;
		// Setting none first makes a later JoinedMatchRoom disconnect instead of registering, and
		// stops RestartFriendlyMatchmaking from retrying.
		PlayerIOManager.CloseConnection();
	}

	public void StartRandomMatchmaking () {
		RefreshMatchList();

		// The loop reads whatever openMatches holds now; a refreshed list is stored only when
		// LoadMatches' callback runs.
		List<LobbyPlayer> allPlayers = LobbyWindow.GetAllShownPlayers();
		// Starts a match with the first shown player whose existing online game Lobby deems
		// playable, then stops.
		foreach (LobbyPlayer player in allPlayers) {
			SaveableGame game = Instance.GetOpenMatchAgainstPlayer(player.playerID, SceneID.OnlineMultiplayerScene);
			if (Lobby.IsMatchPlayable(player, game)) {
				Lobby.StartMatchWithPlayer(player);
				break;
			}
		}
	}


	public void ContinueFriendlyMatchLive(string roomName, SaveableGame game, bool isIndex0) {

		if (showDebugLog) {
			Debug.Log("ContinueFriendlyMatchLive(index = " + (isIndex0 ? "0" : "1") + ")");
		}

		// With a valid key the game is reloaded from the server; if nothing comes back, the
		// passed-in game is kept.
		if (game.IsKeyValid()) {
			SaveableGame.LoadGameWithKey(PlayerIOManager.client, game.GetKey(), delegate(List<SaveableGame> savegames) {
				if (savegames.Count >= 1) {
					game = savegames[0];
				}
				// A game that is not yet initialized counts as continued; for example, Initialize
				// false passes joiningContinuedGame true.
				SetupAndStartFriendlyMatchMaking(!game.Initialize, false, true, isIndex0, roomName, game);
			});
		} else {
			SetupAndStartFriendlyMatchMaking(!game.Initialize, false, true, isIndex0, roomName, game);
		}
	}

	public void ContinueFriendlyMatchAsync(SaveableGame game) {

		if (showDebugLog) {
			Debug.Log("ContinueFriendlyMatchAsync()");
		}
		if (game.IsKeyValid()) {
			SaveableGame.LoadGameWithKey(PlayerIOManager.client, game.GetKey(), delegate(List<SaveableGame> savegames) {
				if (savegames.Count >= 1) {
					game = savegames[0];
				}
				// Asynchronous continuation uses the player's own user ID as the room name and
				// acts as index 0, so it creates the room.
				SetupAndStartFriendlyMatchMaking(true, false, false, true, PlayerIOManager.client.ConnectUserId, game);
			});
		} else {
			SetupAndStartFriendlyMatchMaking(true, false, false, true, PlayerIOManager.client.ConnectUserId, game);
		}
	}

	public void StartNewFriendlyMatch (string roomName, bool isIndex0) {


		if (showDebugLog) {
			Debug.Log("StartNewFriendlyMatch(index = " + (isIndex0 ? "0" : "1") + ")");
		}

		// A new match has no saved game, so currentGame stays null until CreateGame or a READY
		// message fills it.
		SetupAndStartFriendlyMatchMaking(false, false, true, isIndex0, roomName, null);
	}

	public static void CreateInviteForPlayer(string challengedID, string challengedName, SceneID scene, bool friends, Action<bool> callback = null) {
		// Refuses to create a second game for the same pair and scene; instead it refreshes the
		// cached list and reports false to the callback.
		SaveableGame.LoadAllGamesWithPlayers(PlayerIOManager.client, PlayerIOManager.client.ConnectUserId, challengedID, delegate(List<SaveableGame> result) {
			foreach (SaveableGame savedGame in result) {
				if (savedGame.Scene == scene) {
					Debug.LogError("Could not create invite, a game allready exists");
					if (Instance) {
						Instance.RefreshMatchList();
					}
					if (callback != null) {
						callback(false);
					}
					return;
				}
			}
			SaveableGame.CreateInvite(PlayerIOManager.client, LocalPlayer.Name, PlayerIOManager.client.ConnectUserId,
			                          challengedName, challengedID, Soldier.GetDataOfAllSoldiersAsString(), scene, friends, callback);
		});
	}

	public void StartOfflineMatch(MatchType matchType, int numSoldiers) {
		// onlineFriendly and online load nothing here, and a soldier count without a matching
		// scene also does nothing.
		switch (matchType) {
		case MatchType.onlineFriendly:
			break;
		case MatchType.online:
			break;
		case MatchType.offlineSinglePlayer:
			if (numSoldiers == 1) {
				SceneLoader.Instance.LoadScene(localSinglePlayerLevel1);
			} else if (numSoldiers == 2) {
				SceneLoader.Instance.LoadScene(localSinglePlayerLevel2);
			} else if (numSoldiers == 3) {
				SceneLoader.Instance.LoadScene(localSinglePlayerLevel3);
			} else if (numSoldiers == 4) {
				SceneLoader.Instance.LoadScene(localSinglePlayerLevel4);
			} else if (numSoldiers == 5) {
				SceneLoader.Instance.LoadScene(localSinglePlayerLevel5);
			} else if (numSoldiers == 6) {
				SceneLoader.Instance.LoadScene(localSinglePlayerLevel6);
			}
			break;
		// Local multiplayer only has scenes for 1, 3 or 6 soldiers.
		case MatchType.offlineMultiPlayer:
			if (numSoldiers == 1) {
				SceneLoader.Instance.LoadScene(localMultiPlayerLevel1);
			} else if (numSoldiers == 3) {
				SceneLoader.Instance.LoadScene(localMultiPlayerLevel3);
			} else if (numSoldiers == 6) {
				SceneLoader.Instance.LoadScene(localMultiPlayerLevel6);
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Returns the first cached game where the player is either participant and the scene matches,
	/// or null.
	/// </summary>
	public SaveableGame GetOpenMatchAgainstPlayer(string playerID, SceneID gameMode) {
		foreach (SaveableGame game in openMatches) {
			if (game.Player0ID.Equals(playerID) || game.Player1ID.Equals(playerID)) {
				if (game.Scene == gameMode) {
					return game;
				}
			}
		}
		return null;
	}

	public List<SaveableGame> GetOpenMatches(SceneID gameMode) {
		List<SaveableGame> list = new List<SaveableGame>();
		foreach (SaveableGame game in openMatches) {
			if (game.Scene == gameMode) {
				list.Add(game);
			}
		}
		return list;
	}

	// ----------------------------
	// Functions
	public void RefreshMatchList() {
		// Skipped when PlayerIOManager is not ready, which leaves openMatches and gamesLoaded
		// unchanged.
		if (PlayerIOManager.IsReady()) {
			LoadMatches();
		}
	}

	//called when a server-message arrives
	void ReceiveMessage(object sender, Message message) {
		
		if (showDebugLog) {
			Debug.Log("MatchMaker.ReceiveMessage()\n" + message);
		}

		switch (message.Type) {
		case "NUM_PLAYER_UPDATE": {
			int numConnectedPlayers = message.GetInt(0);
			OnlineGameLogic.SetNumConnectedPlayers(numConnectedPlayers);
			break;
		}
		case "INDEX": {
			int index = message.GetInt(0);
			// At index 0 a continued game starts at once, first saving our name and soldiers as
			// invited data if the game is initialized and it is our turn (a failed save only
			// logs); a new game waits for the peer's READY.
			if (index == 0) {
				if (joiningContinuedGame) {
					if (currentGame.Initialize && currentGame.PlayersTurn.Equals(PlayerIOManager.client.ConnectUserId)) {
						currentGame.SetInvitedData(LocalPlayer.Name, Soldier.GetDataOfAllSoldiersAsString(), delegate(bool result) {
							if (result) {
								StartGame();
							} else {
								Debug.LogError("InvitedData could not be saved");
							}
						});
					} else {
						StartGame();
					}
				} else {
					WaitForReady();
				}
			} else {
				// At any other index the second string is player 0's ID; a new game is found or
				// created for that pair, while a continued invite sends READY with the game key
				// before starting.
				string player0ID = message.GetString(1);
				if (!joiningContinuedGame) {
					CreateGame(player0ID);
				} else {
					if (!joiningRunningGame) {
						//if it is an invite
						PlayerIOManager.connection.Send("READY", currentGame.GetKey());
					}
					StartGame();
				}
			}
			break;
		}
		case "READY": {
			string gameKey = message.GetString(0);
			ReceiveReady(gameKey);
			break;
		}
		case "START": {
			string gameKey = message.GetString(0);
			ReceiveStart(gameKey);
			break;
		}
		}
	}

	void CreateGame(string player0ID) {
		if (showDebugLog) {
			Debug.Log ("CreateGame()");
		}

		SaveableGame.LoadAllGamesWithPlayers(PlayerIOManager.client, PlayerIOManager.client.ConnectUserId, player0ID, delegate(List<SaveableGame> result) {
			
			bool isSaved = false;
			// Random matchmaking uses onlineLevel and everything else uses friendlyLevel to find
			// the pair's existing game.
			SceneID currentGameMode = matchMakingType == MatchMakingType.randomMatch ? onlineLevel : friendlyLevel;
			foreach (SaveableGame savedGame in result) {
					if (savedGame.Scene == currentGameMode) {
						isSaved = true;
						currentGame = savedGame;
						RefreshMatchList();
						break;
					}

			}
			if (!isSaved) {
				currentGame = SaveableGame.CreateInvite(PlayerIOManager.client, LocalPlayer.Name, PlayerIOManager.client.ConnectUserId, 
				                                        string.Empty, player0ID, Soldier.GetDataOfAllSoldiersAsString(), currentGameMode, false,
				                                        delegate(bool success) {
						// On a failed save only an error is logged, so READY is never sent and the
						// attempt ends by timeout.
						if (success) {
							SendReady(currentGame);
						} else {
							Debug.LogError("Invite has not been Saved");
						}
					});
			} else {
				// An existing game is reused rather than duplicated, and READY is still sent with
				// its key.
				SendReady(currentGame);
				Debug.LogWarning("Tried to create a new game for the players " + player0ID + " and " + PlayerIOManager.client.ConnectUserId + " while one exists");
			}
		});
	}

	void SendReady(SaveableGame game) {
		if (showDebugLog) {
			Debug.Log ("SendReady()");
		}
		PlayerIOManager.connection.Send("READY", game.GetKey());
		WaitForStart();
	} // SendReady ()

	/// <summary>
	/// Only logs; the next step arrives as a READY message in ReceiveMessage.
	/// </summary>
	void WaitForReady() {
		if (showDebugLog) {
			Debug.Log ("WaitForReady()");
		}
	}
	
	void ReceiveReady(string gameKey) {
		if (showDebugLog) {
			Debug.Log ("ReceiveReady()");
		}
		SaveableGame.LoadGameWithKey(PlayerIOManager.client, gameKey, delegate(List<SaveableGame> result) {
				if (showDebugLog) {
					Debug.Log ("Got list of games from the server with " + result.Count + " results");
				}
				// Without the game there is nothing to start: the error is logged and the matchmaking times out.
				if (result.Count != 1) {
					Debug.LogError ("Invalid number of result2 for matches in room " + gameKey + " (" + result.Count + "), should be 1");
					return;
				}
				currentGame = result[0];
				// An initialized game whose turn is ours saves our data, then sends START and
				// starts; if saving fails, it starts locally without sending START, and on the
				// other player's turn nothing starts here.
				if (currentGame.Initialize) {
					if (currentGame.PlayersTurn.Equals(PlayerIOManager.client.ConnectUserId)) {
						currentGame.SetInvitedData(LocalPlayer.Name, Soldier.GetDataOfAllSoldiersAsString(), delegate(bool success) {
							if (success) {
								SendStart(gameKey);
								StartGame();
							} else {
								Debug.LogError("Saving own data failed.");
								StartGame();
							}
						});
					} 
				} else {
					StartGame();
				}
			});
	}

	// starting the match
	// -------------------------
	void SendStart(string gameKey) {
		if (showDebugLog) {
			Debug.Log ("SendStart()");
		}
		PlayerIOManager.connection.Send("START", gameKey);
	}

	/// <summary>
	/// Only logs; the peer's START message triggers ReceiveStart.
	/// </summary>
	void WaitForStart() {
		if (showDebugLog) {
			Debug.Log ("WaitForStart()");
		}
	}

	void ReceiveStart(string gameKey) {
		if (showDebugLog) {
			Debug.Log ("ReceiveStart()");
		}
		SaveableGame.LoadGameWithKey(PlayerIOManager.client, gameKey, delegate(List<SaveableGame> result) {
				if (showDebugLog) {
					Debug.Log ("Got list of games from the server with " + result.Count + " result2, starting match now.");
				}
				// As in ReceiveReady, any result other than exactly one game aborts and leaves the
				// timeout to end matchmaking.
				if (result.Count != 1) {
					Debug.LogError ("Invalid number of result2 for matches in room " + gameKey + " (" + result.Count + "), should be 1");
					return;
				}
				currentGame = result[0];
				StartGame();
			});
	}

	void StartGame() {
		// A finished game that both players have seen end is reset so the same pairing can be
		// played again.
		if (currentGame.IsWinnerValid() && currentGame.Player0SawEnd && currentGame.Player1SawEnd) {
			if (showDebugLog) {
				Debug.Log("Game Over and both players saw the end, resetting game");
			}
			currentGame.ResetForReplay();
		}

		if (showDebugLog) {
			Debug.Log ("StartGame()");
		}
		OnlineGameLogic.SetGame(currentGame);
		// The scene comes from the saved game itself, not from this component's scene fields.
		SceneLoader.Instance.LoadScene(currentGame.Scene);
	}

	// removes all delegates used to avoid locking down the game
	void RemoveDelegates() {
		// Exceptions from unsubscribing are swallowed and logged only when showDebugLog is on.
		try {
			if (PlayerIOManager.connection != null) {
				PlayerIOManager.connection.OnMessage -= ReceiveMessage;
			}
		} catch (Exception e) {
			if (showDebugLog) {
				Debug.LogError(e);
			}
		}
	}
	
	IEnumerator CheckForTimeout() {
		yield return new WaitForSeconds(TIMEOUT);
		// An earlier attempt's coroutine acts only if at least TIMEOUT - 1 seconds have passed
		// since timestamp was last reset; for example, an attempt restarted 10 seconds into a
		// 30-second wait has 20 seconds elapsed, so nothing happens.
		if ((DateTime.Now - timestamp).Seconds >= TIMEOUT - 1 && matchMakingType != MatchMakingType.none) {
			CancelMatchmaking();

			// A subscriber to OnConnectionTimeOut replaces the default failure windows.
			if (OnConnectionTimeOut != null) {
				OnConnectionTimeOut();
			} else {
				Window.SwitchWindows("MatchMaker.CheckForTimeout()", matchmakingFailedWindows);
			}
		}
	}

	// loads the matches from playerIO and sorts out the once that are not reachable
	// -------------------------
	void LoadMatches() {
		if (showDebugLog) {
			Debug.Log ("LoadMatches()");
		}

		SaveableGame.LoadAllGamesWithPlayer(PlayerIOManager.client, PlayerIOManager.client.ConnectUserId, MATCH_LIMIT, delegate(List<SaveableGame> result) {
				if (showDebugLog) {
					Debug.Log ("Got " + result.Count + " games");
					foreach (SaveableGame r in result) {
						Debug.Log ("Game between " + r.Player0ID + " and " + r.Player1ID + " initalize=" + r.Initialize);
					}
				}
				foreach (SaveableGame game in result) {
					// The opponent is whichever player is not us.
					string foreignID = game.Player0ID == PlayerIOManager.client.ConnectUserId ? game.Player1ID : game.Player0ID;
					string foreignName = game.Player0ID == PlayerIOManager.client.ConnectUserId ? game.Player1Name : game.Player0Name;
					
					// Opponents from friendly games become friends, except when we are player 0
					// and the second player's data is not yet valid.
					if (game.Friends) {
						if (game.Player0ID != PlayerIOManager.client.ConnectUserId || game.IsSecondPlayerDataValid()) {
							if (!Friendlist.IsFriend(foreignID)) {
								Friendlist.AddFriend(foreignID, foreignName);
							}
						}
					}
				}
				// Listeners are notified only after openMatches and gamesLoaded are updated.
				openMatches = result.ToArray();
				gamesLoaded = true;
				if (OnGotUpdatedGamesList != null) {
					OnGotUpdatedGamesList();
				}
			});
	}

	void CreateDicts() {
		// All three carry matchtype; the two running variants also tag the room with our user ID
		// under RUNNING_FLAG.
		friendlyRoomDict = new Dictionary<string, string>();
		friendlyRoomDict.Add ("matchtype", "friendly");
		
		continueDict = new Dictionary<string, string>();
		continueDict.Add("matchtype", "random");
		continueDict.Add (RUNNING_FLAG, PlayerIOManager.client.ConnectUserId);
		
		friendlyRoomDictRunning = new Dictionary<string, string>();
		friendlyRoomDictRunning.Add ("matchtype", "friendly");
		friendlyRoomDictRunning.Add (RUNNING_FLAG, PlayerIOManager.client.ConnectUserId);
	}

	void SetupAndStartFriendlyMatchMaking(bool joiningContinuedGame, bool joiningRunningGame, bool liveMatch, bool isPlayerIndex0, string roomName, SaveableGame currentGame) {

		if (showDebugLog) {
			Debug.Log ("SetupAndStartFriendlyMatchMaking()");
		}

		matchMakingType = MatchMakingType.friendMatch;
		// connectingTime and timestamp restart, so both timeouts count from this attempt.
		connectingTime = 0;
		this.joiningContinuedGame = joiningContinuedGame;
		this.joiningRunningGame = joiningRunningGame;
		this.roomName = roomName;
		this.currentGame = currentGame;
		connectingTime = 0;
		timestamp = DateTime.Now;
		this.isPlayerIndex0 = isPlayerIndex0;
		// Each call starts another coroutine; earlier ones do nothing because of the timestamp
		// check.
		StartCoroutine(CheckForTimeout());
		StartFriendlyMatchMaking();
	}

	void StartFriendlyMatchMaking () {

		if (showDebugLog) {
			Debug.Log ("Starting match in room " + roomName);
		}

		if (isPlayerIndex0) {
			// Player 0 creates or joins the room with the running-game data; player 1 only joins,
			// so it fails and retries until the room exists.
			PlayerIOManager.client.Multiplayer.CreateJoinRoom(roomName, RANDOM_ROOM_TYPE, false, friendlyRoomDictRunning, null, JoinedMatchRoom, RestartFriendlyMatchmaking);
		} else {
			PlayerIOManager.client.Multiplayer.JoinRoom(roomName, null, JoinedMatchRoom, RestartFriendlyMatchmaking);
		}
	}

	// is called when an error occurs
	void RestartFriendlyMatchmaking (PlayerIOError error) {

		if (showDebugLog) {
			Debug.Log ("MatchMaker.RestartFriendlyMatchmaking(" + error + ")");
		}

		Debug.LogError(error);
		// Retries only during friendly matchmaking; after a cancel the error is just logged.
		if (matchMakingType == MatchMakingType.friendMatch) {

			if (connectingTime > connectionTimeout) {
				if (showDebugLog) {
					Debug.Log ("MatchMaker: Connection timed out after " + connectingTime + "s");
				}
				CancelMatchmaking();
				if (OnConnectionTimeOut != null) {
					OnConnectionTimeOut();
				} else {
					Window.SwitchWindows("MatchMaker.RestartFriendlyMatchmaking", matchmakingFailedWindows);
				}
			} else {
				// Retries immediately, with no delay, until connectingTime exceeds
				// connectionTimeout.
				StartFriendlyMatchMaking();
			}
		}

	}

	// called when a connection could be established
	void JoinedMatchRoom (Connection connection) {

		if (showDebugLog) {
			Debug.Log ("MatchMaker.JoinedMatchRoom(" + connection + ")");
		}

		// A connection that arrives after a cancel is dropped; otherwise ReceiveMessage is moved
		// from the old connection to the new one, so it stays attached to only one.
		if (matchMakingType != MatchMakingType.none) {
			
			RemoveDelegates();
			
			PlayerIOManager.RegisterNewConnection(connection);
			PlayerIOManager.connection.OnMessage += ReceiveMessage;
		} else {
			connection.Disconnect();
		}

	}

}
