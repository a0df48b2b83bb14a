using UnityEngine;
using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// The lobby: one server room that every connected player joins, with the player list, chat and challenges.
/// </summary>
public static class Lobby
{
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

	private static ConnectionState connectionState;
	private static List<LobbyPlayer> players = new List<LobbyPlayer>();
	private static List<string> messages = new List<string>();
	private static List<string> challengedPlayers = new List<string>();
	private static bool visible = true;

	public static ConnectionState GetConnectionState() { return connectionState; }
	public static void Connect() { }
	public static List<LobbyPlayer> GetPlayerlist() { return players; }
	public static List<string> GetMessages() { return messages; }
	public static List<string> GetListOfChallengedPlayers() { return challengedPlayers; }
	public static void ResetChallengedPlayers() { challengedPlayers.Clear(); }
	public static bool GetVisibility() { return visible; }
	public static void SetVisiblity(bool value) { visible = value; }
	public static void SendMessage(string text) { }
	public static void StartMatchWithPlayer(LobbyPlayer player) { }
	public static bool IsMatchPlayable(LobbyPlayer player, SaveableGame game) { return false; }
	public static void CancelChallenge() { }
	public static void DenieChallenge() { }
	public static void TellPlayerToUpdateMatchlist(string playerID) { }
}
