using UnityEngine;
using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// The lobby: one server room that every connected player joins, with the player list, chat and challenges.
/// The room names who comes and goes; each member tells the others his name, visibility and whether he is busy.
/// A challenge is a handshake between two members: CHALLENGE, answered by CHALLENGE_RECEIVED or BUSY, then
/// START from the challenged player or CANCEL from either; with START both enter one match room through the
/// MatchMaker, the challenger as player index 0.
/// </summary>
public static class Lobby
{
	private const string ROOM_TYPE_LOBBY = "Lobby";
	// fixed room name => every player meets in the same room
	private const string ROOM_NAME_LOBBY = "Lobby";
	/// <summary>
	/// Messages keeps at most this many chat lines, newest first.
	/// </summary>
	private const int MAX_MESSAGES = 10;

	// sent by the server: userId
	private const string MSG_TYPE_PLAYER_JOINED = "PLAYER_JOINED";
	private const string MSG_TYPE_PLAYER_LEFT = "PLAYER_LEFT";
	// userId, name, visible, busy
	private const string MSG_TYPE_PLAYER_INFO = "PLAYER_INFO";
	// line
	private const string MSG_TYPE_CHAT = "CHAT";
	// fromId, toId, fromName
	private const string MSG_TYPE_CHALLENGE = "CHALLENGE";
	// fromId, toId
	private const string MSG_TYPE_CHALLENGE_RECEIVED = "CHALLENGE_RECEIVED";
	private const string MSG_TYPE_BUSY = "BUSY";
	private const string MSG_TYPE_CANCEL = "CANCEL";
	private const string MSG_TYPE_START = "START";
	// toId
	private const string MSG_TYPE_UPDATE_MATCHLIST = "UPDATE_MATCHLIST";

	public static event System.Action OnConnected;
	public static event System.Action OnStartMatch;
	public static event System.Action OnConnectionFailed;
	public static event System.Action OnChallangeCanceled;
	public static event System.Action OnWaitForServer;
	public static event System.Action OnMessagelistUpdate;
	public static event System.Action OnPlayerListUpdate;
	public static event System.Action<LobbyPlayer> OnChallengedSuccessfull;
	public static event System.Action<LobbyPlayer> OnReceiveChallenge;
	public static event System.Action<LobbyPlayer, bool> OnSendInvite;
	public static event System.Action<string> OnDisconnect;

	private static Connection connection;
	private static ConnectionState connectionState;
	private static ChallengingState challengingState;
	// the other player of the challenge in progress
	private static LobbyPlayer opponent;
	// the other members of the room, visible or not
	private static List<LobbyPlayer> players = new List<LobbyPlayer>();
	private static List<string> messages = new List<string>();
	private static List<string> challengedPlayers = new List<string>();
	private static bool visible = true;

	public static ConnectionState GetConnectionState() { return connectionState; }

	/// <summary>
	/// Joins the lobby room; without a game server connection yet it waits for one.
	/// </summary>
	public static void Connect()
	{
		connectionState = ConnectionState.connecting;
		PlayerIOManager.OnClientConnected -= Connect;
		if (!PlayerIOManager.IsReady())
		{
			PlayerIOManager.OnClientConnected += Connect;
			if (OnWaitForServer != null)
			{
				OnWaitForServer();
			}
			return;
		}
		// The chat starts empty, so lines of an earlier connection are not shown again.
		messages = new List<string>();
		PlayerIOManager.client.Multiplayer.CreateJoinRoom(ROOM_NAME_LOBBY, ROOM_TYPE_LOBBY, true, null, null, OnJoin, OnFailedJoin);
	}

	public static List<LobbyPlayer> GetPlayerlist() { return players; }

	/// <summary>
	/// Chat lines, newest first.
	/// </summary>
	public static List<string> GetMessages() { return messages; }

	/// <summary>
	/// Players we challenged since the chat was last opened; they show busy to us.
	/// </summary>
	public static List<string> GetListOfChallengedPlayers() { return challengedPlayers; }

	public static void ResetChallengedPlayers() { challengedPlayers.Clear(); }

	public static bool GetVisibility() { return visible; }

	/// <summary>
	/// An invisible player shows offline to the others and cannot be challenged.
	/// </summary>
	public static void SetVisiblity(bool value)
	{
		visible = value;
		if (!IsBusy())
		{
			challengingState = Idle();
		}
		SendInfo();
	}

	public static void SendMessage(string text)
	{
		if (connectionState != ConnectionState.connected)
		{
			return;
		}
		string line = LocalPlayer.Name + ": " + text;
		connection.Send(MSG_TYPE_CHAT, line);
		// The room sends it to the others only.
		AddMessage(line);
	}

	/// <summary>
	/// Challenges an online player, or starts the match with the player who challenged us. With an offline
	/// player the saved game against him is continued, or without one he gets an invite.
	/// </summary>
	public static void StartMatchWithPlayer(LobbyPlayer player)
	{
		if (challengingState == ChallengingState.waitingForUserInput)
		{
			if (opponent.playerID == player.playerID)
			{
				connection.Send(MSG_TYPE_START, MyID(), opponent.playerID);
				StartMatch(opponent, false);
			}
			return;
		}
		if (IsOnline(player))
		{
			Debug.Log("Lobby: challenging " + player.name);
			opponent = player;
			challengingState = ChallengingState.waitingForChallengeWishAnswer;
			connection.Send(MSG_TYPE_CHALLENGE, MyID(), player.playerID, LocalPlayer.Name);
			SendInfo();
			return;
		}
		SaveableGame game = MatchMaker.Instance.GetOpenMatchAgainstPlayer(player.playerID, SceneID.OnlineMultiplayerScene);
		if (game != null)
		{
			StartMatch(null, false);
			MatchMaker.Instance.ContinueFriendlyMatchAsync(game);
		}
		else
		{
			MatchMaker.CreateInviteForPlayer(player.playerID, player.name, SceneID.OnlineMultiplayerScene, Friendlist.IsFriend(player.playerID), delegate(bool success) {
				if (success && MatchMaker.Instance)
				{
					MatchMaker.Instance.RefreshMatchList();
				}
				if (OnSendInvite != null)
				{
					OnSendInvite(player, success);
				}
			});
		}
	}

	/// <summary>
	/// An online player can be challenged unless he is busy or already challenged by us; with an offline
	/// player the match is playable without a saved game (an invite), when it is our turn or the other's
	/// turn time ran out, and when it is finished and we have not seen its end or both have (a rematch).
	/// While we answer a challenge only the challenger is playable, and while we wait for an answer nobody.
	/// </summary>
	public static bool IsMatchPlayable(LobbyPlayer player, SaveableGame game)
	{
		if (player == null || !PlayerIOManager.IsReady())
		{
			return false;
		}
		switch (challengingState)
		{
		case ChallengingState.waitingForUserInput:
			return player.playerID == opponent.playerID;
		case ChallengingState.waitingForChallengeWishAnswer:
		case ChallengingState.waitingForChallengeAnswer:
			return false;
		}
		if (IsOnline(player))
		{
			return !player.busy && !challengedPlayers.Contains(player.playerID);
		}
		if (game == null)
		{
			return true;
		}
		if (game.IsWinnerValid())
		{
			// The end is shown to whoever has not seen it yet; once both have, the match is replayed.
			bool sawEnd = game.Player0ID == MyID() ? game.Player0SawEnd : game.Player1SawEnd;
			return !sawEnd || (game.Player0SawEnd && game.Player1SawEnd);
		}
		return game.PlayersTurn == MyID() || (game.GetRemainingTimeForTurn().TotalSeconds <= 0 && !game.Initialize);
	}

	/// <summary>
	/// Withdraws our challenge; the challenged player is told.
	/// </summary>
	public static void CancelChallenge()
	{
		if (challengingState == ChallengingState.waitingForChallengeWishAnswer || challengingState == ChallengingState.waitingForChallengeAnswer)
		{
			EndChallenge(true);
		}
	}

	/// <summary>
	/// Refuses the challenge we got; the challenger is told.
	/// </summary>
	public static void DenieChallenge()
	{
		if (challengingState == ChallengingState.waitingForUserInput)
		{
			EndChallenge(true);
		}
	}

	/// <summary>
	/// Asks that player, if he is in the lobby, to load his saved games again.
	/// </summary>
	public static void TellPlayerToUpdateMatchlist(string playerID)
	{
		if (connectionState == ConnectionState.connected)
		{
			connection.Send(MSG_TYPE_UPDATE_MATCHLIST, playerID);
		}
	}

	private static void OnJoin(Connection con)
	{
		Debug.Log("Lobby connected");
		connection = con;
		connectionState = ConnectionState.connected;
		players.Clear();
		opponent = null;
		challengingState = Idle();
		con.OnMessage += HandleMessage;
		con.OnDisconnect += HandleDisconnect;
		SendInfo();
		if (OnConnected != null)
		{
			OnConnected();
		}
		if (OnPlayerListUpdate != null)
		{
			OnPlayerListUpdate();
		}
	}

	private static void OnFailedJoin(PlayerIOError error)
	{
		Debug.LogError("Lobby: connecting failed: " + error.Message);
		connectionState = ConnectionState.disconnected;
		if (OnConnectionFailed != null)
		{
			OnConnectionFailed();
		}
	}

	private static void HandleDisconnect(object sender, string reason)
	{
		Debug.Log("Lobby: disconnected: " + reason);
		connection = null;
		connectionState = ConnectionState.disconnected;
		players.Clear();
		opponent = null;
		challengingState = Idle();
		if (OnDisconnect != null)
		{
			OnDisconnect(reason);
		}
	}

	private static void HandleMessage(object sender, Message m)
	{
		switch (m.Type)
		{
		case MSG_TYPE_PLAYER_JOINED:
			// The newcomer learns who we are.
			SendInfo();
			break;
		case MSG_TYPE_PLAYER_LEFT:
			players.RemoveAll(p => p.playerID == m.GetString(0));
			if (opponent != null && opponent.playerID == m.GetString(0))
			{
				EndChallenge(false);
				if (OnChallangeCanceled != null)
				{
					OnChallangeCanceled();
				}
			}
			UpdatePlayerList();
			break;
		case MSG_TYPE_PLAYER_INFO:
			ReceiveInfo(m.GetString(0), m.GetString(1), m.GetBoolean(2), m.GetBoolean(3));
			break;
		case MSG_TYPE_CHAT:
			AddMessage(m.GetString(0));
			break;
		case MSG_TYPE_UPDATE_MATCHLIST:
			if (m.GetString(0) == MyID() && MatchMaker.Instance)
			{
				MatchMaker.Instance.RefreshMatchList();
			}
			break;
		case MSG_TYPE_CHALLENGE:
		case MSG_TYPE_CHALLENGE_RECEIVED:
		case MSG_TYPE_BUSY:
		case MSG_TYPE_CANCEL:
		case MSG_TYPE_START:
			// These name who sends them and to whom.
			if (m.GetString(1) == MyID())
			{
				ReceiveChallengeMessage(m);
			}
			break;
		}
	}

	private static void ReceiveInfo(string id, string name, bool isVisible, bool busy)
	{
		if (id == MyID())
		{
			return;
		}
		LobbyPlayer player = FindPlayer(id);
		if (player == null)
		{
			player = new LobbyPlayer(id, name, isVisible);
			players.Add(player);
		}
		player.SetVisible(isVisible);
		player.busy = busy;
		UpdatePlayerList();
	}

	private static void ReceiveChallengeMessage(Message m)
	{
		string from = m.GetString(0);
		bool fromOpponent = opponent != null && opponent.playerID == from;
		switch (m.Type)
		{
		case MSG_TYPE_CHALLENGE:
			if (challengingState != ChallengingState.idle)
			{
				connection.Send(MSG_TYPE_BUSY, MyID(), from);
				break;
			}
			opponent = FindPlayer(from) ?? new LobbyPlayer(from, m.GetString(2), true);
			Debug.Log("Lobby: challenged by " + opponent.name);
			challengingState = ChallengingState.waitingForUserInput;
			connection.Send(MSG_TYPE_CHALLENGE_RECEIVED, MyID(), from);
			SendInfo();
			if (OnReceiveChallenge != null)
			{
				OnReceiveChallenge(opponent);
			}
			break;
		case MSG_TYPE_CHALLENGE_RECEIVED:
			if (fromOpponent && challengingState == ChallengingState.waitingForChallengeWishAnswer)
			{
				challengingState = ChallengingState.waitingForChallengeAnswer;
				challengedPlayers.Add(from);
				if (OnChallengedSuccessfull != null)
				{
					OnChallengedSuccessfull(opponent);
				}
				if (OnSendInvite != null)
				{
					OnSendInvite(opponent, true);
				}
			}
			break;
		case MSG_TYPE_BUSY:
			if (fromOpponent && challengingState == ChallengingState.waitingForChallengeWishAnswer)
			{
				LobbyPlayer busyPlayer = opponent;
				busyPlayer.busy = true;
				EndChallenge(false);
				if (OnSendInvite != null)
				{
					OnSendInvite(busyPlayer, false);
				}
				UpdatePlayerList();
			}
			break;
		case MSG_TYPE_CANCEL:
			if (fromOpponent && IsBusy())
			{
				EndChallenge(false);
				if (OnChallangeCanceled != null)
				{
					OnChallangeCanceled();
				}
			}
			break;
		case MSG_TYPE_START:
			if (fromOpponent && challengingState == ChallengingState.waitingForChallengeAnswer)
			{
				StartMatch(opponent, true);
			}
			break;
		}
	}

	/// <summary>
	/// Leaves the challenge; in the match we are invisible until the lobby window is shown again. A live match
	/// (enemy given) is played in a room named by both players, the challenger's id first.
	/// </summary>
	private static void StartMatch(LobbyPlayer enemy, bool isIndex0)
	{
		opponent = null;
		challengingState = ChallengingState.idle;
		SetVisiblity(false);
		if (OnStartMatch != null)
		{
			OnStartMatch();
		}
		if (enemy == null)
		{
			return;
		}
		Debug.Log("Lobby: starting the match with " + enemy.name + " as player " + (isIndex0 ? 0 : 1));
		string roomName = isIndex0 ? MyID() + enemy.playerID : enemy.playerID + MyID();
		SaveableGame game = MatchMaker.Instance.GetOpenMatchAgainstPlayer(enemy.playerID, SceneID.OnlineMultiplayerScene);
		if (game != null)
		{
			MatchMaker.Instance.ContinueFriendlyMatchLive(roomName, game, isIndex0);
		}
		else
		{
			MatchMaker.Instance.StartNewFriendlyMatch(roomName, isIndex0);
		}
	}

	private static void EndChallenge(bool tellOpponent)
	{
		Debug.Log("Lobby: the challenge with " + opponent.name + " ended");
		if (tellOpponent)
		{
			connection.Send(MSG_TYPE_CANCEL, MyID(), opponent.playerID);
		}
		opponent = null;
		challengingState = Idle();
		SendInfo();
	}

	private static void SendInfo()
	{
		if (connectionState == ConnectionState.connected)
		{
			connection.Send(MSG_TYPE_PLAYER_INFO, MyID(), LocalPlayer.Name, visible, IsBusy());
		}
	}

	private static void AddMessage(string line)
	{
		Debug.Log("Lobby chat: " + line);
		messages.Insert(0, line);
		if (messages.Count > MAX_MESSAGES)
		{
			messages.RemoveAt(MAX_MESSAGES);
		}
		if (OnMessagelistUpdate != null)
		{
			OnMessagelistUpdate();
		}
	}

	private static void UpdatePlayerList()
	{
		if (OnPlayerListUpdate != null)
		{
			OnPlayerListUpdate();
		}
	}

	private static bool IsOnline(LobbyPlayer player)
	{
		return connectionState == ConnectionState.connected && player.visible && FindPlayer(player.playerID) != null;
	}

	private static bool IsBusy()
	{
		return challengingState != ChallengingState.idle && challengingState != ChallengingState.invisible;
	}

	private static ChallengingState Idle()
	{
		return visible ? ChallengingState.idle : ChallengingState.invisible;
	}

	private static LobbyPlayer FindPlayer(string id)
	{
		return players.Find(p => p.playerID == id);
	}

	private static string MyID()
	{
		return PlayerIOManager.client.ConnectUserId;
	}
}
